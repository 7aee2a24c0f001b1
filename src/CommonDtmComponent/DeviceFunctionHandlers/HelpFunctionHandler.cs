/*
 * Enables or disables the help-launch function from the allow-modification flag alone.
 * Synchronization changes go to the base class's empty handler, so being offline does not affect
 * it.
 */
namespace CommonDtmComponent.DeviceFunctionHandlers
{
    using System;
    using System.Collections.Generic;
    using CommonDtmInterfaces;

    /// <summary>
    /// Class for manipulation of help functions.
    /// </summary>
    public class HelpFunctionHandler : BaseDeviceFunctionsHandler
    {
        public HelpFunctionHandler(IBaseFunctionHandlerManager baseFunctionHandlerManager) : base(baseFunctionHandlerManager)
        {
        }

        public override void InitializeHandler()
        {
            try
            {
                base.InitializeHandler();
                // base.InitializeHandler has already subscribed to the flag, so changes from this
                // point on reach UpdateFunctionsOnAllowModification.
                SetFunctionList(new List<string>() { "LaunchHelpChmService" });
            }
            catch (Exception)
            {
            }
        }

        public override void UpdateFunctionsOnAllowModification(bool isAllowModification)
        {
            try
            {
                if (isAllowModification)
                {
                    EnableFunctions();
                }
                else
                {
                    DisableFunctions();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
