/*
 * A one-line safety error row: a code label and a description label inside a container panel, an
 * info icon, an "Active Error" label, and a disabled flat button whose red border frames the row.
 * ShowRedBorder shows or hides the border button and the active-error label together. ShowInfoIcon
 * shows or hides the icon and also switches the row between a highlighted look and a muted look.
 * The highlighted look has black and dark-red text on WhiteSmoke with no border, and the muted
 * look has dim grey text on white with a single border. Both visibility setters re-post themselves
 * to the UI thread when called from another thread.
 */
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace CommonDtmControls.src.CustomControls
{
    /// <summary>
    /// Definition for Safety Error Notifications panel
    /// </summary>
    public class ErrorDisplayControl : UserControl
    {
        [Description("ActiveRedBorder")]
        [Browsable(true)]
        public bool ShowRedBorder
        {
            // In WinForms, Visible also reads false while this control or a parent is hidden, so
            // the getter may differ from the last value set.
            get{ return this.buttonRedBorder.Visible; }
            set { ShowOrHideRedBorder(value); }
        }

        private void ShowOrHideRedBorder(bool value)
        {
            if (this.InvokeRequired)
            {
                // BeginInvoke queues the call and returns at once, so a read straight after a
                // cross-thread set can still see the old state.
                this.BeginInvoke(new MethodInvoker(() =>
                {
                    ShowOrHideRedBorder(value);
                }));
                return;
            }
            // The border and the "Active Error" text are always shown or hidden as a pair.
            this.buttonRedBorder.Visible = value;
            this.labelActiveError.Visible = value;
        }

        [Description("SafetyError")]
        [Browsable(true)]
        public string SafetyError
        {
            get { return this.labelSafetyError.Text; }
            set
            {
                // Unlike the visibility setters, this has no InvokeRequired check and must be
                // called on the UI thread.
                this.labelSafetyError.Text = value; 
            }
        }

        [Description("SafetyErrorDescription")]
        [Browsable(true)]
        public string SafetyErrorDescription
        {
            get { return this.labelSafetyErrorDescription.Text; }
            set
            {
                this.labelSafetyErrorDescription.Text = value;
            }
        }

        [Description("ShowInfoIcon")]
        [Browsable(true)]
        public bool ShowInfoIcon
        {
            get { return this.panelInfo.Visible; }
            set { ShowOrHideInfoPanel(value); }
        }

        private void ShowOrHideInfoPanel(bool value)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(() =>
                {
                    ShowOrHideInfoPanel(value);
                }));
                return;
            }

            panelInfo.Visible = value;
            // Hiding the icon turns the row muted; showing it restores the colours and style set
            // in InitializeComponent.
            if (!value)
            {
                labelSafetyError.ForeColor = Color.DimGray;
                labelSafetyErrorDescription.ForeColor = Color.DimGray;

                this.panelContainer.BackColor = Color.White;
                this.panelContainer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            }
            else
            {
                labelSafetyError.ForeColor = Color.Black;
                // The same dark red the designer code gives the description at start-up.
                labelSafetyErrorDescription.ForeColor = Color.FromArgb(177, 0, 67);
                this.panelContainer.BackColor = Color.WhiteSmoke;
                this.panelContainer.BorderStyle = System.Windows.Forms.BorderStyle.None;
            }
        }

        public ErrorDisplayControl()
        {
            InitializeComponent();
        }

        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelContainer = new Panel();
            this.panelInfo = new Panel();
            this.labelSafetyError = new Label();
            this.labelSafetyErrorDescription = new Label();
            this.buttonRedBorder = new Button();
            this.labelActiveError = new Label();
            this.panelContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelContainer
            // 
            this.panelContainer.BackColor = System.Drawing.Color.WhiteSmoke;
            this.panelContainer.Controls.Add(this.panelInfo);
            this.panelContainer.Controls.Add(this.labelSafetyError);
            this.panelContainer.Controls.Add(this.labelSafetyErrorDescription);
            this.panelContainer.Location = new System.Drawing.Point(10, 3);
            this.panelContainer.Margin = new System.Windows.Forms.Padding(0);
            this.panelContainer.Name = "panelContainer";
            this.panelContainer.Padding = new System.Windows.Forms.Padding(1, 0, 0, 0);
            this.panelContainer.Size = new System.Drawing.Size(672, 24);
            this.panelContainer.TabIndex = 78;
            // 
            // panelInfo
            // 
            this.panelInfo.BackgroundImage = global::CommonDtmControls.Properties.Resources.Info;
            this.panelInfo.BackgroundImageLayout = ImageLayout.Center;
            this.panelInfo.Location = new System.Drawing.Point(646, 0);
            this.panelInfo.Name = "panelInfo";
            this.panelInfo.Size = new System.Drawing.Size(24, 24);
            this.panelInfo.TabIndex = 72;
            // 
            // labelSafetyError
            // 
            this.labelSafetyError.Font = new System.Drawing.Font("Arial", 9.75F);
            this.labelSafetyError.ForeColor = System.Drawing.Color.Black;
            this.labelSafetyError.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelSafetyError.Location = new System.Drawing.Point(4, 3);
            this.labelSafetyError.Name = "labelSafetyError";
            this.labelSafetyError.Size = new System.Drawing.Size(268, 18);
            this.labelSafetyError.TabIndex = 9;
            this.labelSafetyError.Text = "Safety Error Code";
            // 
            // labelSafetyErrorDescription
            // 
            this.labelSafetyErrorDescription.AutoEllipsis = true;
            this.labelSafetyErrorDescription.Font = new System.Drawing.Font("Arial", 9.75F);
            this.labelSafetyErrorDescription.ForeColor = System.Drawing.Color.FromArgb(177, 0, 67);
            this.labelSafetyErrorDescription.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelSafetyErrorDescription.Location = new System.Drawing.Point(278, 3);
            this.labelSafetyErrorDescription.Name = "labelSafetyErrorDescription";
            this.labelSafetyErrorDescription.Size = new System.Drawing.Size(359, 18);
            this.labelSafetyErrorDescription.TabIndex = 10;
            this.labelSafetyErrorDescription.Text = "--";
            // 
            // buttonRedBorder
            // 
            this.buttonRedBorder.Enabled = false;
            this.buttonRedBorder.FlatAppearance.BorderColor = System.Drawing.Color.Red;
            this.buttonRedBorder.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonRedBorder.Location = new System.Drawing.Point(0, 0);
            this.buttonRedBorder.Name = "buttonRedBorder";
            this.buttonRedBorder.Size = new System.Drawing.Size(815, 30);
            this.buttonRedBorder.TabIndex = 74;
            this.buttonRedBorder.UseVisualStyleBackColor = true;
            // 
            // labelActiveError
            // 
            this.labelActiveError.Font = new System.Drawing.Font("Arial", 8.25F);
            this.labelActiveError.ForeColor = Color.Red;
            this.labelActiveError.Location = new System.Drawing.Point(686, 3);
            this.labelActiveError.Name = "labelActiveError";
            this.labelActiveError.Size = new System.Drawing.Size(122, 23);
            this.labelActiveError.TabIndex = 79;
            this.labelActiveError.Text = "Active Error";
            // 
            // ErrorDisplayControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.labelActiveError);
            this.Controls.Add(this.panelContainer);
            this.Controls.Add(this.buttonRedBorder);
            this.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "ErrorDisplayControl";
            this.Size = new System.Drawing.Size(818, 30);
            this.panelContainer.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private Panel panelContainer;
        private Panel panelInfo;
        private Label labelSafetyError;
        private Label labelSafetyErrorDescription;
        /// <summary>
        /// It is added to Controls last, so it sits behind the labels and the container, and being
        /// disabled it takes no clicks.
        /// </summary>
        private Button buttonRedBorder;
        private Label labelActiveError;
    }
}
