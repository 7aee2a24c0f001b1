/*
 * Shows a confirmation dialog for a topology modification, built on the generic safety popup. The
 * constructor preloads the modify title, Yes/Cancel buttons and the default hazard, avoidance and
 * consequence texts. SetUserData, called afterwards with caller data, re-initializes the buttons
 * from the message style in the second element. A DownGrade or UpGrade marker in the third element
 * swaps all three statements for the matching texts.
 */
using System.Windows.Forms;
using System.Drawing;
using GUILibraryInterfaces.Common.PropertyModel;
using static RENLAVO.FM.Architecture.SafetyParams;
using GUILibraryInterfaces.BaseClassContainer;
using GUILibraryInterfaces;
using GUIDeviceLibrary.SafetyPopup;

using FortisDtmKernelPanels.Properties;

namespace FortisDtmKernelPanels.TopologyPanel
{
    public class ModifyTopologySafetyDialogBox : GenericSafetyDialogBox
    {
        private System.ComponentModel.IContainer components = null;

        public ModifyTopologySafetyDialogBox()
            : base(eSafetyType.InformationPopUp, Resources.ModifyTitle, ePopupButtonType.Yes_Cancel)
        {
            this.Title = " ";
            StatementOfHazard = Properties.Resources.MODIFY_SAFETY_DIALOGBOX_HEADER;
            StatementOfAvoidance = Properties.Resources.MODIFY_SAFETY_DIALOGBOX_BODY;
            StatementOfConsequence = Properties.Resources.MODIFY_SAFETY_DIALOGBOX_FAILURE;
            InitializeComponent();

            
        }
        public override void SetUserData(params object[] userData)
        {
            // The base handler runs first, so the button set chosen below replaces the one set by
            // the constructor.
            base.SetUserData(userData);
            // This needs at least two elements, with element 1 a MsgStyle; otherwise indexing or
            // the cast throws. Styles other than the three handled here keep the current buttons.
            RENLAVO.FM.MsgStyle messageStyle = (RENLAVO.FM.MsgStyle)userData[1];
            if (messageStyle == RENLAVO.FM.MsgStyle.Information)
            {
                this.safetyPopupControl.InitializeSafetyPopup(eSafetyType.InformationPopUp, Resources.ModifyTitle, ePopupButtonType.Ok);
            }
            else if (messageStyle == RENLAVO.FM.MsgStyle.OkCancel)
            {
                this.safetyPopupControl.InitializeSafetyPopup(eSafetyType.InformationPopUp, Resources.ModifyTitle, ePopupButtonType.Yes_Cancel);
                // The recursive search by control name finds the cancel button inside nested
                // containers. If none is found, nothing changes.
                Control[] listOfCancelBtn = this.safetyPopupControl.Controls.Find("buttonCancel", true);
                if (listOfCancelBtn.Length != 0)
                {
                    listOfCancelBtn[0].Enabled = true;
                    listOfCancelBtn[0].Visible = true;
                }
                
            }
            else if (messageStyle == RENLAVO.FM.MsgStyle.Warning)
            {
                this.safetyPopupControl.InitializeSafetyPopup(eSafetyType.InformationPopUp, Resources.ModifyTitle, ePopupButtonType.Yes_No);
            }
            // The third element is optional. Values other than the two markers keep the statements
            // already set.
            if (userData.Length >= 3)
            {
                if (userData[2].ToString() == "DownGrade")
                {
                    StatementOfHazard = Properties.Resources.MODIFY_SAFETY_DOWNGRADE_HEADER;
                    StatementOfAvoidance = Properties.Resources.MODIFY_SAFETY_DOWNGRADE_BODY;
                    StatementOfConsequence = Properties.Resources.MODIFY_SAFETY_DOWNGRADE_FAILURE;
                }
                else if (userData[2].ToString() == "UpGrade")
                {
                    StatementOfHazard = Properties.Resources.MODIFY_SAFETY_UPGRADE_HEADER;
                    StatementOfAvoidance = Properties.Resources.MODIFY_SAFETY_UPGRADE_BODY;
                    StatementOfConsequence = Properties.Resources.MODIFY_SAFETY_UPGRADE_FAILURE;
                }
            }
        }

        /// <summary>
        /// Clears the property bindings of both the popup control and the dialog by emptying
        /// attribute names and types and setting no operation. It then applies the dialog's
        /// localized resources. Layout is suspended until the end so these changes cause a single
        /// layout pass.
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
            // 
            // ModifyTopologySafetyDialogBox
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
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
            this.ResumeLayout(false);
        }
    }
}
