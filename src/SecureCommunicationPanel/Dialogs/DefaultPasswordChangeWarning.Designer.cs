using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GUILibraryInterfaces.DialogBox;

namespace SecureCommunicationPanel.Dialogs
{
    partial class DefaultPasswordChangeWarning : PSDialogBoxGeneric
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;
        private Button btnChangePassword;
        private Button btnDoItLater;
        private PictureBox pboxKey;
        protected Label lblPasswordChangeTitle;
        protected Button btnClose;
        protected TableLayoutPanel tblLPanelForTitle;
        private RichTextBox rtbPasswordChangeMsg;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DefaultPasswordChangeWarning));
            this.btnChangePassword = new System.Windows.Forms.Button();
            this.btnDoItLater = new System.Windows.Forms.Button();
            this.lblPasswordChangeTitle = new System.Windows.Forms.Label();
            this.btnClose = new System.Windows.Forms.Button();
            this.tblLPanelForTitle = new System.Windows.Forms.TableLayoutPanel();
            this.rtbPasswordChangeMsg = new System.Windows.Forms.RichTextBox();
            this.pboxKey = new System.Windows.Forms.PictureBox();
            this.tblLPanelForTitle.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pboxKey)).BeginInit();
            this.SuspendLayout();
            // 
            // btnChangePassword
            // 
            resources.ApplyResources(this.btnChangePassword, "btnChangePassword");
            this.btnChangePassword.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.btnChangePassword.Name = "btnChangePassword";
            this.btnChangePassword.Tag = "0";
            this.btnChangePassword.UseVisualStyleBackColor = true;
            this.btnChangePassword.Click += new System.EventHandler(this.btnChangePassword_Click);
            // 
            // btnDoItLater
            // 
            resources.ApplyResources(this.btnDoItLater, "btnDoItLater");
            this.btnDoItLater.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.btnDoItLater.Name = "btnDoItLater";
            this.btnDoItLater.UseVisualStyleBackColor = true;
            this.btnDoItLater.Click += new System.EventHandler(this.btnDoItLater_Click);
            // 
            // lblPasswordChangeTitle
            // 
            resources.ApplyResources(this.lblPasswordChangeTitle, "lblPasswordChangeTitle");
            this.lblPasswordChangeTitle.ForeColor = System.Drawing.Color.White;
            this.lblPasswordChangeTitle.Name = "lblPasswordChangeTitle";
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
            this.btnClose.Click += new System.EventHandler(this.btnDoItLater_Click);
            // 
            // tblLPanelForTitle
            // 
            this.tblLPanelForTitle.BackColor = Color.FromArgb(61, 205, 88);
            resources.ApplyResources(this.tblLPanelForTitle, "tblLPanelForTitle");
            this.tblLPanelForTitle.Controls.Add(this.btnClose, 1, 0);
            this.tblLPanelForTitle.Controls.Add(this.lblPasswordChangeTitle, 0, 0);
            this.tblLPanelForTitle.Name = "tblLPanelForTitle";
            // 
            // rtbPasswordChangeMsg
            // 
            this.rtbPasswordChangeMsg.BackColor = System.Drawing.Color.White;
            this.rtbPasswordChangeMsg.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.rtbPasswordChangeMsg, "rtbPasswordChangeMsg");
            this.rtbPasswordChangeMsg.Name = "rtbPasswordChangeMsg";
            this.rtbPasswordChangeMsg.ReadOnly = true;
            this.rtbPasswordChangeMsg.TabStop = false;
            // 
            // pboxKey
            // 
            this.pboxKey.Image = global::SecureCommunicationPanel.Properties.Resources.SE_Key;
            resources.ApplyResources(this.pboxKey, "pboxKey");
            this.pboxKey.Name = "pboxKey";
            this.pboxKey.TabStop = false;
            // 
            // DefaultPasswordChangeWarning
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.Color.White;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.tblLPanelForTitle);
            this.Controls.Add(this.pboxKey);
            this.Controls.Add(this.btnDoItLater);
            this.Controls.Add(this.btnChangePassword);
            this.Controls.Add(this.rtbPasswordChangeMsg);
            this.Name = "DefaultPasswordChangeWarning";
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
