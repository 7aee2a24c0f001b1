/*
 * Turns the Factory Settings function and ExecuteFactorySettingService on or off together,
 * depending on whether modification is allowed. Both are enabled only when the flag passed to the
 * overridden hook is true and the inherited SynchronizationAttribute reads YES, compared ignoring
 * case. In every other case, including a null attribute, both are disabled.
 */
using System;
using ParametersManager.Architecture;

namespace AtsOptimumParameterManager.OperationHandlers
{
    public class FactorySettingsHandler : AtsOptimumParameterManager.FunctionHandlers.DeviceFunctionsHandler
    {
        private readonly string FactorySettings = "Factory Settings";
        private readonly string ExecuteFactorySettingService = "ExecuteFactorySettingService";

        public FactorySettingsHandler(ParametersManagerBrick pmBrick) : base(pmBrick)
        {
        }

        protected override void UpdateFunctionsOnAllowModification(bool isAllowModification)
        {
            if (isAllowModification)
            {
                if ((string.Equals(SynchronizationAttribute?.AsString(), "YES", StringComparison.CurrentCultureIgnoreCase)))
                {
                    EnableDisableFactorySettingsFunction(true);
                    return;
                }
            }

            // Reached when modification is not allowed or synchronization is not YES, so disabling
            // is the default outcome.
            EnableDisableFactorySettingsFunction(false);
        }

        private void EnableDisableFactorySettingsFunction(bool isEnable)
        {
            if (isEnable)
            {
                EnableFunctions(FactorySettings, ExecuteFactorySettingService);
            }
            else
            {
                DisableFunctions(FactorySettings, ExecuteFactorySettingService);
            }
        }
    }
}
