namespace LordeVel
{
    partial class MntReportUserControl
    {
        /// <summary>
        ///     Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Label lblName;

        private System.Windows.Forms.PictureBox picPencil;

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;

        private System.Windows.Forms.Panel panel;

        private System.Windows.Forms.ToolTip toolTipUsrCtrl;

        private System.Windows.Forms.Panel optionalPanel;

        /// <summary>
        ///     Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        ///     Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MntReportUserControl));
            this.lblName = new System.Windows.Forms.Label();
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.panel = new System.Windows.Forms.Panel();
            this.picPencil = new System.Windows.Forms.PictureBox();
            this.optionalPanel = new System.Windows.Forms.Panel();
            this.toolTipUsrCtrl = new System.Windows.Forms.ToolTip(this.components);
            this.tableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picPencil)).BeginInit();
            this.SuspendLayout();
            // 
            // lblName
            // 
            resources.ApplyResources(this.lblName, "lblName");
            this.lblName.ForeColor = System.Drawing.Color.Black;
            this.lblName.Name = "lblName";
            // 
            // tableLayoutPanel
            // 
            resources.ApplyResources(this.tableLayoutPanel, "tableLayoutPanel");
            this.tableLayoutPanel.Controls.Add(this.lblName, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.panel, 2, 0);
            this.tableLayoutPanel.Controls.Add(this.picPencil, 1, 0);
            this.tableLayoutPanel.Controls.Add(this.optionalPanel, 3, 0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            // 
            // panel
            // 
            resources.ApplyResources(this.panel, "panel");
            this.panel.Name = "panel";
            // 
            // picPencil
            // 
            this.picPencil.Image = global::LordeVel.Properties.Resources.Pencil;
            resources.ApplyResources(this.picPencil, "picPencil");
            this.picPencil.Name = "picPencil";
            this.picPencil.TabStop = false;
            // 
            // optionalPanel
            // 
            resources.ApplyResources(this.optionalPanel, "optionalPanel");
            this.optionalPanel.Name = "optionalPanel";
            // 
            // MntReportUserControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.tableLayoutPanel);
            resources.ApplyResources(this, "$this");
            this.Name = "MntReportUserControl";
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picPencil)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
