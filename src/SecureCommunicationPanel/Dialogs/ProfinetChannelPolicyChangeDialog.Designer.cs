namespace SecureCommunicationPanel.Dialogs
{
    partial class ProfinetChannelPolicyChangeDialog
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProfinetChannelPolicyChangeDialog));
            this.btnOk = new System.Windows.Forms.Button();
            this.rtbProfinetConnectionMsg = new System.Windows.Forms.RichTextBox();
            this.tblLPanelForTitle = new System.Windows.Forms.TableLayoutPanel();
            this.btnClose = new System.Windows.Forms.Button();
            this.lblProfinetConnectionTitle = new System.Windows.Forms.Label();
            this.pboxKey = new System.Windows.Forms.PictureBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnContinue = new System.Windows.Forms.Button();
            this.tblLPanelForTitle.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pboxKey)).BeginInit();
            this.SuspendLayout();
            // 
            // btnOk
            // 
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
            this.btnOk.Name = "btnOk";
            this.btnOk.Tag = "0";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // rtbProfinetConnectionMsg
            // 
            this.rtbProfinetConnectionMsg.BackColor = System.Drawing.Color.White;
            this.rtbProfinetConnectionMsg.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.rtbProfinetConnectionMsg, "rtbProfinetConnectionMsg");
            this.rtbProfinetConnectionMsg.Name = "rtbProfinetConnectionMsg";
            this.rtbProfinetConnectionMsg.ReadOnly = true;
            this.rtbProfinetConnectionMsg.TabStop = false;
            // 
            // tblLPanelForTitle
            // 
            this.tblLPanelForTitle.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(61)))), ((int)(((byte)(205)))), ((int)(((byte)(88)))));
            resources.ApplyResources(this.tblLPanelForTitle, "tblLPanelForTitle");
            this.tblLPanelForTitle.Controls.Add(this.btnClose, 1, 0);
            this.tblLPanelForTitle.Controls.Add(this.lblProfinetConnectionTitle, 0, 0);
            this.tblLPanelForTitle.Name = "tblLPanelForTitle";
            // 
            // btnClose
            // 
            this.btnClose.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(61)))), ((int)(((byte)(205)))), ((int)(((byte)(88)))));
            resources.ApplyResources(this.btnClose, "btnClose");
            this.btnClose.FlatAppearance.BorderSize = 0;
            this.btnClose.ForeColor = System.Drawing.Color.White;
            this.btnClose.Name = "btnClose";
            this.btnClose.TabStop = false;
            this.btnClose.UseVisualStyleBackColor = false;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // lblProfinetConnectionTitle
            // 
            resources.ApplyResources(this.lblProfinetConnectionTitle, "lblProfinetConnectionTitle");
            this.lblProfinetConnectionTitle.ForeColor = System.Drawing.Color.White;
            this.lblProfinetConnectionTitle.Name = "lblProfinetConnectionTitle";
            // 
            // pboxKey
            // 
            this.pboxKey.Image = global::SecureCommunicationPanel.Properties.Resources.SE_Key;
            resources.ApplyResources(this.pboxKey, "pboxKey");
            this.pboxKey.Name = "pboxKey";
            this.pboxKey.TabStop = false;
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnContinue
            // 
            resources.ApplyResources(this.btnContinue, "btnContinue");
            this.btnContinue.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
            this.btnContinue.Name = "btnContinue";
            this.btnContinue.Tag = "0";
            this.btnContinue.UseVisualStyleBackColor = true;
            this.btnContinue.Click += new System.EventHandler(this.btnContinue_Click);
            // 
            // ProfinetChannelPolicyChangeDialog
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.White;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.tblLPanelForTitle);
            this.Controls.Add(this.pboxKey);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnContinue);
            this.Controls.Add(this.rtbProfinetConnectionMsg);
            resources.ApplyResources(this, "$this");
            this.Name = "ProfinetChannelPolicyChangeDialog";
            this.PSBackColor.AttributeName = "";
            this.PSBackColor.AttributeType = "";
            this.PSBackColor.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.Replace;
            this.PSVisible.AttributeName = "";
            this.PSVisible.AttributeType = "";
            this.PSVisible.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.Replace;
            this.PSWidgetIdentifer.AttributeName = "";
            this.PSWidgetIdentifer.AttributeType = "";
            this.PSWidgetIdentifer.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.Replace;
            this.tblLPanelForTitle.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pboxKey)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.Button btnContinue;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.PictureBox pboxKey;
        protected System.Windows.Forms.Label lblProfinetConnectionTitle;
        protected System.Windows.Forms.Button btnClose;
        protected System.Windows.Forms.TableLayoutPanel tblLPanelForTitle;
        private System.Windows.Forms.RichTextBox rtbProfinetConnectionMsg;
        private System.Windows.Forms.Button btnOk;
    }
}
