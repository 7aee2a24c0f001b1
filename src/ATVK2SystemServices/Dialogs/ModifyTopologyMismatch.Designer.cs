namespace ATVK2SystemServices.Dialogs
{
    using GUILibraryInterfaces.DialogBox;
	using GUIDeviceLibrary.SafetyPopup;
	
	partial class ModifyTopologyMismatch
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support – do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ModifyTopologyMismatch));
			this.label1 = new System.Windows.Forms.Label();
			this.gpBoxDeviceInfo = new System.Windows.Forms.GroupBox();
			this.lblDeviceSlotAValue = new System.Windows.Forms.Label();
			this.lblDeviceFirmwareVersionValue = new System.Windows.Forms.Label();
			this.lblDeviceReferenceValue = new System.Windows.Forms.Label();
			this.lblDeviceSlotA = new System.Windows.Forms.Label();
			this.lblDeviceFirmware = new System.Windows.Forms.Label();
			this.lblDeviceReference = new System.Windows.Forms.Label();
			this.gpBoxDtmInfo = new System.Windows.Forms.GroupBox();
			this.lblDtmSlotAValue = new System.Windows.Forms.Label();
			this.lblDtmFirmwareVersionValue = new System.Windows.Forms.Label();
			this.lblDtmReferencValue = new System.Windows.Forms.Label();
			this.lblDtmSlotA = new System.Windows.Forms.Label();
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
			this.label1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
			this.label1.Name = "label1";
			// 
			// gpBoxDeviceInfo
			// 
			this.gpBoxDeviceInfo.Controls.Add(this.lblDeviceSlotAValue);
			this.gpBoxDeviceInfo.Controls.Add(this.lblDeviceFirmwareVersionValue);
			this.gpBoxDeviceInfo.Controls.Add(this.lblDeviceReferenceValue);
			this.gpBoxDeviceInfo.Controls.Add(this.lblDeviceSlotA);
			this.gpBoxDeviceInfo.Controls.Add(this.lblDeviceFirmware);
			this.gpBoxDeviceInfo.Controls.Add(this.lblDeviceReference);
			resources.ApplyResources(this.gpBoxDeviceInfo, "gpBoxDeviceInfo");
			this.gpBoxDeviceInfo.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
			this.gpBoxDeviceInfo.Name = "gpBoxDeviceInfo";
			this.gpBoxDeviceInfo.TabStop = false;
			// 
			// lblDeviceSlotAValue
			// 
			resources.ApplyResources(this.lblDeviceSlotAValue, "lblDeviceSlotAValue");
			this.lblDeviceSlotAValue.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
			this.lblDeviceSlotAValue.Name = "lblDeviceSlotAValue";
			// 
			// lblDeviceFirmwareVersionValue
			// 
			resources.ApplyResources(this.lblDeviceFirmwareVersionValue, "lblDeviceFirmwareVersionValue");
			this.lblDeviceFirmwareVersionValue.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
			this.lblDeviceFirmwareVersionValue.Name = "lblDeviceFirmwareVersionValue";
			// 
			// lblDeviceReferenceValue
			// 
			resources.ApplyResources(this.lblDeviceReferenceValue, "lblDeviceReferenceValue");
			this.lblDeviceReferenceValue.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
			this.lblDeviceReferenceValue.Name = "lblDeviceReferenceValue";
			// 
			// lblDeviceSlotA
			// 
			resources.ApplyResources(this.lblDeviceSlotA, "lblDeviceSlotA");
			this.lblDeviceSlotA.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
			this.lblDeviceSlotA.Name = "lblDeviceSlotA";
			// 
			// lblDeviceFirmware
			// 
			resources.ApplyResources(this.lblDeviceFirmware, "lblDeviceFirmware");
			this.lblDeviceFirmware.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
			this.lblDeviceFirmware.Name = "lblDeviceFirmware";
			// 
			// lblDeviceReference
			// 
			resources.ApplyResources(this.lblDeviceReference, "lblDeviceReference");
			this.lblDeviceReference.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
			this.lblDeviceReference.Name = "lblDeviceReference";
			// 
			// gpBoxDtmInfo
			// 
			this.gpBoxDtmInfo.Controls.Add(this.lblDtmSlotAValue);
			this.gpBoxDtmInfo.Controls.Add(this.lblDtmFirmwareVersionValue);
			this.gpBoxDtmInfo.Controls.Add(this.lblDtmReferencValue);
			this.gpBoxDtmInfo.Controls.Add(this.lblDtmSlotA);
			this.gpBoxDtmInfo.Controls.Add(this.lblDtmReference);
			this.gpBoxDtmInfo.Controls.Add(this.lblDtmFirmware);
			resources.ApplyResources(this.gpBoxDtmInfo, "gpBoxDtmInfo");
			this.gpBoxDtmInfo.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
			this.gpBoxDtmInfo.Name = "gpBoxDtmInfo";
			this.gpBoxDtmInfo.TabStop = false;
			// 
			// lblDtmSlotAValue
			// 
			resources.ApplyResources(this.lblDtmSlotAValue, "lblDtmSlotAValue");
			this.lblDtmSlotAValue.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
			this.lblDtmSlotAValue.Name = "lblDtmSlotAValue";
			// 
			// lblDtmFirmwareVersionValue
			// 
			resources.ApplyResources(this.lblDtmFirmwareVersionValue, "lblDtmFirmwareVersionValue");
			this.lblDtmFirmwareVersionValue.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
			this.lblDtmFirmwareVersionValue.Name = "lblDtmFirmwareVersionValue";
			// 
			// lblDtmReferencValue
			// 
			resources.ApplyResources(this.lblDtmReferencValue, "lblDtmReferencValue");
			this.lblDtmReferencValue.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
			this.lblDtmReferencValue.Name = "lblDtmReferencValue";
			// 
			// lblDtmSlotA
			// 
			resources.ApplyResources(this.lblDtmSlotA, "lblDtmSlotA");
			this.lblDtmSlotA.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
			this.lblDtmSlotA.Name = "lblDtmSlotA";
			// 
			// lblDtmReference
			// 
			resources.ApplyResources(this.lblDtmReference, "lblDtmReference");
			this.lblDtmReference.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
			this.lblDtmReference.Name = "lblDtmReference";
			// 
			// lblDtmFirmware
			// 
			resources.ApplyResources(this.lblDtmFirmware, "lblDtmFirmware");
			this.lblDtmFirmware.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
			this.lblDtmFirmware.Name = "lblDtmFirmware";
			// 
			// lblTopologyModifyQuestion
			// 
			resources.ApplyResources(this.lblTopologyModifyQuestion, "lblTopologyModifyQuestion");
			this.lblTopologyModifyQuestion.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
			this.lblTopologyModifyQuestion.Name = "lblTopologyModifyQuestion";
			// 
			// pbInformationImage
			// 
			this.pbInformationImage.Image = global::ATVK2SystemServices.Properties.Resources.Warning_New;
			resources.ApplyResources(this.pbInformationImage, "pbInformationImage");
			this.pbInformationImage.Name = "pbInformationImage";
			this.pbInformationImage.TabStop = false;
			// 
			// lblfwComaptibility
			// 
			resources.ApplyResources(this.lblfwComaptibility, "lblfwComaptibility");
			this.lblfwComaptibility.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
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
			this.DialogBoxStyle = ((GUILibraryInterfaces.DialogBox.DialogBoxStyle)(GUILibraryInterfaces.DialogBox.DialogBoxStyle.OK));
			this.Name = "ModifyTopologyMismatch";
			this.PSBackColor.AttributeName = "";
			this.PSBackColor.AttributeType = "";
			this.PSBackColor.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.Replace;
			this.PSVisible.AttributeName = "";
			this.PSVisible.AttributeType = "";
			this.PSVisible.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.Replace;
			this.PSWidgetIdentifer.AttributeName = "";
			this.PSWidgetIdentifer.AttributeType = "";
			this.PSWidgetIdentifer.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.Replace;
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

        #endregion
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox gpBoxDeviceInfo;
		private System.Windows.Forms.Label lblDeviceSlotA;
		private System.Windows.Forms.Label lblDeviceFirmware;
		private System.Windows.Forms.Label lblDeviceReference;
		private System.Windows.Forms.GroupBox gpBoxDtmInfo;
		private System.Windows.Forms.Label lblDtmSlotA;
        private System.Windows.Forms.Label lblDtmReference;
        private System.Windows.Forms.Label lblDtmFirmware;
		private System.Windows.Forms.Label lblTopologyModifyQuestion;
		private System.Windows.Forms.PictureBox pbInformationImage;
        private System.Windows.Forms.Label lblfwComaptibility;
		private System.Windows.Forms.Label lblDtmReferencValue;
		private System.Windows.Forms.Label lblDtmSlotAValue;
		private System.Windows.Forms.Label lblDtmFirmwareVersionValue;
		private System.Windows.Forms.Label lblDeviceFirmwareVersionValue;
		private System.Windows.Forms.Label lblDeviceReferenceValue;
		private System.Windows.Forms.Label lblDeviceSlotAValue;
		private System.Windows.Forms.Panel pnlfwCompatibility;
	}
}
