/*
 * Registers two device functions at initialization and then enables or disables them together each
 * time the base handler reports whether modification is allowed.
 */
using System.Collections.Generic;
using CommonDtmInterfaces;

namespace CommonDtmComponent.DeviceFunctionHandlers
{
    internal class CommonFunctionHandler : BaseDeviceFunctionsHandler
    {
        public CommonFunctionHandler(IBaseFunctionHandlerManager baseFunctionHandlerManager) : base(
            baseFunctionHandlerManager)
        {
        }

        public override void InitializeHandler()
        {
            base.InitializeHandler();
            SetFunctionList(new List<string> {"FunctionPersonalisationId", "UnitCustomizationService"});
        }

        public override void UpdateFunctionsOnAllowModification(bool isAllowModification)
        {
            // The flag alone decides the outcome: true enables both listed functions, false
            // disables both, with no other state consulted.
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
