namespace Ats48PlusDtmServices.CompatibilityMonitoring
{
    using ArchitectureLayer.Services;
    using RENLAVO.SysDev.Architecture;

    /// <summary>
    /// Service able to launch the <see cref="CompatibilityMonitoringService"/>.
    /// This service allows to stop the launched compatibility monitoring.
    /// </summary>
    public class CompatibilityMonitoringServiceLauncher : SynchronousService, IAsynchronousServiceLauncher
    {

        /// <summary>
        /// Service ID
        /// </summary>
        public const string ServiceId = "CompatibilityMonitoringServiceLauncher";

        /// <summary>
        /// Must match the ServiceId that CompatibilityMonitoringService registers under, or the
        /// existence checks always fail.
        /// </summary>
        private const string CompatibilityMonitoringServiceId = "CompatibilityMonitoringService";

        private readonly IDeviceBrick _deviceBrick;

        public CompatibilityMonitoringServiceLauncher(IDeviceBrick serviceOwner)
            : base(ServiceId, serviceOwner)
        {
            _deviceBrick = serviceOwner;
        }

        /// <summary>
        /// Function called when the service is executed
        /// </summary>
        /// <param name="arguments">Arguments used for computation</param>
        /// <returns>The outgoing arguments</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            // Returns false when the monitoring service is not registered on the device; otherwise
            // returns the result of starting it.
            var returned = new object[] { false };
            
            if (_deviceBrick.AsynchronousServiceExists(CompatibilityMonitoringServiceId))
            {
                returned[0] = _deviceBrick.ExecuteAsynchronousDeviceService(CompatibilityMonitoringServiceId, this);
            }

            return returned;
        }

        /// <summary>
        /// Stops the monitoring loop only when it is registered, so ending the launcher does
        /// nothing if the service was never available.
        /// </summary>
        public override void EndExecute()
        {
            if (_deviceBrick.AsynchronousServiceExists(CompatibilityMonitoringServiceId))
            {
                _deviceBrick.StopAsynchronousDeviceService(CompatibilityMonitoringServiceId);
            }
        }

        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner serviceOwner, object[] result)
        {
            
        }
    }
}
