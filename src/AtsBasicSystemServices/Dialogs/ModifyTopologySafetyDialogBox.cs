/*
 * Safety warning popup for topology modification, with hazard, avoidance and consequence
 * statements taken from resources. SetUserData reads a MsgStyle from userData[1] and
 * re-initializes the popup. OkOnly gives a single Close button. OkCancel gives OK and Cancel, and
 * the Cancel button is found by name and forced enabled and visible. Any other value keeps the
 * constructor's OK/Cancel layout.
 */
using RENLAVO.FM;
using static RENLAVO.FM.Architecture.SafetyParams;
using GUIDeviceLibrary.SafetyPopup;
using System.Windows.Forms;

namespace AtsBasicSystemServices.Dialogs
{
    public class ModifyTopologySafetyDialogBox : GenericSafetyDialogBox
    {
        /// <summary>
        /// Default constructor of class ModifyTopologySafetyDialogBox.
        /// </summary>
        public ModifyTopologySafetyDialogBox() : base(eSafetyType.eSafetyType_Warning, Properties.Resource.ModifyTitle, ePopupButtonType.ePopupButtonType_OKCancel)
        {
            Title = " ";
            StatementOfHazard = Properties.Resource.ModifySafetyDialogBoxHeader;
            StatementOfAvoidance = Properties.Resource.ModifySafetyDialogBoxMessage;
            StatementOfConsequence = Properties.Resource.ModifySafetyDialogBoxFailure;
            // Runs after the statements are assigned and applies the resource layout to the popup
            // control.
            InitializeComponent();
        }

        /// <summary>
        /// Initialize the custom safety popup
        /// </summary>
        public override void SetUserData(params object[] userData)
        {
            base.SetUserData(userData);
            // userData[0] is not read here; it only reaches the base call.
            if (userData != null && userData.Length >= 2)
            {
                object confirmationObject = userData[1];
                if (confirmationObject is MsgStyle)
                {
                    MsgStyle confirmation = (MsgStyle)confirmationObject;
                    if (confirmation == MsgStyle.OkOnly)
                    {
                        safetyPopupControl.InitializeSafetyPopup(eSafetyType.eSafetyType_Warning, Properties.Resource.ModifyTitle, ePopupButtonType.ePopupButtonType_Close);
                    }
                    else if (confirmation == MsgStyle.OkCancel)
                    {
                        safetyPopupControl.InitializeSafetyPopup(eSafetyType.eSafetyType_Warning, Properties.Resource.ModifyTitle, ePopupButtonType.ePopupButtonType_OKCancel);
                        // The search goes recursively through child controls. If no control named
                        // buttonCancel exists, nothing further changes.
                        Control[] buttonCancel = safetyPopupControl.Controls.Find("buttonCancel", true);
                        if (buttonCancel.Length > 0)
                        {
                            buttonCancel[0].Enabled = true;
                            buttonCancel[0].Visible = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Required method for Designer support.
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
            this.safetyPopupControl.PSBackColor.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.None;
            this.safetyPopupControl.PSVisible.AttributeName = "";
            this.safetyPopupControl.PSVisible.AttributeType = "";
            this.safetyPopupControl.PSVisible.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.None;
            this.safetyPopupControl.PSWidgetIdentifer.AttributeName = "";
            this.safetyPopupControl.PSWidgetIdentifer.AttributeType = "";
            this.safetyPopupControl.PSWidgetIdentifer.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.None;
            resources.ApplyResources(this.safetyPopupControl, "safetyPopupControl");
            // 
            // ModifyTopologySafetyDialogBox
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Name = "ModifyTopologySafetyDialogBox";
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
            this.ResumeLayout(false);
        }
    }
}
