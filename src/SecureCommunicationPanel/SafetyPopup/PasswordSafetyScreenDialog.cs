/*
 * A warning popup whose layout, text and positions come from resources. Both buttons route to one
 * handler, which maps the clicked button's DialogResult into the first slot of the base Result
 * array and then closes the dialog. Continue carries OK and reports Yes. Cancel carries Cancel and
 * reports No.
 */
using GUILibraryInterfaces.Common;
using GUILibraryInterfaces.DialogBox;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SecureCommunicationPanel.SafetyPopup
{
    public class PasswordSafetyScreenDialog : PSDialogBoxGeneric
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblDangerMsg;
        private System.Windows.Forms.Panel pnlTitle;
        private System.Windows.Forms.PictureBox pcbExclam;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.Label rtBoxWarningMsg;
        private System.Windows.Forms.Label lblHazardWarning;
        public System.Windows.Forms.Button btnContinue;
        public System.Windows.Forms.Button btnCancel;

        public PasswordSafetyScreenDialog()
        {
            InitializeComponent();
            // This must follow InitializeComponent, because the buttons it subscribes to only
            // exist after that call.
            InitializeSafetyControl();
        }

        private void InitializeSafetyControl()
        {
            this.btnContinue.Click += new System.EventHandler(OnButtonClicked);
            this.btnCancel.Click += new System.EventHandler(OnButtonClicked);
        }

        protected virtual void OnButtonClicked(object sender, EventArgs eventArguments)
        {
            // If the sender is not a Button, nothing is recorded and the dialog stays open.
            var control = (sender as Button);

            if (control != null)
            {
                // Every DialogResult other than OK is reported as No.
                if (control.DialogResult == DialogResult.OK)
                    Result[0] = DialogBoxResult.Yes;
                else
                    Result[0] = DialogBoxResult.No;

                CloseDialogBox();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Owned components are released only on an explicit dispose, not from a finalizer. The
            // base class is always called.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout is suspended while each control gets its resource-keyed settings. The "$this" key
        /// applies resource settings to the dialog itself.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PasswordSafetyScreenDialog));
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnContinue = new System.Windows.Forms.Button();
            this.rtBoxWarningMsg = new System.Windows.Forms.Label();
            this.lblHazardWarning = new System.Windows.Forms.Label();
            this.pnlTitle = new System.Windows.Forms.Panel();
            this.pcbExclam = new System.Windows.Forms.PictureBox();
            this.lblTitle = new System.Windows.Forms.Label();
            this.lblDangerMsg = new System.Windows.Forms.Label();
            this.pnlTitle.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pcbExclam)).BeginInit();
            this.SuspendLayout();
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
            // lblHazardWarning
            // 
            resources.ApplyResources(this.lblHazardWarning, "lblHazardWarning");
            this.lblHazardWarning.Name = "lblHazardWarning";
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
            // lblDangerMsg
            // 
            resources.ApplyResources(this.lblDangerMsg, "lblDangerMsg");
            this.lblDangerMsg.Name = "lblDangerMsg";
            // 
            // PasswordSafetyScreenDialog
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
            this.Name = "PasswordSafetyScreenDialog";
            this.PSBackColor.AttributeName = "";
            this.PSBackColor.AttributeType = "";
            this.PSBackColor.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.Read;
            this.PSVisible.AttributeName = "";
            this.PSVisible.AttributeType = "";
            this.PSVisible.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.Read;
            this.PSWidgetIdentifer.AttributeName = "";
            this.PSWidgetIdentifer.AttributeType = "";
            this.PSWidgetIdentifer.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.Read;
            this.pnlTitle.ResumeLayout(false);
            this.pnlTitle.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pcbExclam)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
