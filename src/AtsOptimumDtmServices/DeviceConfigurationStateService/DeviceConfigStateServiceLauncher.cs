/*
 * Starts and stops the asynchronous "DeviceConfigurationStateService" on the owning device brick.
 * DoExecute launches that service with this launcher as the callback target and reports whether
 * the launch was accepted. EndExecute stops it. Both first check that the brick exists and has the
 * service registered, and both swallow exceptions, so a missing service just yields false or no
 * action.
 */
using System;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace AtsOptimumDtmServices.DeviceConfigurationStateService
{
    public class DeviceConfigStateServiceLauncher : SynchronousService, IAsynchronousServiceLauncher
    {
        private readonly IDeviceBrick _deviceBrick;
        public const string ServiceId = "DeviceConfigStateServiceLauncher";
        private const string DeviceConfigStateServiceId = "DeviceConfigurationStateService";
    
        public DeviceConfigStateServiceLauncher(string serviceId, IDeviceBrick serviceOwner)
            : base(serviceId, serviceOwner)
        {
            _deviceBrick = serviceOwner;
        }

        public DeviceConfigStateServiceLauncher(IDeviceBrick serviceOwner)
            : base(ServiceId, serviceOwner)
        {
            _deviceBrick = serviceOwner;
        }

        /// <summary>
        /// Stops the looping state service only if it is registered. Failures are ignored, so
        /// tearing down this launcher does not throw.
        /// </summary>
        public override void EndExecute()
        {
            try
            {
                if (_deviceBrick != null && _deviceBrick.AsynchronousServiceExists(DeviceConfigStateServiceId))
                {
                    _deviceBrick.StopAsynchronousDeviceService(DeviceConfigStateServiceId);
                }
            }
            catch (Exception)
            {
                //ignored
            }
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            // Starts as false so that a missing brick, an unregistered service or a thrown
            // exception all report a failed launch. Otherwise slot 0 holds whatever
            // ExecuteAsynchronousDeviceService returned.
            var deviceConfigurationStateServiceResult = new object[] { false };
            try
            {
                if (_deviceBrick != null && _deviceBrick.AsynchronousServiceExists(DeviceConfigStateServiceId))
                {
                    deviceConfigurationStateServiceResult[0] = _deviceBrick.ExecuteAsynchronousDeviceService(DeviceConfigStateServiceId, this);
                }
            }
            catch (Exception)
            {
                //ignored
            }

            return deviceConfigurationStateServiceResult;
        }


        /// <summary>
        /// Completion notifications from the launched service are accepted and ignored.
        /// </summary>
        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner serviceOwner,
            object[] result)
        {
        }
    }
}
