using ArchitectureLayer.Services;
using ArchitectureLayer.Services.Exceptions;
using RENLAVO.SysDev.Architecture;

namespace ValriZo.MonitoringParameterGridService
{
    /// <summary>
    ///   This Service is used when the device access process is launching in order to start a monitoring service.
    /// </summary>
    public class MonitorParameterServiceLauncher : SynchronousService, IAsynchronousServiceLauncher
    {
        /// <summary>
        /// Identifier used when this launcher is built with the single-argument constructor.
        /// </summary>
        public const string ServiceId = "MonitorParameterServiceLauncher";
        private readonly IDeviceBrick deviceBrick;

        /// <summary>
        /// Must match the ServiceId registered by MonitorParametersService, or the existence check
        /// below always fails and nothing starts.
        /// </summary>
        private const string MonitoringParamServiceId = "MonitorParametersService";
        private string MonitoringServiceId
        {
            get { return MonitoringParamServiceId; }
        }

        public MonitorParameterServiceLauncher(string serviceId, IDeviceBrick serviceOwner) : base(serviceId, serviceOwner)
        {
            deviceBrick = serviceOwner;
        }

        public MonitorParameterServiceLauncher(IDeviceBrick serviceOwner) : base(ServiceId, serviceOwner)
        {
            deviceBrick = serviceOwner;
        }

        #region Overrides of SynchronousService

        /// <summary>
        /// Stops the monitoring loop only if the device has it, so ending is a no-op on devices
        /// without it.
        /// </summary>
        public override void EndExecute()
        {
            if (deviceBrick.AsynchronousServiceExists(MonitoringServiceId))
            {
                deviceBrick.StopAsynchronousDeviceService(MonitoringServiceId);
            }
        }

        /// <summary>
        /// Starts the monitoring service of the current device if it exists
        /// </summary>
        /// <param name="arguments">In Arguments</param>
        /// <returns>the result of starting the monitoring service, false if it does not exist</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            //out parameters
            var result = new object[] { false };
            // Without this check the result stays false, meaning the device has no monitoring
            // service.
            if (deviceBrick.AsynchronousServiceExists(MonitoringServiceId))
            {
                result[0] = deviceBrick.ExecuteAsynchronousDeviceService(MonitoringServiceId, this, null);
            }
            return result;
        }

        #endregion

        #region IAsynchronousServiceLauncher Members

        /// <summary>
        /// Intentionally empty: the launcher does not react when the monitoring loop finishes.
        /// </summary>
        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner iServiceOwner, object[] result)
        {
        }

        #endregion
    }
}
