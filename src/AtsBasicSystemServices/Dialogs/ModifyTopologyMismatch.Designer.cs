namespace AtsBasicSystemServices.Dialogs
{
    partial class ModifyTopologyMismatch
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
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ModifyTopologyMismatch));
            this.label1 = new System.Windows.Forms.Label();
            this.gpBoxDeviceInfo = new System.Windows.Forms.GroupBox();
            this.lblDeviceFirmwareVersionValue = new System.Windows.Forms.Label();
            this.lblDeviceReferenceValue = new System.Windows.Forms.Label();
            this.lblDeviceFirmware = new System.Windows.Forms.Label();
            this.lblDeviceReference = new System.Windows.Forms.Label();
            this.gpBoxDtmInfo = new System.Windows.Forms.GroupBox();
            this.lblDtmFirmwareVersionValue = new System.Windows.Forms.Label();
            this.lblDtmReferencValue = new System.Windows.Forms.Label();
            this.lblDtmReference = new System.Windows.Forms.Label();
            this.lblDtmFirmware = new System.Windows.Forms.Label();
            this.lblTopologyModifyQuestion = new System.Windows.Forms.Label();
            this.pbInformationImage = new System.Windows.Forms.PictureBox();
            this.lblfwComaptibility = new System.Windows.Forms.Label();
            this.pnlfwCompatibility = new System.Windows.Forms.Panel();
            this.gpBoxDeviceInfo.SuspendLayout();
            this.gpBoxDtmInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbInformationImage)).BeginInit();
            this.pnlfwCompatibility.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.label1.Name = "label1";
            // 
            // gpBoxDeviceInfo
            // 
            this.gpBoxDeviceInfo.Controls.Add(this.lblDeviceFirmwareVersionValue);
            this.gpBoxDeviceInfo.Controls.Add(this.lblDeviceReferenceValue);
            this.gpBoxDeviceInfo.Controls.Add(this.lblDeviceFirmware);
            this.gpBoxDeviceInfo.Controls.Add(this.lblDeviceReference);
            resources.ApplyResources(this.gpBoxDeviceInfo, "gpBoxDeviceInfo");
            this.gpBoxDeviceInfo.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.gpBoxDeviceInfo.Name = "gpBoxDeviceInfo";
            this.gpBoxDeviceInfo.TabStop = false;
            // 
            // lblDeviceFirmwareVersionValue
            // 
            resources.ApplyResources(this.lblDeviceFirmwareVersionValue, "lblDeviceFirmwareVersionValue");
            this.lblDeviceFirmwareVersionValue.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.lblDeviceFirmwareVersionValue.Name = "lblDeviceFirmwareVersionValue";
            // 
            // lblDeviceReferenceValue
            // 
            resources.ApplyResources(this.lblDeviceReferenceValue, "lblDeviceReferenceValue");
            this.lblDeviceReferenceValue.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.lblDeviceReferenceValue.Name = "lblDeviceReferenceValue";
            // 
            // lblDeviceFirmware
            // 
            resources.ApplyResources(this.lblDeviceFirmware, "lblDeviceFirmware");
            this.lblDeviceFirmware.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.lblDeviceFirmware.Name = "lblDeviceFirmware";
            // 
            // lblDeviceReference
            // 
            resources.ApplyResources(this.lblDeviceReference, "lblDeviceReference");
            this.lblDeviceReference.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.lblDeviceReference.Name = "lblDeviceReference";
            // 
            // gpBoxDtmInfo
            // 
            this.gpBoxDtmInfo.Controls.Add(this.lblDtmFirmwareVersionValue);
            this.gpBoxDtmInfo.Controls.Add(this.lblDtmReferencValue);
            this.gpBoxDtmInfo.Controls.Add(this.lblDtmReference);
            this.gpBoxDtmInfo.Controls.Add(this.lblDtmFirmware);
            resources.ApplyResources(this.gpBoxDtmInfo, "gpBoxDtmInfo");
            this.gpBoxDtmInfo.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.gpBoxDtmInfo.Name = "gpBoxDtmInfo";
            this.gpBoxDtmInfo.TabStop = false;
            // 
            // lblDtmFirmwareVersionValue
            // 
            resources.ApplyResources(this.lblDtmFirmwareVersionValue, "lblDtmFirmwareVersionValue");
            this.lblDtmFirmwareVersionValue.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.lblDtmFirmwareVersionValue.Name = "lblDtmFirmwareVersionValue";
            // 
            // lblDtmReferencValue
            // 
            resources.ApplyResources(this.lblDtmReferencValue, "lblDtmReferencValue");
            this.lblDtmReferencValue.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.lblDtmReferencValue.Name = "lblDtmReferencValue";
            // 
            // lblDtmReference
            // 
            resources.ApplyResources(this.lblDtmReference, "lblDtmReference");
            this.lblDtmReference.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.lblDtmReference.Name = "lblDtmReference";
            // 
            // lblDtmFirmware
            // 
            resources.ApplyResources(this.lblDtmFirmware, "lblDtmFirmware");
            this.lblDtmFirmware.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.lblDtmFirmware.Name = "lblDtmFirmware";
            // 
            // lblTopologyModifyQuestion
            // 
            resources.ApplyResources(this.lblTopologyModifyQuestion, "lblTopologyModifyQuestion");
            this.lblTopologyModifyQuestion.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.lblTopologyModifyQuestion.Name = "lblTopologyModifyQuestion";
            // 
            // pbInformationImage
            // 
            this.pbInformationImage.Image = AtsBasicSystemServices.Properties.Resource.Warning_New;
            resources.ApplyResources(this.pbInformationImage, "pbInformationImage");
            this.pbInformationImage.Name = "pbInformationImage";
            this.pbInformationImage.TabStop = false;
            // 
            // lblfwComaptibility
            // 
            resources.ApplyResources(this.lblfwComaptibility, "lblfwComaptibility");
            this.lblfwComaptibility.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.lblfwComaptibility.Name = "lblfwComaptibility";
            // 
            // pnlfwCompatibility
            // 
            this.pnlfwCompatibility.Controls.Add(this.pbInformationImage);
            this.pnlfwCompatibility.Controls.Add(this.lblfwComaptibility);
            resources.ApplyResources(this.pnlfwCompatibility, "pnlfwCompatibility");
            this.pnlfwCompatibility.Name = "pnlfwCompatibility";
            // 
            // ModifyTopologyMismatch
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.pnlfwCompatibility);
            this.Controls.Add(this.lblTopologyModifyQuestion);
            this.Controls.Add(this.gpBoxDeviceInfo);
            this.Controls.Add(this.gpBoxDtmInfo);
            this.Controls.Add(this.label1);
            this.DialogBoxStyle = GUILibraryInterfaces.DialogBox.DialogBoxStyle.YesNo;
            this.Name = "ModifyTopologyMismatch";
            this.PSBackColor.AttributeName = "";
            this.PSBackColor.AttributeType = "";
            this.PSBackColor.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.None;
            this.PSVisible.AttributeName = "";
            this.PSVisible.AttributeType = "";
            this.PSVisible.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.None;
            this.PSWidgetIdentifer.AttributeName = "";
            this.PSWidgetIdentifer.AttributeType = "";
            this.PSWidgetIdentifer.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.None;
            resources.ApplyResources(this, "$this");
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.gpBoxDtmInfo, 0);
            this.Controls.SetChildIndex(this.gpBoxDeviceInfo, 0);
            this.Controls.SetChildIndex(this.lblTopologyModifyQuestion, 0);
            this.Controls.SetChildIndex(this.pnlfwCompatibility, 0);
            this.gpBoxDeviceInfo.ResumeLayout(false);
            this.gpBoxDeviceInfo.PerformLayout();
            this.gpBoxDtmInfo.ResumeLayout(false);
            this.gpBoxDtmInfo.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbInformationImage)).EndInit();
            this.pnlfwCompatibility.ResumeLayout(false);
            this.pnlfwCompatibility.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox gpBoxDeviceInfo;
        private System.Windows.Forms.Label lblDeviceFirmware;
        private System.Windows.Forms.Label lblDeviceReference;
        private System.Windows.Forms.GroupBox gpBoxDtmInfo;
        private System.Windows.Forms.Label lblDtmReference;
        private System.Windows.Forms.Label lblDtmFirmware;
        private System.Windows.Forms.Label lblTopologyModifyQuestion;
        private System.Windows.Forms.PictureBox pbInformationImage;
        private System.Windows.Forms.Label lblfwComaptibility;
        private System.Windows.Forms.Label lblDtmReferencValue;
        private System.Windows.Forms.Label lblDtmFirmwareVersionValue;
        private System.Windows.Forms.Label lblDeviceFirmwareVersionValue;
        private System.Windows.Forms.Label lblDeviceReferenceValue;
        private System.Windows.Forms.Panel pnlfwCompatibility;
    }
}
