/*
 * Base for connect-phase services that hand their work to a sub-device of the owning device brick.
 * The constructor keeps the owner only if it is an IDeviceBrick. DoExecuteOnDevice first stops a
 * data visualization service if the owner has one, then runs the named service on the first
 * sub-device that exposes it and accepts initialization, calling Init, Execute and End in that
 * order.
 */
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace CommonDtmSystemServices.Connect
{
    public abstract class SynchronousConnectService : SynchronousService
    {
        private readonly string driveServiceId;
        private readonly IDeviceBrick systemDevice;

        protected SynchronousConnectService(string serviceId, IServiceOwner serviceOwner, string driveServiceId) : base(serviceId, serviceOwner)
        {
            this.driveServiceId = driveServiceId;
            systemDevice = serviceOwner as IDeviceBrick;
        }

        protected object[] DoExecuteOnDevice(params object[] arguments)
        {
            if (systemDevice != null && systemDevice.AsynchronousServiceExists("DataVisualizationService"))
            {
                systemDevice.StopAsynchronousDeviceService("DataVisualizationService");
            }
            var result = new object[] { };

            // With no owner brick or no sub-devices the loop is skipped and the empty array is
            // returned; once one sub-device succeeds, the rest are not tried.
            if (systemDevice?.SubDevices.Count > 0)
            {
                foreach (var device in systemDevice.SubDevices.Values)
                {
                    if (device != null && device.SynchronousServiceExists(driveServiceId))
                    {
                        if (device.InitSynchronousDeviceService(driveServiceId, arguments))
                        {
                            result = device.ExecuteSynchronousDeviceService(driveServiceId, arguments);
                            device.EndSynchronousDeviceService(driveServiceId, arguments);
                            break;
                        }
                    }
                }
            }
            return result;
        }
    }
}
