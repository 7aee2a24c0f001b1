/*
 * Turns three named device functions on or off together whenever the modification permission or
 * the device's synchronisation state changes. Each override takes its own condition as a parameter
 * and reads the other one from an attribute, and both call one helper, so the set stays on only
 * while both conditions hold.
 */
using System;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace AtsBasicParameterManager.FunctionHandlers
{
    /// <summary>
    /// Save and restore are allowed only with modification permission and a synchronised device.
    /// </summary>
    public class SaveConfigurationHandler : DeviceFunctionsHandler
    {
        /// <summary>
        /// These literals are the exact names passed to the base class's EnableFunctions and
        /// DisableFunctions calls.
        /// </summary>
        private readonly string SaveConfiguration = "SaveConfiguration";
        private readonly string SaveConfigurationService = "SaveConfigurationService";
        private readonly string RestoreConfigurationService = "RestoreConfigurationService";

        public SaveConfigurationHandler(ParametersManagerBrick pmBrick) : base(pmBrick)
        {
        }
        
        protected override void UpdateFunctionsOnAllowModification(bool isAllowModification)
        {
            // Case-insensitive; a null synchronisation attribute disables all three.
            if (isAllowModification && string.Equals(SynchronizationAttribute?.AsString(), "YES", StringComparison.CurrentCultureIgnoreCase))
            {
                EnableDisableSaveConfigurationFunction(isEnable: true);
            }
            else
            {
                EnableDisableSaveConfigurationFunction(isEnable: false);
            }
        }
        
        /// <summary>
        /// A null AllowModificationAttribute counts as false, so a device that comes online with no
        /// permission attribute has the whole set disabled.
        /// </summary>
        protected override void UpdateFunctionsOnSynchronization(bool isOnline)
        {
            EnableDisableSaveConfigurationFunction(isOnline && (AllowModificationAttribute?.AsBoolean() ?? false));
        }

        /// <summary>
        /// The only place that switches the functions, so both overrides always act on the same
        /// three names.
        /// </summary>
        private void EnableDisableSaveConfigurationFunction(bool isEnable)
        {
            if (isEnable)
            {
                // Menu entry, save service and restore service are always switched as one set.
                EnableFunctions(new[] { SaveConfiguration, SaveConfigurationService, RestoreConfigurationService});
            }
            else
            {
                DisableFunctions(new[] { SaveConfiguration , SaveConfigurationService, RestoreConfigurationService});
            }
        }
    }
}
