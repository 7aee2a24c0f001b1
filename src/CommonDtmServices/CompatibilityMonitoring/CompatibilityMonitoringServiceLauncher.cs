/*
 * Starts and stops the CompatibilityMonitoringService loop on the owning device: DoExecute
 * launches it and reports whether the launch succeeded, and EndExecute stops it.
 */
using System;
using System.Diagnostics;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace CommonDtmServices.CompatibilityMonitoring
{
    public class CompatibilityMonitoringServiceLauncher : SynchronousService, IAsynchronousServiceLauncher
    {
        public const string ServiceId = "CompatibilityMonitoringServiceLauncher";
        /// <summary>
        /// The id the device uses to find the loop; it equals the ServiceId constant in
        /// CompatibilityMonitoringService.
        /// </summary>
        private const string CompatibilityMonitoringServiceId = "CompatibilityMonitoringService";
        private readonly IDeviceBrick _deviceBrick;

        public CompatibilityMonitoringServiceLauncher(IDeviceBrick serviceOwner) : base(ServiceId, serviceOwner)
        {
            _deviceBrick = serviceOwner;
        }
        
        /// <summary>
        /// Returns {false} when the service is not registered or the call throws; otherwise slot 0
        /// holds what ExecuteAsynchronousDeviceService returned.
        /// </summary>
        protected override object[] DoExecute(params object[] arguments)
        {
            object[] returnVal = new object[] {false};
            try
            {
                if (_deviceBrick.AsynchronousServiceExists(CompatibilityMonitoringServiceId))
                {
                    returnVal[0] = _deviceBrick.ExecuteAsynchronousDeviceService(CompatibilityMonitoringServiceId,this);
                }
            }
            catch (Exception e)
            {
                Debug.Assert(false, e.Message);
            }
            return returnVal;
        }

        /// <summary>
        /// Stops the loop only if it is registered; exceptions are caught and asserted in debug
        /// builds.
        /// </summary>
        public override void EndExecute()
        {
            try
            {
                if (_deviceBrick.AsynchronousServiceExists(CompatibilityMonitoringServiceId))
                {
                    _deviceBrick.StopAsynchronousDeviceService(CompatibilityMonitoringServiceId);
                }
            }
            catch (Exception e)
            {
                Debug.Assert(false, e.Message);
            }
        }

        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner serviceOwner, object[] result)
        {
            //Nothing to do
        }
    }
}
