using System.Drawing;
using System.Windows.Forms;

namespace CommonDtmControls.PortsAndService
{
    partial class ServiceControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label ServiceLabel;
        private CustomControls.ToggleButton toggleButton1;
        private System.Windows.Forms.PictureBox lockImagePictureBox;
        private System.Windows.Forms.Panel activateSwitchPanel;
        private CustomControls.ToggleButton childServiceStatusToggleControl;
        private System.Windows.Forms.Label isStaticServiceIdentifierLabel;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ServiceControl));
            this.ServiceLabel = new System.Windows.Forms.Label();
            this.lockImagePictureBox = new System.Windows.Forms.PictureBox();
            this.activateSwitchPanel = new System.Windows.Forms.Panel();
            this.childServiceStatusToggleControl = new CustomControls.ToggleButton();
            this.isStaticServiceIdentifierLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.lockImagePictureBox)).BeginInit();
            this.activateSwitchPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // ServiceLabel
            // 
            this.ServiceLabel.AutoEllipsis = true;
            resources.ApplyResources(this.ServiceLabel, "ServiceLabel");
            this.ServiceLabel.Name = "ServiceLabel";
            // 
            // lockImagePictureBox
            // 
            resources.ApplyResources(this.lockImagePictureBox, "lockImagePictureBox");
            this.lockImagePictureBox.Image = global::CommonDtmControls.Properties.Resources.BlackLock;
            this.lockImagePictureBox.Name = "lockImagePictureBox";
            this.lockImagePictureBox.TabStop = false;
            // 
            // activateSwitchPanel
            // 
            this.activateSwitchPanel.Controls.Add(this.childServiceStatusToggleControl);
            resources.ApplyResources(this.activateSwitchPanel, "activateSwitchPanel");
            this.activateSwitchPanel.Name = "activateSwitchPanel";
            // 
            // childServiceStatusToggleControl
            // 
            this.childServiceStatusToggleControl.ApplyPendingBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(127)))), ((int)(((byte)(0)))));
            this.childServiceStatusToggleControl.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.childServiceStatusToggleControl, "childServiceStatusToggleControl");
            this.childServiceStatusToggleControl.Name = "childServiceStatusToggleControl";
            this.childServiceStatusToggleControl.OffBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(203)))), ((int)(((byte)(203)))), ((int)(((byte)(203)))));
            this.childServiceStatusToggleControl.OffToggleColor = System.Drawing.Color.WhiteSmoke;
            this.childServiceStatusToggleControl.OnBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(61)))), ((int)(((byte)(205)))), ((int)(((byte)(88)))));
            this.childServiceStatusToggleControl.OnToggleColor = System.Drawing.Color.WhiteSmoke;
            this.childServiceStatusToggleControl.UseVisualStyleBackColor = true;
            this.childServiceStatusToggleControl.CheckedChanged += new System.EventHandler(this.OnStatusCheckChanged);
            // 
            // isStaticServiceIdentifierLabel
            // 
            resources.ApplyResources(this.isStaticServiceIdentifierLabel, "isStaticServiceIdentifierLabel");
            this.isStaticServiceIdentifierLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(61)))), ((int)(((byte)(205)))), ((int)(((byte)(88)))));
            this.isStaticServiceIdentifierLabel.Name = "isStaticServiceIdentifierLabel";
            // 
            // ServiceControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.isStaticServiceIdentifierLabel);
            this.Controls.Add(this.ServiceLabel);
            this.Controls.Add(this.activateSwitchPanel);
            this.Controls.Add(this.lockImagePictureBox);
            this.Name = "ServiceControl";
            ((System.ComponentModel.ISupportInitialize)(this.lockImagePictureBox)).EndInit();
            this.activateSwitchPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
