/*
 * Starts the session-info polling service on its device as an asynchronous service, registered
 * with this object as launcher, and stops that service when execution ends. Exceptions from either
 * the start or the stop are swallowed.
 */
using System;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace AtvK2ProtocolServices.Connect
{
    public class GetSessionInfoServiceLauncher : SynchronousService, IAsynchronousServiceLauncher
    {
        private readonly IDeviceBrick _device;
        private const string ServiceId = "GetSessionInfoServiceLauncher";
        private const string GetSessionInfoServiceId = "GetSessionInfoService";

        public GetSessionInfoServiceLauncher(IDeviceBrick serviceOwner)
            : base(ServiceId, serviceOwner)
        {
            // Not null-checked. A null owner makes the start and stop calls throw, and those
            // exceptions are caught.
            _device = serviceOwner;
        }

        /// <summary>
        /// This function cleans up all the data before exiting the service.
        /// </summary>
        public override void EndExecute()
        {
            try
            {
                // Stopping happens only when the service exists on the device.
                if (_device.AsynchronousServiceExists(GetSessionInfoServiceId))
                {
                    _device.StopAsynchronousDeviceService(GetSessionInfoServiceId);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Completion notifications from the polling service are ignored.
        /// </summary>
        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner serviceOwner, object[] result)
        {
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            // Stays empty if starting the service throws. On success the result is a
            // single-element array holding the start call's result.
            object[] returnValues = new object[0];

            try
            {
                var execute = _device.ExecuteAsynchronousDeviceService(GetSessionInfoServiceId, this, null);
                returnValues = new object[] {execute};
            }
            catch (Exception)
            {
            }

            return returnValues;
        }
    }
}
