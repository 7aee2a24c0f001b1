/*
 * Starts and stops the asynchronous service registered as "DeviceConfigurationStateService" on the
 * owning device brick. DoExecute launches the service only when the brick reports that it exists.
 * It returns a one-element array holding the launch result, or false when the service is absent.
 * EndExecute stops the service under the same existence check. The launcher passes itself as the
 * caller, and its completion callback does nothing.
 */
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace ValriZo.DeviceConfigurationStateService
{
    public class DeviceConfigStateServiceLauncher : SynchronousService, IAsynchronousServiceLauncher
    {
        private readonly IDeviceBrick deviceBrick;

        public const string ServiceId = "DeviceConfigStateServiceLauncher";
        /// <summary>
        /// Must match the id under which the brick registers the asynchronous service; otherwise
        /// DoExecute returns false and EndExecute does nothing.
        /// </summary>
        private const string DeviceConfigStateerviceId = "DeviceConfigurationStateService";

        public DeviceConfigStateServiceLauncher(string serviceId, IDeviceBrick serviceOwner)
            : base(serviceId, serviceOwner)
        {
            deviceBrick = serviceOwner;
        }

        public DeviceConfigStateServiceLauncher(IDeviceBrick serviceOwner)
            : base(ServiceId, serviceOwner)
        {
            deviceBrick = serviceOwner;
        }

        public override void EndExecute()
        {
            if (deviceBrick.AsynchronousServiceExists(DeviceConfigStateerviceId))
            {
                deviceBrick.StopAsynchronousDeviceService(DeviceConfigStateerviceId);
            }
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            object[] returnedValues = {false};

            if (deviceBrick.AsynchronousServiceExists(DeviceConfigStateerviceId))
            {
                returnedValues[0] = deviceBrick.ExecuteAsynchronousDeviceService(DeviceConfigStateerviceId, this, null);
            }
            return returnedValues;
        }

        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner iServiceOwner, object[] result)
        {
        }
    }
}
