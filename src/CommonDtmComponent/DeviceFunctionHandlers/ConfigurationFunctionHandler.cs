/*
 * Enables or disables seven configuration device functions from the allow-modification flag alone.
 * It does not override the synchronization update, so these functions follow the flag whether or
 * not the device is online.
 */
using System;
using System.Collections.Generic;
using CommonDtmInterfaces;

namespace CommonDtmComponent.DeviceFunctionHandlers
{
    public class ConfigurationFunctionHandler : BaseDeviceFunctionsHandler
    {
        public ConfigurationFunctionHandler(IBaseFunctionHandlerManager baseFunctionHandlerManager) : base(baseFunctionHandlerManager)
        {
        }

        public override void InitializeHandler()
        {
            try
            {
                base.InitializeHandler();
                // SetFunctionList appends, so a second InitializeHandler would add the same names
                // again.
                this.SetFunctionList(new List<string>()
                                    { "Factory Settings",
                                      "CustomFactorySettingService",
                                      "ExecuteFactorySettingService",
                                      "RestoreConfigurationService",
                                      "SaveConfigurationService",
                                      "FunctionPersonalisationId",
                                      "UnitCustomizationService" });
            }
            catch (Exception)
            {
            }
        }

        public override void UpdateFunctionsOnAllowModification(bool isAllowModification)
        {
            try
            {
                // The base implementation is empty, so the result depends only on the flag.
                base.UpdateFunctionsOnAllowModification(isAllowModification);
                if (isAllowModification)
                {
                    this.EnableFunctions();
                }
                else
                {
                    this.DisableFunctions();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
