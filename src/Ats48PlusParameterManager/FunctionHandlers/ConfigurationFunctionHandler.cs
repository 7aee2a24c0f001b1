/*
 * Enables or disables five configuration-related functions together whenever the
 * allow-modification state changes.
 */
using ParametersManager.Architecture;

namespace Ats48PlusParameterManager.FunctionHandlers
{
    public class ConfigurationFunctionHandler : DeviceFunctionsHandler
    {
        public ConfigurationFunctionHandler(ParametersManagerBrick pmBrick) : base(pmBrick)
        {
        }

        protected override void UpdateFunctionsOnAllowModification(bool isAllowModification)
        {
            UpdateConfigurationMenus(isAllowModification);
        }

        private void UpdateConfigurationMenus(bool isEnable)
        {
            // The list is assigned here rather than at initialization, so it stays null until the
            // first allow-modification change, and Enable/DisableFunctions calls without arguments
            // do nothing before then.
            ListOfFunctions = new[] { "Factory Settings", "CustomFactorySettingService",
                                      "ExecuteFactorySettingService", "RestoreConfigurationService",
                                      "SaveConfigurationService" };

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
