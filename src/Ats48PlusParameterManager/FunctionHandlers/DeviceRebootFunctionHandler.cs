/*
 * Enables the drive reboot function only while modification is allowed and the device is
 * synchronized, and re-evaluates when either state changes.
 */
using ParametersManager.Architecture;

namespace Ats48PlusParameterManager.FunctionHandlers
{
    public class DeviceRebootFunctionHandler : DeviceFunctionsHandler
    {
        string driveRebootService = "DriveRebootService"; 
        public DeviceRebootFunctionHandler(ParametersManagerBrick pmBrick) : base(pmBrick)
        {
        }

        protected override void UpdateFunctionsOnAllowModification(bool isAllowModification)
        {
            // Each path reads the other state's current value, so both paths reach the same
            // result. A null or non-"YES" synchronization value, or a null allow-modification
            // attribute, keeps the function disabled.
            if (isAllowModification && SynchronizationAttribute?.AsString() == "YES")
            {
                EnableFunctions(new[] { driveRebootService });
            }
            else
            {
                DisableFunctions(new[] { driveRebootService });
            }
        }

        protected override void UpdateFunctionsOnSynchronization(bool isOnline)
        {
            if (isOnline && (AllowModificationAttribute?.AsBoolean() ?? false))
            {
                EnableFunctions(new[] { driveRebootService });
            }
            else
            {
                DisableFunctions(new[] { driveRebootService });
            }
        }
    }
}
