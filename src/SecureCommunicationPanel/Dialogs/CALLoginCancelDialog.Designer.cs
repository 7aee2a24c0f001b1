using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GUILibraryInterfaces.DialogBox;

namespace SecureCommunicationPanel.Dialogs
{
    partial class CALLoginCancelDialog : PSDialogBoxGeneric
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;
        private Button btnOK;
        private PictureBox pboxKey;
        protected Label lblPasswordChangeTitle;
        protected Button btnClose;
        protected TableLayoutPanel tblLPanelForTitle;
        private Label lblPasswordChangeMsg;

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
        void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CALLoginCancelDialog));
            this.tblLPanelForTitle = new System.Windows.Forms.TableLayoutPanel();
            this.btnClose = new System.Windows.Forms.Button();
            this.lblPasswordChangeTitle = new System.Windows.Forms.Label();
            this.pboxKey = new System.Windows.Forms.PictureBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.lblPasswordChangeMsg = new System.Windows.Forms.Label();
            this.tblLPanelForTitle.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pboxKey)).BeginInit();
            this.SuspendLayout();
            // 
            // tblLPanelForTitle
            // 
            this.tblLPanelForTitle.BackColor = Color.FromArgb(61, 205, 88);
            resources.ApplyResources(this.tblLPanelForTitle, "tblLPanelForTitle");
            this.tblLPanelForTitle.Controls.Add(this.btnClose, 1, 0);
            this.tblLPanelForTitle.Controls.Add(this.lblPasswordChangeTitle, 0, 0);
            this.tblLPanelForTitle.Name = "tblLPanelForTitle";
            // 
            // btnClose
            // 
            this.btnClose.BackColor = System.Drawing.Color.FromArgb(61, 205, 88);
            resources.ApplyResources(this.btnClose, "btnClose");
            this.btnClose.FlatAppearance.BorderSize = 0;
            this.btnClose.ForeColor = System.Drawing.Color.White;
            this.btnClose.Name = "btnClose";
            this.btnClose.TabStop = false;
            this.btnClose.UseVisualStyleBackColor = false;
            this.btnClose.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // lblPasswordChangeTitle
            // 
            resources.ApplyResources(this.lblPasswordChangeTitle, "lblPasswordChangeTitle");
            this.lblPasswordChangeTitle.ForeColor = System.Drawing.Color.White;
            this.lblPasswordChangeTitle.Name = "lblPasswordChangeTitle";
            // 
            // pboxKey
            // 
            this.pboxKey.Image = global::SecureCommunicationPanel.Properties.Resources.Help_Icon;
            resources.ApplyResources(this.pboxKey, "pboxKey");
            this.pboxKey.Name = "pboxKey";
            this.pboxKey.TabStop = false;
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.btnOK.Name = "btnOK";
            this.btnOK.Tag = "0";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // lblPasswordChangeMsg
            // 
            this.lblPasswordChangeMsg.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.lblPasswordChangeMsg, "lblPasswordChangeMsg");
            this.lblPasswordChangeMsg.Name = "lblPasswordChangeMsg";
            // 
            // CALLoginCancelDialog
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.Color.White;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.tblLPanelForTitle);
            this.Controls.Add(this.pboxKey);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.lblPasswordChangeMsg);
            this.Name = "CALLoginCancelDialog";
            this.PSBackColor.AttributeName = "";
            this.PSBackColor.AttributeType = "";
            this.PSBackColor.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.IDENTITY;
            this.PSVisible.AttributeName = "";
            this.PSVisible.AttributeType = "";
            this.PSVisible.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.IDENTITY;
            this.PSWidgetIdentifer.AttributeName = "";
            this.PSWidgetIdentifer.AttributeType = "";
            this.PSWidgetIdentifer.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.IDENTITY;
            this.tblLPanelForTitle.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pboxKey)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
