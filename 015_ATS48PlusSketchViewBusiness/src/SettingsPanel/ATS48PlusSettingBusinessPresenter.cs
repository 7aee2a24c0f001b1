using DD.CommonDtm.Helpers;
using DD.CommonDtmPresenter.Settings;
using DD.DTM.Helpers;
using DD.FDTDTMCore;
using RENLAVO.FM;
using DD.KN;
using DD.ML;
using DD.OperateV2.View.ViewInterface;
using DD.Operate.Common.SketchInfoClasses;
using DD.Operate.Common;
using GUILibraryInterfaces;
using GUILibraryInterfaces.UIPresenter;
using KernelDevice;
using KernelDevice.Niv2Interface;
using DD.PM;
using UIMessagesLibrary.UISpecificMessages;
using UITools;
using KernelInterfaces.Techno;
using CommonView;
using DD.CommonDtm.Views;
using DD.Operate.Common.View;
using Operate.Common;
using OperateV2.Model;
using CommonDtmShared.Ethernet;
using CommonDtmShared;

namespace ATS48PlusSketchViewBusiness.SettingsPanel
{
    /// <summary>
    /// Decides per parameter whether its value control in the settings panel can be edited, driven
    /// by the parameter's "MutableValue" attribute.
    /// </summary>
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
                // A parameter without a "MutableValue" attribute stays editable; unknown attribute
                // values fall through to the base rule.
                ParametersManager.Valorizations.Attributes.IExtendedAttribute paramMutableValueAttribute = parameterObj.GetAttribute("MutableValue");
                if (paramMutableValueAttribute == null)
                {
                    controlInfo.ValueControlEnabled = true;
                }
                else
                {
                    switch (paramMutableValueAttribute.AsString())
                    {
                        case GatingOff:
                            // Parameters marked GatingOff are editable only until gating off has
                            // happened, then they become read-only.
                            bool value = this.GatingOffHappened();

                            controlInfo.ValueControlEnabled = value ? false : true;
                            break;

                        // Internal and Never both lock the control; Always forces it editable
                        // whatever the base rules say.
                        case Internal:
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
