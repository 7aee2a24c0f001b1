using System.Drawing;
using System.Windows.Forms;

namespace CommonDtmControls.MotorCommissioning
{
    partial class McCustomImagePanel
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(McCustomImagePanel));
            imageHolderPanel = new Panel();
            infoHolder = new Panel();
            scopeNavigationInfo = new Label();
            scopeNavigationInfoExt = new Label();
            scopeTabLinkLabel = new LinkLabel();
            infoHolder.SuspendLayout();
            SuspendLayout();
            // 
            // imageHolderPanel
            // 
            imageHolderPanel.BackColor = Color.Transparent;
            imageHolderPanel.BackgroundImage = (Image)resources.GetObject("imageHolderPanel.BackgroundImage");
            imageHolderPanel.BackgroundImageLayout = ImageLayout.Zoom;
            imageHolderPanel.Location = new Point(0, 0);
            imageHolderPanel.Name = "imageHolderPanel";
            imageHolderPanel.Size = new Size(445, 245);
            imageHolderPanel.TabIndex = 0;
            // 
            // infoHolder
            // 
            infoHolder.BackColor = Color.Transparent;
            infoHolder.Controls.Add(scopeTabLinkLabel);
            infoHolder.Controls.Add(scopeNavigationInfoExt);
            infoHolder.Controls.Add(scopeNavigationInfo);
            infoHolder.Location = new Point(101, 61);
            infoHolder.Name = "infoHolder";
            infoHolder.Size = new Size(300, 102);
            infoHolder.TabIndex = 0;
            // 
            // scopeNavigationInfo
            // 
            scopeNavigationInfo.AutoSize = true;
            scopeNavigationInfo.Location = new Point(17, 30);
            scopeNavigationInfo.Name = "scopeNavigationInfo";
            scopeNavigationInfo.Size = new Size(180, 13);
            scopeNavigationInfo.TabIndex = 0;
            scopeNavigationInfo.Text = "FRO, SRFR, SOTR can be traced in";
            // 
            // scopeNavigationInfoExt
            // 
            scopeNavigationInfoExt.AutoSize = true;
            scopeNavigationInfoExt.Location = new Point(17, 60);
            scopeNavigationInfoExt.Name = "scopeNavigationInfoExt";
            scopeNavigationInfoExt.Size = new Size(238, 13);
            scopeNavigationInfoExt.TabIndex = 1;
            scopeNavigationInfoExt.Text = "Please click on the hyperlink to navigate to view.";
            // 
            // scopeTabLinkLabel
            // 
            scopeTabLinkLabel.AutoSize = true;
            scopeTabLinkLabel.Location = new Point(203, 30);
            scopeTabLinkLabel.Name = "scopeTabLinkLabel";
            scopeTabLinkLabel.Size = new Size(60, 13);
            scopeTabLinkLabel.TabIndex = 2;
            scopeTabLinkLabel.TabStop = true;
            scopeTabLinkLabel.Text = "Scope Tab";
            // 
            // McCustomImagePanel
            // 
            BackgroundImage = (Image)resources.GetObject("$this.BackgroundImage");
            BackgroundImageLayout = ImageLayout.Stretch;
            Controls.Add(infoHolder);
            DoubleBuffered = true;
            Name = "McCustomImagePanel";
            Size = new Size(450, 250);
            infoHolder.ResumeLayout(false);
            infoHolder.PerformLayout();
            ResumeLayout(false);

        }

        #endregion

        private Panel imageHolderPanel;
        private Panel infoHolder;
        private LinkLabel scopeTabLinkLabel;
        private Label scopeNavigationInfoExt;
        private Label scopeNavigationInfo;
    }
}
