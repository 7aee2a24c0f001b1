namespace CommonDtmControls.CustomControls
{
    partial class DurationNumericUpDown
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.NumericUpDown NumericUpDown;
        private System.Windows.Forms.TextBox DurationTextBox;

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
            this.NumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.DurationTextBox = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.NumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // NumericUpDown
            // 
            this.NumericUpDown.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.NumericUpDown.Location = new System.Drawing.Point(0, 0);
            this.NumericUpDown.Maximum = new decimal(new int[] { 60, 0, 0, 0 });
            this.NumericUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.NumericUpDown.Name = "NumericUpDown";
            this.NumericUpDown.Size = new System.Drawing.Size(79, 21);
            this.NumericUpDown.TabIndex = 0;
            this.NumericUpDown.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.NumericUpDown.ValueChanged += new System.EventHandler(this.DurationNumericUpDown_ValueChanged);
            this.NumericUpDown.Leave += new System.EventHandler(this.DurationNumericUpDown_Leave);
            // 
            // DurationTextBox
            // 
            this.DurationTextBox.BackColor = System.Drawing.Color.White;
            this.DurationTextBox.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DurationTextBox.Location = new System.Drawing.Point(0, 0);
            this.DurationTextBox.Name = "DurationTextBox";
            this.DurationTextBox.Size = new System.Drawing.Size(79, 21);
            this.DurationTextBox.TabIndex = 9;
            this.DurationTextBox.Enter += new System.EventHandler(this.DurationTextBox_Enter);
            // 
            // DurationNumericUpDown
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.DurationTextBox);
            this.Controls.Add(this.NumericUpDown);
            this.Name = "DurationNumericUpDown";
            this.Size = new System.Drawing.Size(83, 24);
            ((System.ComponentModel.ISupportInitialize)(this.NumericUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
