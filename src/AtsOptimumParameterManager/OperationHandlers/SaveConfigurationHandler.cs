/*
 * Turns the SaveConfiguration function and the save and restore configuration services on or off
 * together. All three are enabled only when the overridden hook receives true and the inherited
 * SynchronizationAttribute reads YES, compared ignoring case. In every other case, including a
 * null attribute, all three are disabled.
 */
using System;
using ParametersManager.Architecture;

namespace AtsOptimumParameterManager.OperationHandlers
{
    public class SaveConfigurationHandler : AtsOptimumParameterManager.FunctionHandlers.DeviceFunctionsHandler
    {
        private readonly string SaveConfiguration = "SaveConfiguration";
        private readonly string SaveConfigurationService = "SaveConfigurationService";
        private readonly string RestoreConfigurationService = "RestoreConfigurationService";
        public SaveConfigurationHandler(ParametersManagerBrick pmBrick) : base(pmBrick)
        {
        }

        protected override void UpdateFunctionsOnAllowModification(bool isAllowModification)
        {
            if (isAllowModification)
            {
                if ((string.Equals(SynchronizationAttribute?.AsString(), "YES", StringComparison.CurrentCultureIgnoreCase)))
                {
                    EnableDisableSaveConfigurationFunction(true);
                    return;
                }
            }

            // Reached when modification is not allowed or synchronization is not YES, so disabling
            // all three is the default outcome.
            EnableDisableSaveConfigurationFunction(false);
        }

        private void EnableDisableSaveConfigurationFunction(bool isEnable)
        {
            if (isEnable)
            {
                EnableFunctions(SaveConfiguration, SaveConfigurationService, RestoreConfigurationService);
            }
            else
            {
                DisableFunctions(SaveConfiguration, SaveConfigurationService, RestoreConfigurationService);
            }
        }
    }
}
