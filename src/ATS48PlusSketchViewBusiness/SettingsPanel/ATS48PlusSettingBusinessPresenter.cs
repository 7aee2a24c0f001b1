/*
 * Decides from the parameter's MutableValue attribute whether a setting's value control can be
 * edited. Four values are handled here and any other goes to the base presenter. Only
 * SettingParamControlInfo controls are changed; for any other control type nothing is set.
 */
using RENLAVO.FM;
using GUILibraryInterfaces;
using GUILibraryInterfaces.UIPresenter;
using UIMessagesLibrary.UISpecificMessages;
using KernelInterfaces.Techno;
using Operate.Common;
using OperateV2.Model;
using CommonDtmShared.Ethernet;
using CommonDtmShared;

namespace ATS48PlusSketchViewBusiness.SettingsPanel
{
    public class ATS48PlusSettingBusinessPresenter : SettingBusinessPresenter
    {
        private const string Always = "Always";
        private const string GatingOff = "GatingOff";
        private const string Internal = "Internal";
        private const string Never = "Never";

        #region methods
        protected override void SetMutableProperty(ParamControlInfo controlInfoObj, ParametersManager.Valorizations.Parameters.IParameter parameterObj)
        {
            SettingParamControlInfo controlInfo = controlInfoObj as SettingParamControlInfo;
            if (controlInfo != null)
            {
                ParametersManager.Valorizations.Attributes.IExtendedAttribute paramMutableValueAttribute = parameterObj.GetAttribute("MutableValue");
                // A parameter without MutableValue is always editable.
                if (paramMutableValueAttribute == null)
                {
                    controlInfo.ValueControlEnabled = true;
                }
                else
                {
                    switch (paramMutableValueAttribute.AsString())
                    {
                        case GatingOff:
                            // With GatingOff, the control is editable only while GatingOffHappened
                            // returns false.
                            bool value = this.GatingOffHappened();

                            controlInfo.ValueControlEnabled = value ? false : true;
                            break;

                        case Internal:
                        // Internal and Never both lock the control.
                        case Never:
                            controlInfo.ValueControlEnabled = false;
                            break;

                        case Always:
                            controlInfo.ValueControlEnabled = true;
                            break;

                        default:
                            base.SetMutableProperty(controlInfoObj, parameterObj);
                            break;
                    }
                }
            }
        }
        #endregion
    }
}
