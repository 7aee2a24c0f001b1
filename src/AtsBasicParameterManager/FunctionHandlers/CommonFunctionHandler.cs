/*
 * Enables or disables the device's personalisation and unit customization functions together,
 * following the allow-modification attribute that the base class watches.
 */
using RENLAVO.FM.Architecture;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace AtsBasicParameterManager.FunctionHandlers
{
    public class CommonFunctionHandler : DeviceFunctionsHandler
    {
        public CommonFunctionHandler(ParametersManagerBrick pmBrick) : base(pmBrick)
        {

        }

        public override void InitializeHandler()
        {
            base.InitializeHandler();
            // Set after the base initialization, so that the argument-less EnableFunctions and
            // DisableFunctions calls below act on these two names.
            ListOfFunctions = new[]
            {
                "FunctionPersonalisationId",
                "UnitCustomizationService"
            };
        }

        protected override void UpdateFunctionsOnAllowModification(bool isAllowModification)
        {
            UpdateCommonMenuFunctions(isAllowModification);
        }
        private void UpdateCommonMenuFunctions(bool isEnable)
        {
            if (isEnable)
            {
                EnableFunctions();
                return;
            }
            DisableFunctions();
        }
    }
}
