/*
 * Sets whether a settings control's value is editable from the parameter's MutableValue attribute.
 * A missing attribute or Always enables it, and Internal or Never disables it. GatingOff enables
 * it only while GatingOffHappened() returns false, and any other text defers to the base rule.
 * Controls that are not SettingParamControlInfo are left unchanged.
 */
using Operate.Common;
using OperateV2.Model;
using ParametersManager.Valorizations.Parameters;

namespace AtsOptimumSketchViewBusiness.SettingsPanel
{
   public class AtsOptimumSketchViewBusiness : SettingBusinessPresenter
   {
      private const string Always = "Always";
      private const string GatingOff = "GatingOff";
      private const string Internal = "Internal";
      private const string Never = "Never";

      protected override void SetMutableProperty(ParamControlInfo controlInfoObj, IParameter parameterObj)
      {
         var controlInfoObjectAsSettings = controlInfoObj as SettingParamControlInfo;
         if (controlInfoObjectAsSettings != null)
         {
            var mutableConstraint = parameterObj.GetAttribute("MutableValue");
            if (mutableConstraint == null)
            {
               controlInfoObjectAsSettings.ValueControlEnabled = true;
            }
            else
            {
               switch (mutableConstraint.AsString())
               {
                  // Checked on each call, so the enabled state follows the current gating result.
                  case GatingOff: controlInfoObjectAsSettings.ValueControlEnabled = !GatingOffHappened(); break;
                  case Internal:
                  case Never: controlInfoObjectAsSettings.ValueControlEnabled = false; break;
                  case Always: controlInfoObjectAsSettings.ValueControlEnabled = true; break;
                  default:
                     base.SetMutableProperty(controlInfoObj, parameterObj);
                     break;
               }
            }
         }
      }
   }
}
