namespace CommonDtmControls.PortsAndService
{
    partial class PortStatusControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PortStatusControl));
            this.portLabel = new System.Windows.Forms.Label();
            this.statusPictuteBox = new System.Windows.Forms.PictureBox();
            this.editImageHolderPanel = new System.Windows.Forms.Panel();
            this.statusHolderPanel = new System.Windows.Forms.Panel();
            this.baseControlPanel = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.statusPictuteBox)).BeginInit();
            this.statusHolderPanel.SuspendLayout();
            this.baseControlPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // portLabel
            // 
            this.portLabel.AutoEllipsis = true;
            resources.ApplyResources(this.portLabel, "portLabel");
            this.portLabel.Name = "portLabel";
            this.portLabel.Click += new System.EventHandler(this.OnControlClicked);
            // 
            // statusPictuteBox
            // 
            resources.ApplyResources(this.statusPictuteBox, "statusPictuteBox");
            this.statusPictuteBox.Image = global::CommonDtmControls.Properties.Resources.PortDiabled;
            this.statusPictuteBox.Name = "statusPictuteBox";
            this.statusPictuteBox.TabStop = false;
            this.statusPictuteBox.Click += new System.EventHandler(this.OnControlClicked);
            // 
            // editImageHolderPanel
            // 
            resources.ApplyResources(this.editImageHolderPanel, "editImageHolderPanel");
            this.editImageHolderPanel.Name = "editImageHolderPanel";
            this.editImageHolderPanel.Click += new System.EventHandler(this.OnControlClicked);
            // 
            // statusHolderPanel
            // 
            resources.ApplyResources(this.statusHolderPanel, "statusHolderPanel");
            this.statusHolderPanel.BackColor = System.Drawing.Color.White;
            this.statusHolderPanel.Controls.Add(this.portLabel);
            this.statusHolderPanel.Controls.Add(this.statusPictuteBox);
            this.statusHolderPanel.Name = "statusHolderPanel";
            // 
            // baseControlPanel
            // 
            resources.ApplyResources(this.baseControlPanel, "baseControlPanel");
            this.baseControlPanel.Controls.Add(this.editImageHolderPanel);
            this.baseControlPanel.Controls.Add(this.statusHolderPanel);
            this.baseControlPanel.Name = "baseControlPanel";
            this.baseControlPanel.Click += new System.EventHandler(this.OnControlClicked);
            // 
            // PortStatusControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.baseControlPanel);
            this.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this, "$this");
            this.Name = "PortStatusControl";
            this.Click += new System.EventHandler(this.OnControlClicked);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.OnControlPaintEvent);
            ((System.ComponentModel.ISupportInitialize)(this.statusPictuteBox)).EndInit();
            this.statusHolderPanel.ResumeLayout(false);
            this.baseControlPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.Label portLabel;
        private System.Windows.Forms.PictureBox statusPictuteBox;
        private System.Windows.Forms.Panel editImageHolderPanel;
        private System.Windows.Forms.Panel statusHolderPanel;
        private System.Windows.Forms.Panel baseControlPanel;
    }
}
