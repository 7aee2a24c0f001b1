namespace CommonDtmControls.CustomControls
{
    partial class NoConflictsPanel
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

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
            this.panelContainer = new System.Windows.Forms.Panel();
            this.okIconPicturebox = new System.Windows.Forms.PictureBox();
            this.lblNoConflictsFound = new System.Windows.Forms.Label();
            this.panelContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.okIconPicturebox)).BeginInit();
            this.SuspendLayout();
            // 
            // panelContainer
            // 
            this.panelContainer.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(61)))), ((int)(((byte)(205)))), ((int)(((byte)(88)))));
            this.panelContainer.Controls.Add(this.okIconPicturebox);
            this.panelContainer.Controls.Add(this.lblNoConflictsFound);
            this.panelContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelContainer.Location = new System.Drawing.Point(0, 0);
            this.panelContainer.Name = "panelContainer";
            this.panelContainer.Size = new System.Drawing.Size(250, 39);
            this.panelContainer.TabIndex = 0;
            // 
            // okIconPicturebox
            // 
            this.okIconPicturebox.Image = global::CommonDtmControls.Properties.Resources.Notification_Ok;
            this.okIconPicturebox.Location = new System.Drawing.Point(51, 7);
            this.okIconPicturebox.Name = "okIconPicturebox";
            this.okIconPicturebox.Size = new System.Drawing.Size(30, 20);
            this.okIconPicturebox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.okIconPicturebox.TabIndex = 2;
            this.okIconPicturebox.TabStop = false;
            // 
            // lblNoConflictsFound
            // 
            this.lblNoConflictsFound.AutoSize = true;
            this.lblNoConflictsFound.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblNoConflictsFound.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.lblNoConflictsFound.Location = new System.Drawing.Point(83, 9);
            this.lblNoConflictsFound.Name = "lblNoConflictsFound";
            this.lblNoConflictsFound.Size = new System.Drawing.Size(130, 18);
            this.lblNoConflictsFound.TabIndex = 1;
            this.lblNoConflictsFound.Text = "No conflicts found";
            // 
            // NoConflictsPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelContainer);
            this.Name = "NoConflictsPanel";
            this.Size = new System.Drawing.Size(250, 39);
            this.panelContainer.ResumeLayout(false);
            this.panelContainer.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.okIconPicturebox)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panelContainer;
        private System.Windows.Forms.Label lblNoConflictsFound;
        private System.Windows.Forms.PictureBox okIconPicturebox;
    }
}
