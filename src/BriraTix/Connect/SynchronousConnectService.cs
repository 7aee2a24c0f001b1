using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace BriraTix.Connect
{
    /// <summary>
    /// SynchronousConnect service class
    /// </summary>
    public abstract class SynchronousConnectService : SynchronousService
    {
        private readonly string _driveServiceId;
        protected IDeviceBrick SystemDevice;

        /// <summary>
        /// Synchronous constructor with a serviceid, drive service identifier, system service identifier and a serviceOwner.
        /// The task of a synchro service is to execute a service on device object and on drive object.
        /// </summary>
        protected SynchronousConnectService(string serviceId, IServiceOwner serviceOwner, string driveServiceId) : base(serviceId, serviceOwner)
        {
            _driveServiceId = driveServiceId;
            // Stays null when the owner is not a device brick. DoExecuteOnDevice then returns an
            // empty array.
            SystemDevice = serviceOwner as IDeviceBrick;
        }

        /// <summary>
        /// Invokes the execution of the System service on the Drive object.
        /// </summary>
        /// <param name="arguments"></param>
        /// <returns>object[]</returns>
        protected object[] DoExecuteOnDevice(object[] arguments)
        {
            // An empty array is returned when no device runs the service. Callers check the length
            // before reading any element.
            var executionResult = new object[] { };

            if (SystemDevice != null && SystemDevice.SubDevices != null && SystemDevice.SubDevices.Count > 0)
            {
                foreach (var subDevice in SystemDevice.SubDevices.Values)
                {
                    if (subDevice != null)
                    {
                        // Nested devices are served first. Each successful one overwrites the
                        // result, so the last one wins unless a sub-device runs below.
                        if (subDevice.SubDevices != null)
                        foreach (var fitLevelDevice in subDevice.SubDevices.Values)
                        {
                            if (fitLevelDevice != null && fitLevelDevice.SynchronousServiceExists(_driveServiceId))
                            {
                                // End is called only after a successful init, so each init is
                                // paired with one end.
                                if (fitLevelDevice.InitSynchronousDeviceService(_driveServiceId, arguments))
                                {
                                    executionResult = fitLevelDevice.ExecuteSynchronousDeviceService(_driveServiceId, arguments);
                                    fitLevelDevice.EndSynchronousDeviceService(_driveServiceId, arguments);
                                }
                            }
                        }

                        if (subDevice.SynchronousServiceExists(_driveServiceId))
                        {
                            if (subDevice.InitSynchronousDeviceService(_driveServiceId, arguments))
                            {
                                executionResult = subDevice.ExecuteSynchronousDeviceService(_driveServiceId, arguments);
                                subDevice.EndSynchronousDeviceService(_driveServiceId, arguments);
                                // The first sub-device that runs the service ends the search. Its
                                // result replaces any result from the nested devices.
                                break;
                            }
                        }
                    }
                }
            }

            return executionResult;
        }
    }
}
