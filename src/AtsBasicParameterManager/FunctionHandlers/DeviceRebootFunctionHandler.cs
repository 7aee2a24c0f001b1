/*
 * Enables CommonDeviceRebootService only when modification is allowed and the synchronization
 * attribute reads "YES", and disables it otherwise. Each override gets one of the two conditions
 * as its argument and reads the other from the inherited attribute, so the outcome does not depend
 * on which condition changed last.
 */
using System;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace AtsBasicParameterManager.FunctionHandlers
{
    public class DeviceRebootFunctionHandler : DeviceFunctionsHandler
    {
        private const string CommonDeviceRebootService = "CommonDeviceRebootService";
        
        public DeviceRebootFunctionHandler(ParametersManagerBrick pmBrick) : base(pmBrick)
        {   
        }
        
        protected override void UpdateFunctionsOnAllowModification(bool isAllowModification)
        {
            try
            {
                // The comparison is exact and case-sensitive, so "yes" disables the service. A
                // null SynchronizationAttribute compares as null and also disables it.
                if (isAllowModification && SynchronizationAttribute?.AsString() == "YES")
                {
                    EnableFunctions(new[] { CommonDeviceRebootService });
                }
                else
                {
                    DisableFunctions(new[] { CommonDeviceRebootService });
                }
            }
            catch (Exception ex)
            {
            }

        }
        
        protected override void UpdateFunctionsOnSynchronization(bool isOnline)
        {
            try
            {
                // A null AllowModificationAttribute counts as false. For example, online with the
                // attribute true enables the service, while offline disables it whatever the
                // attribute says.
                if (isOnline && (AllowModificationAttribute?.AsBoolean() ?? false))
                {
                    EnableFunctions(new[] { CommonDeviceRebootService });
                }
                else
                {
                    DisableFunctions(new[] { CommonDeviceRebootService });
                }
            }
            catch (Exception ex)
            {
            }
        }
    }
}
