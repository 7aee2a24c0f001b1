namespace SecureCommunicationPanel.Dialogs.SafetyPopup
{
    partial class PasswordAccessMgmtSafetyScreenDialog
    {
        // <summary>
        // Required designer variable.
        // </summary>
        private System.ComponentModel.IContainer components = null;

        // <summary>
        // Clean up any resources being used.
        // </summary>
        // <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        // <summary>
        // Required method for Designer support - do not modify
        // the contents of this method with the code editor.
        // </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PasswordAccessMgmtSafetyScreenDialog));
            this.lblDangerMsg = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnContinue = new System.Windows.Forms.Button();
            this.rtBoxWarningMsg = new System.Windows.Forms.Label();
            this.pnlTitle = new System.Windows.Forms.Panel();
            this.pcbExclam = new System.Windows.Forms.PictureBox();
            this.lblTitle = new System.Windows.Forms.Label();
            this.lblHazardWarning = new System.Windows.Forms.Label();
            this.pnlTitle.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pcbExclam)).BeginInit();
            this.SuspendLayout();
            //
            // lblDangerMsg
            //
            resources.ApplyResources(this.lblDangerMsg, "lblDangerMsg");
            this.lblDangerMsg.Name = "lblDangerMsg";
            //
            // btnCancel
            //
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            //
            // btnContinue
            //
            this.btnContinue.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.btnContinue, "btnContinue");
            this.btnContinue.Name = "btnContinue";
            this.btnContinue.UseVisualStyleBackColor = true;
            //
            // rtBoxWarningMsg
            //
            this.rtBoxWarningMsg.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.rtBoxWarningMsg, "rtBoxWarningMsg");
            this.rtBoxWarningMsg.Name = "rtBoxWarningMsg";
            //
            // pnlTitle
            //
            this.pnlTitle.BackColor = System.Drawing.Color.Orange;
            this.pnlTitle.Controls.Add(this.pcbExclam);
            this.pnlTitle.Controls.Add(this.lblTitle);
            resources.ApplyResources(this.pnlTitle, "pnlTitle");
            this.pnlTitle.Name = "pnlTitle";
            //
            // pcbExclam
            //
            this.pcbExclam.Image = global::SecureCommunicationPanel.Properties.Resources.ExclamBlack;
            resources.ApplyResources(this.pcbExclam, "pcbExclam");
            this.pcbExclam.Name = "pcbExclam";
            this.pcbExclam.TabStop = false;
            //
            // lblTitle
            //
            resources.ApplyResources(this.lblTitle, "lblTitle");
            this.lblTitle.ForeColor = System.Drawing.Color.Black;
            this.lblTitle.Name = "lblTitle";
            //
            // lblHazardWarning
            //
            resources.ApplyResources(this.lblHazardWarning, "lblHazardWarning");
            this.lblHazardWarning.Name = "lblHazardWarning";
            //
            // PasswordAccessMgmtSafetyScreenDialog
            //
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.White;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.lblDangerMsg);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnContinue);
            this.Controls.Add(this.rtBoxWarningMsg);
            this.Controls.Add(this.pnlTitle);
            this.Controls.Add(this.lblHazardWarning);
            resources.ApplyResources(this, "$this");
            this.Name = "PasswordAccessMgmtSafetyScreenDialog";
            this.PSBackColor.AttributeName = "";
            this.PSBackColor.AttributeType = "";
            this.PSBackColor.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.Replace;
            this.PSVisible.AttributeName = "";
            this.PSVisible.AttributeType = "";
            this.PSVisible.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.Replace;
            this.PSWidgetIdentifer.AttributeName = "";
            this.PSWidgetIdentifer.AttributeType = "";
            this.PSWidgetIdentifer.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.Replace;
            this.pnlTitle.ResumeLayout(false);
            this.pnlTitle.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pcbExclam)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
        private System.Windows.Forms.Panel pnlTitle;
        private System.Windows.Forms.PictureBox pcbExclam;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.Label rtBoxWarningMsg;
        private System.Windows.Forms.Label lblHazardWarning;
        public System.Windows.Forms.Button btnContinue;
        public System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label lblDangerMsg;
    }
}
