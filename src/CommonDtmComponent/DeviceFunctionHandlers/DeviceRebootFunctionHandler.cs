/*
 * Enables the device reboot function only while modification is allowed and the device is
 * synchronized, using the same two-sided rule as the backup and restore handler. The function name
 * comes from a virtual property, so a derived handler can target a different service.
 */
namespace CommonDtmComponent.DeviceFunctionHandlers
{
    using System;
    using System.Collections.Generic;
    using CommonDtmInterfaces;

    /// <summary>
    /// Class for device reboot function
    /// </summary>
    public class DeviceRebootFunctionHandler : BaseDeviceFunctionsHandler
    {
        public DeviceRebootFunctionHandler(IBaseFunctionHandlerManager baseFunctionHandlerManager) : base(baseFunctionHandlerManager)
        {
        }

        /// <summary>
        /// Gets the device service identifier.
        /// </summary>
        protected virtual string DeviceRebootServiceId => "DriveRebootService";

        public override void InitializeHandler()
        {
            base.InitializeHandler();
            // SetFunctionList appends, so calling InitializeHandler twice lists the service twice.
            this.SetFunctionList(new List<string>() { DeviceRebootServiceId });
        }

        public override void UpdateFunctionsOnAllowModification(bool isAllowModification)
        {
            try
            {
                base.UpdateFunctionsOnAllowModification(isAllowModification);
                // Needs an exact, case-sensitive "YES"; any other value, or a missing
                // synchronization attribute, disables.
                if (isAllowModification && SynchronizationAttribute?.AsString() == "YES")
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

        public override void UpdateFunctionsOnSynchronization(bool isOnline)
        {
            try
            {
                base.UpdateFunctionsOnSynchronization(isOnline);
                // == true treats a missing allow-modification attribute as not allowed.
                if (isOnline && AllowModificationAttribute?.AsBoolean() == true)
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
