/*
 * Starts and stops the asynchronous "EthernetConfigSignatureService" on the owning device.
 * DoExecute launches it with this launcher as the callback target, and EndExecute stops it. Each
 * acts only when the service is registered and swallows any exception.
 */
using System;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace AtsOptimumDtmServices.DeviceConfigurationStateService
{
    public class EthernetConfigSignatureServiceLauncher : SynchronousService, IAsynchronousServiceLauncher
    {
        private readonly IDeviceBrick _deviceBrick;

        public EthernetConfigSignatureServiceLauncher(string serviceId, IServiceOwner serviceOwner)
            : base(serviceId, serviceOwner)
        {
            // The owner is cast with as, so an owner that is not an IDeviceBrick leaves this null.
            // The resulting exception in DoExecute or EndExecute is caught: the launch reports
            // false and the stop does nothing.
            _deviceBrick = serviceOwner as IDeviceBrick;
        }

        public EthernetConfigSignatureServiceLauncher(IServiceOwner serviceOwner)
            : base("EthernetConfigSignatureServiceLauncher", serviceOwner)
        {
            _deviceBrick = serviceOwner as IDeviceBrick;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            // Slot 0 stays false unless the service exists and the launch call returns a value.
            var deviceConfigurationStateServiceResult = new object[] { false };
            try
            {
                if (_deviceBrick.AsynchronousServiceExists("EthernetConfigSignatureService"))
                {
                    deviceConfigurationStateServiceResult[0] = _deviceBrick.ExecuteAsynchronousDeviceService("EthernetConfigSignatureService", this);
                }
            }
            catch (Exception)
            {
                //ignored
            }

            return deviceConfigurationStateServiceResult;
        }

        public override void EndExecute()
        {
            try
            {
                if (_deviceBrick.AsynchronousServiceExists("EthernetConfigSignatureService"))
                {
                    _deviceBrick.StopAsynchronousDeviceService("EthernetConfigSignatureService");
                }
            }
            catch (Exception)
            {
                //ignored
            }
        }
        /// <summary>
        /// Completion notifications are accepted and ignored.
        /// </summary>
        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner serviceOwner,
            object[] result)
        {
        }
    }
}
