namespace CommonDtmControls.CustomControls
{
    partial class ConflictsPanel
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Panel panelContainer;
        private System.Windows.Forms.Label lblConflictsFound;
        private System.Windows.Forms.PictureBox dangerIcon;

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
            this.panelContainer = new System.Windows.Forms.Panel();
            this.lblConflictsFound = new System.Windows.Forms.Label();
            this.dangerIcon = new System.Windows.Forms.PictureBox();
            this.panelContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dangerIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // panelContainer
            // 
            this.panelContainer.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(220)))), ((int)(((byte)(10)))), ((int)(((byte)(10)))));
            this.panelContainer.Controls.Add(this.dangerIcon);
            this.panelContainer.Controls.Add(this.lblConflictsFound);
            this.panelContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelContainer.Location = new System.Drawing.Point(0, 0);
            this.panelContainer.Name = "panelContainer";
            this.panelContainer.Size = new System.Drawing.Size(250, 39);
            this.panelContainer.TabIndex = 0;
            // 
            // lblConflictsFound
            // 
            this.lblConflictsFound.AutoSize = true;
            this.lblConflictsFound.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblConflictsFound.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.lblConflictsFound.Location = new System.Drawing.Point(83, 9);
            this.lblConflictsFound.Name = "lblConflictsFound";
            this.lblConflictsFound.Size = new System.Drawing.Size(110, 18);
            this.lblConflictsFound.TabIndex = 0;
            this.lblConflictsFound.Text = "Conflicts found";
            // 
            // dangerIcon
            // 
            this.dangerIcon.Image = global::CommonDtmControls.Properties.Resources.Danger;
            this.dangerIcon.Location = new System.Drawing.Point(51, 7);
            this.dangerIcon.Name = "dangerIcon";
            this.dangerIcon.Size = new System.Drawing.Size(30, 20);
            this.dangerIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.dangerIcon.TabIndex = 75;
            this.dangerIcon.TabStop = false;
            // 
            // ConflictsPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelContainer);
            this.Name = "ConflictsPanel";
            this.Size = new System.Drawing.Size(250, 39);
            this.panelContainer.ResumeLayout(false);
            this.panelContainer.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dangerIcon)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
