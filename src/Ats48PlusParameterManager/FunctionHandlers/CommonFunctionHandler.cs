/*
 * Enables or disables two named functions together whenever the allow-modification state changes,
 * using the list and listeners that DeviceFunctionsHandler sets up.
 */
using ParametersManager.Architecture;

namespace Ats48PlusParameterManager.FunctionHandlers
{
    public class CommonFunctionHandler : DeviceFunctionsHandler
    {
        public CommonFunctionHandler(ParametersManagerBrick pmBrick) : base(pmBrick)
        {
        }

        public override void InitializeHandler()
        {
            base.InitializeHandler();
            // This is set after base.InitializeHandler has already subscribed to state changes, so
            // a change that arrives before this assignment finds no list and does nothing.
            ListOfFunctions = new[] { "FunctionPersonalisationId", "UnitCustomizationService" };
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
            }
            else
            {
                DisableFunctions();
            }
        }
    }
}
