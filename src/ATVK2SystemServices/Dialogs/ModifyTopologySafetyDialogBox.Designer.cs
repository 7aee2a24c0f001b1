namespace ATVK2SystemServices.Dialogs
{
	using ATVK2SystemServices.Properties;
	using GUIDeviceLibrary.SafetyPopup;
	using RENLAVO.FM;
	using static RENLAVO.FM.Architecture.SafetyParams;

	partial class ModifyTopologySafetyDialogBox 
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ModifyTopologySafetyDialogBox));
            this.SuspendLayout();
            // 
            // safetyPopupControl
            // 
            this.safetyPopupControl.PSBackColor.AttributeName = "";
            this.safetyPopupControl.PSBackColor.AttributeType = "";
            this.safetyPopupControl.PSBackColor.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.Replace;
            this.safetyPopupControl.PSVisible.AttributeName = "";
            this.safetyPopupControl.PSVisible.AttributeType = "";
            this.safetyPopupControl.PSVisible.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.Replace;
            this.safetyPopupControl.PSWidgetIdentifer.AttributeName = "";
            this.safetyPopupControl.PSWidgetIdentifer.AttributeType = "";
            this.safetyPopupControl.PSWidgetIdentifer.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.Replace;
            // 
            // ModifyTopologySafetyDialogBox
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ModifyTopologySafetyDialogBox";
            this.PSBackColor.AttributeName = "";
            this.PSBackColor.AttributeType = "";
            this.PSBackColor.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.Replace;
            this.PSVisible.AttributeName = "";
            this.PSVisible.AttributeType = "";
            this.PSVisible.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.Replace;
            this.PSWidgetIdentifer.AttributeName = "";
            this.PSWidgetIdentifer.AttributeType = "";
            this.PSWidgetIdentifer.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.Replace;
            this.ResumeLayout(false);

		}

		#endregion

	    #region Constructors
		
		public ModifyTopologySafetyDialogBox(): base (eSafetyType.warning, Resources.ModifyTitle, ePopupButtonType.OkCancel)
		{
            this.Title = " ";
            this.StatementOfHazard = Resources.ModifySafetyDialogBoxHeader;
            this.StatementOfAvoidance = Resources.ModifySafetyDialogBoxMessage;
            this.StatementOfConsequence = Resources.ModifySafetyDialogBoxFailure;
			InitializeComponent();
		}
		#endregion
        #region Public methods

        /// <summary>
        /// Allows transmitting data in pop up
        /// </summary>
        /// <param name="userData">
        /// Second parameter is a parameter of type MsgStyle selecting the buttons shown (OK only or OK/Cancel).
        /// </param>
        public override void SetUserData(params object[] userData)
        {
            base.SetUserData(userData);

            if (userData != null && userData.Length >= 2)
            {
                MsgStyle msgInfo;

                object msgStyleObject = userData[1];
                if (msgStyleObject is MsgStyle)
                {
                    msgInfo = (MsgStyle)msgStyleObject;

                    if (msgInfo == MsgStyle.OKOnly)
                    {
                        this.safetyPopupControl.InitializeSafetyPopup(eSafetyType.warning,
                                                        Resources.ModifyTitle,
                                                        ePopupButtonType.Ok
                                                        );

                    }
                    else if (msgInfo == MsgStyle.OKCancel)
                    {
                        this.safetyPopupControl.InitializeSafetyPopup(eSafetyType.warning,
                                                        Resources.ModifyTitle,
                                                        ePopupButtonType.OkCancel
                                                        );
                        System.Windows.Forms.Control[] ctrls = this.safetyPopupControl.Controls.Find("buttonCancel", true);
                        if (ctrls.Length != 0)
                        {
                            ctrls[0].Enabled = true;
                            ctrls[0].Visible = true;
                        }
                    }
                }
            }
        }

        #endregion
	}
}
