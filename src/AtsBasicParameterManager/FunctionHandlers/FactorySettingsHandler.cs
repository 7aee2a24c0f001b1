/*
 * Enables the Factory Settings and ExecuteFactorySettingService functions together when
 * modification is allowed and the synchronization attribute reads "YES" in any letter case, and
 * disables both otherwise. Only the allow-modification override is defined in this class.
 */
using System;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace AtsBasicParameterManager.FunctionHandlers
{
    public class FactorySettingsHandler : DeviceFunctionsHandler
    {
        private readonly string FactorySettings = "Factory Settings";
        private readonly string ExecuteFactorySettingService = "ExecuteFactorySettingService";
        
        public FactorySettingsHandler(ParametersManagerBrick pmBrick) : base(pmBrick)
        {   
        }
        
        protected override void UpdateFunctionsOnAllowModification(bool isAllowModification)
        {
            // CurrentCultureIgnoreCase accepts "yes" or "Yes". A null attribute yields a false
            // comparison, so both functions are disabled.
            if (isAllowModification && string.Equals(SynchronizationAttribute?.AsString(), "YES", StringComparison.CurrentCultureIgnoreCase))
            {
                EnableDisableFactorySettingsFunction(isEnable: true);
            }
            else
            {
                EnableDisableFactorySettingsFunction(isEnable: false);
            }
        }
        
        /// <summary>
        /// Both names are always passed as one pair, so this handler never leaves the two functions
        /// in different states.
        /// </summary>
        private void EnableDisableFactorySettingsFunction(bool isEnable)
        {
            if (isEnable)
            {
                EnableFunctions(new[] { FactorySettings, ExecuteFactorySettingService });
            }
            else
            {
                DisableFunctions(new[] { FactorySettings, ExecuteFactorySettingService });
            }
        }
    }
}
