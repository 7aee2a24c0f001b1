namespace ATS48PlusDrivePanels.Diagnostic
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using GUILibrary.Controls.WindowsForms.CollapsablePanel;

    /// <summary>
    ///   Class for Warning Group Name.
    /// </summary>
    public class WarningGroupNameControl : UserControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;

        private PictureBox pbImage;
        private Label lblAlarmGroupName;
        private CustomPanel panel1;

        /// <summary>
        /// Initializes a new instance of the <see cref="WarningGroupNameControl"/> class.
        /// </summary>
        public WarningGroupNameControl()
        {
            InitializeComponent();
        }

        /// <summary>
        ///   Gets or sets the image of the picture box.
        /// </summary>
        public Image PbImage
        {
            get
            {
                // The value is read directly, with no thread marshalling, unlike the setter.
                return this.pbImage.Image;
            }

            set
            {
                try
                {
                    // Off the UI thread the change goes through Invoke, which waits until it is
                    // applied, unlike the grid's BeginInvoke. Any exception is swallowed, so a
                    // failed set leaves the old image in place without notice.
                    if (this.InvokeRequired)
                    {
                        this.Invoke((MethodInvoker)delegate
                        {
                            this.pbImage.Image = value;
                        });
                    }
                    else
                    {
                        this.pbImage.Image = value;
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        ///  Gets or sets the image shown when the control is highlighted.
        /// </summary>
        public Image PbHighlightImage { get; set; }

        /// <summary>
        ///  Gets or sets the image shown when the control is not highlighted.
        /// </summary>
        public Image PbNonHighlightImage { get; set; }

        /// <summary>
        ///  Gets or sets the border color hightlight of the panel.
        /// </summary>
        public Color BorderColorHighlight { get; set; }

        /// <summary>
        /// Gets or sets the border color non highlight of the panel
        /// </summary>
        public Color BorderColorNonHighlight { get; set; }

        /// <summary>
        ///   Gets or sets the text of the label.
        /// </summary>
        public string LabelText
        {
            get
            {
                return this.lblAlarmGroupName.Text;
            }

            set
            {
                try
                {
                    // This uses the same pattern as PbImage: a synchronous Invoke off the UI
                    // thread, with exceptions swallowed.
                    if (this.InvokeRequired)
                    {
                        this.Invoke((MethodInvoker)delegate
                        {
                            this.lblAlarmGroupName.Text = value;
                        });
                    }
                    else
                    {
                        this.lblAlarmGroupName.Text = value;
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        ///  Gets or sets the background color of the panel.
        /// </summary>
        public Color BackgroundColor
        {
            get
            {
                return this.panel1.BackColor;
            }

            set
            {
                try
                {
                    if (this.InvokeRequired)
                    {
                        this.Invoke((MethodInvoker)delegate
                        {
                            this.panel1.BackColor = value;
                        });
                    }
                    else
                    {
                        this.panel1.BackColor = value;
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        ///  Gets or sets the label text color of the panel.
        /// </summary>
        public Color TextColor
        {
            get
            {
                return this.lblAlarmGroupName.ForeColor;
            }

            set
            {
                try
                {
                    if (this.InvokeRequired)
                    {
                        this.Invoke((MethodInvoker)delegate
                        {
                            this.lblAlarmGroupName.ForeColor = value;
                        });
                    }
                    else
                    {
                        this.lblAlarmGroupName.ForeColor = value;
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        ///  Gets or sets the border color of the panel.
        /// </summary>
        public Color BorderColor
        {
            get
            {
                return this.panel1.BorderColor;
            }

            set
            {
                try
                {
                    // Only this border color and the image change between the highlighted and
                    // normal states.
                    if (this.InvokeRequired)
                    {
                        this.Invoke((MethodInvoker)delegate
                        {
                            this.panel1.BorderColor = value;
                        });
                    }
                    else
                    {
                        this.panel1.BorderColor = value;
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        ///  Gets or sets the border width of the panel.
        /// </summary>
        public int BorderWidth
        {
            get
            {
                return this.panel1.BorderWidth;
            }

            set
            {
                try
                {
                    // The starting width of 2 comes from InitializeComponent.
                    if (this.InvokeRequired)
                    {
                        this.Invoke((MethodInvoker)delegate
                        {
                            this.panel1.BorderWidth = value;
                        });
                    }
                    else
                    {
                        this.panel1.BorderWidth = value;
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        ///   Handles control highlight.
        /// </summary>
        /// <param name="doHighLight">If set to true pagecontrol will be highlighted, otherwise it cannot be highlghted.</param>
        public void HighlightControl(bool doHighLight)
        {
            try
            {
                // Border color and image are switched together from the stored pairs. Unset colors
                // are Color.Empty and unset images are null, and both are applied as they are, so
                // a null image clears the picture.
                if (doHighLight)
                {
                    this.BorderColor = this.BorderColorHighlight;
                    this.PbImage = this.PbHighlightImage;
                }
                else
                {
                    this.BorderColor = this.BorderColorNonHighlight;
                    this.PbImage = this.PbNonHighlightImage;
                }

                // Refresh repaints at once, so the new border and image appear together instead of
                // at the next paint.
                this.Refresh();
            }
            catch (Exception)
            {
            }
        }
		
		/// <summary>
        /// Releases all resources used by this <see cref="T:WarningGroupNameControl"/>.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The highlight and non-highlight images are held by reference only and are not
            // disposed here.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(WarningGroupNameControl));
            this.pbImage = new PictureBox();
            this.lblAlarmGroupName = new Label();
            this.panel1 = new CustomPanel();
            ((ISupportInitialize)this.pbImage).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();

            // pbImage
            resources.ApplyResources(this.pbImage, "pbImage");
            this.pbImage.Name = "pbImage";
            this.pbImage.TabStop = false;

            // lblAlarmGroupName
            resources.ApplyResources(this.lblAlarmGroupName, "lblAlarmGroupName");
            this.lblAlarmGroupName.BackColor = Color.White;
            this.lblAlarmGroupName.Name = "lblAlarmGroupName";

            // panel1
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.BackColor = Color.White;
            this.panel1.BackColor2 = Color.White;
            this.panel1.BorderStyle = BorderStyle.FixedSingle;
            this.panel1.BorderWidth = 2;
            this.panel1.Controls.Add(this.pbImage);
            this.panel1.Controls.Add(this.lblAlarmGroupName);
            this.panel1.Curvature = 5;
            this.panel1.Name = "panel1";

            // WarningGroupNameControl
            this.AutoScaleMode = AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            this.BackColor = Color.White;
            this.Controls.Add(this.panel1);
            this.Name = "WarningGroupNameControl";
            ((ISupportInitialize)this.pbImage).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
