/*
 * Decides whether a setting's value control is editable by mapping the parameter's "MutableValue"
 * attribute text to an enabled flag. Control info that is not a SettingParamControlInfo is left
 * untouched. Any text this class does not recognise falls back to the base presenter's logic.
 */
using System;
using Operate.Common;
using OperateV2.Model;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Attributes;

namespace AtsBasicSketchViewBusiness.SettingsPanel
{
    public class AtsBasicSettingBusinessPresenter : SettingBusinessPresenter
    {
        private const String Always = "Always";
        private const String GatingOff = "GatingOff";
        private const String Internal = "Internal";
        private const String Never = "Never";

        protected override void SetMutableProperty(ParamControlInfo controlInfoObj, IParameter parameterObj)
        {
            SettingParamControlInfo paramControlInfo = controlInfoObj as SettingParamControlInfo;
            if (paramControlInfo != null)
            {
                IExtendedAttribute mutablevalueAttribute = parameterObj.GetAttribute("MutableValue");
                if (mutablevalueAttribute == null)
                {
                    // A parameter with no MutableValue attribute stays editable.
                    paramControlInfo.ValueControlEnabled = true;
                    return;
                }
                // Matching is exact and case-sensitive, so "always" in lowercase reaches the
                // default branch.
                switch (((IAttribute)mutablevalueAttribute).AsString())
                {
                    case GatingOff:
                        // The control stays editable only until the base presenter reports that
                        // gating off has happened.
                        paramControlInfo.ValueControlEnabled = !(base.GatingOffHappened());
                        break;
                    case Internal:
                    // Internal and Never both lock the control.
                    case Never:
                        paramControlInfo.ValueControlEnabled = false;
                        break;
                    case Always:
                        paramControlInfo.ValueControlEnabled = true;
                        break;
                    default:
                        // Any other text leaves the decision to the base implementation, which
                        // gets the original arguments.
                        base.SetMutableProperty(controlInfoObj, parameterObj);
                        break;
                }
            }
        }
    }
}
