namespace CommonDtmControls.Scheduler
{
    partial class SchedulerExceptionUserControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private CommonDtmControls.CustomControls.DurationNumericUpDown DurationNumericUpDown;
        private CommonDtmControls.CustomControls.DateMonthMaskedTextBox StartDateTextBox;
        private System.Windows.Forms.Label ExceptionLabel;
        private CommonDtmControls.CustomControls.DateMonthMaskedTextBox EndDateTextBox;
        private System.Windows.Forms.TableLayoutPanel ExceptionsTableLayout;
        private System.Windows.Forms.PictureBox ResetPictureBox;
        private System.Windows.Forms.ErrorProvider ExceptionErrorProvider;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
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
            this.components = new System.ComponentModel.Container();
            this.ExceptionLabel = new System.Windows.Forms.Label();
            this.ExceptionsTableLayout = new System.Windows.Forms.TableLayoutPanel();
            this.EndDateTextBox = new CommonDtmControls.CustomControls.DateMonthMaskedTextBox();
            this.StartDateTextBox = new CommonDtmControls.CustomControls.DateMonthMaskedTextBox();
            this.DurationNumericUpDown = new CommonDtmControls.CustomControls.DurationNumericUpDown();
            this.ResetPictureBox = new System.Windows.Forms.PictureBox();
            this.ExceptionErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.ExceptionsTableLayout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ResetPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ExceptionErrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // ExceptionLabel
            // 
            this.ExceptionLabel.AutoSize = true;
            this.ExceptionLabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ExceptionLabel.Location = new System.Drawing.Point(3, 7);
            this.ExceptionLabel.Margin = new System.Windows.Forms.Padding(3, 7, 3, 0);
            this.ExceptionLabel.Name = "ExceptionLabel";
            this.ExceptionLabel.Size = new System.Drawing.Size(65, 16);
            this.ExceptionLabel.TabIndex = 2;
            this.ExceptionLabel.Text = "Exception";
            // 
            // ExceptionsTableLayout
            // 
            this.ExceptionsTableLayout.BackColor = System.Drawing.Color.White;
            this.ExceptionsTableLayout.ColumnCount = 5;
            this.ExceptionsTableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 90F));
            this.ExceptionsTableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.ExceptionsTableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.ExceptionsTableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 104F));
            this.ExceptionsTableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 53F));
            this.ExceptionsTableLayout.Controls.Add(this.EndDateTextBox, 3, 0);
            this.ExceptionsTableLayout.Controls.Add(this.ExceptionLabel, 0, 0);
            this.ExceptionsTableLayout.Controls.Add(this.StartDateTextBox, 1, 0);
            this.ExceptionsTableLayout.Controls.Add(this.DurationNumericUpDown, 2, 0);
            this.ExceptionsTableLayout.Controls.Add(this.ResetPictureBox, 4, 0);
            this.ExceptionsTableLayout.Location = new System.Drawing.Point(0, 3);
            this.ExceptionsTableLayout.Name = "ExceptionsTableLayout";
            this.ExceptionsTableLayout.RowCount = 1;
            this.ExceptionsTableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 53F));
            this.ExceptionsTableLayout.Size = new System.Drawing.Size(410, 32);
            this.ExceptionsTableLayout.TabIndex = 1;
            // 
            // EndDateTextBox
            // 
            this.EndDateTextBox.BackColor = System.Drawing.Color.White;
            this.EndDateTextBox.Culture = new System.Globalization.CultureInfo("");
            this.EndDateTextBox.Location = new System.Drawing.Point(283, 3);
            this.EndDateTextBox.Mask = "00/00";
            this.EndDateTextBox.Name = "EndDateTextBox";
            this.EndDateTextBox.ReadOnly = true;
            this.EndDateTextBox.Size = new System.Drawing.Size(86, 21);
            this.EndDateTextBox.TabIndex = 5;
            this.EndDateTextBox.TabStop = false;
            this.EndDateTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // StartDateTextBox
            // 
            this.StartDateTextBox.BackColor = System.Drawing.Color.White;
            this.StartDateTextBox.Culture = new System.Globalization.CultureInfo("");
            this.StartDateTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.StartDateTextBox.Location = new System.Drawing.Point(93, 3);
            this.StartDateTextBox.Mask = "00/00";
            this.StartDateTextBox.Name = "StartDateTextBox";
            this.StartDateTextBox.Size = new System.Drawing.Size(86, 21);
            this.StartDateTextBox.TabIndex = 3;
            this.StartDateTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.StartDateTextBox.TextChanged += new System.EventHandler(this.StartDateTextBox_TextChanged);
            this.StartDateTextBox.Leave += new System.EventHandler(this.StartDateTextBox_Leave);
            // 
            // DurationNumericUpDown
            // 
            this.DurationNumericUpDown.Location = new System.Drawing.Point(186, 3);
            this.DurationNumericUpDown.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.DurationNumericUpDown.Name = "DurationNumericUpDown";
            this.DurationNumericUpDown.Size = new System.Drawing.Size(90, 29);
            this.DurationNumericUpDown.TabIndex = 4;
            this.DurationNumericUpDown.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.DurationNumericUpDown.ValueChanged += new System.EventHandler(this.DurationNumericUpDown_ValueChanged);
            // 
            // ResetPictureBox
            // 
            this.ResetPictureBox.Image = global::CommonDtmControls.Properties.Resources.SCReset;
            this.ResetPictureBox.Location = new System.Drawing.Point(387, 3);
            this.ResetPictureBox.Name = "ResetPictureBox";
            this.ResetPictureBox.Size = new System.Drawing.Size(20, 21);
            this.ResetPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.ResetPictureBox.TabIndex = 6;
            this.ResetPictureBox.TabStop = false;
            this.ResetPictureBox.Visible = false;
            this.ResetPictureBox.Click += new System.EventHandler(this.ResetPictureBox_Click);
            // 
            // ExceptionErrorProvider
            // 
            this.ExceptionErrorProvider.ContainerControl = this;
            // 
            // SchedulerExceptionUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.ExceptionsTableLayout);
            this.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "SchedulerExceptionUserControl";
            this.Size = new System.Drawing.Size(453, 43);
            this.ExceptionsTableLayout.ResumeLayout(false);
            this.ExceptionsTableLayout.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ResetPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ExceptionErrorProvider)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
