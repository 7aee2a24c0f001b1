using ArchitectureLayer.Services;
using ArchitectureLayer.Services.Exceptions;
using RENLAVO.SysDev.Architecture;

namespace ValriZo.MasterSlave
{
    /// <summary>
    /// Service launcher for the MasterSlave architecture service of the device
    /// </summary>
    public class MasterSlaveArchitectureServiceLauncher : SynchronousService, IAsynchronousServiceLauncher
    {
        /// <summary>
        /// Identifier used when this launcher is built with the single-argument constructor.
        /// </summary>
        private const string ServiceId = "MasterSlaveArchitectureServiceLauncher";
        /// <summary>
        /// Must match the ServiceId of MasterSlaveArchitecureService; despite the name this is the
        /// master/slave service, not the monitoring one.
        /// </summary>
        private const string MonitoringParamServiceId = "MasterSlaveArchitectureService";
        private readonly IDeviceBrick m_DeviceBrick;
        public MasterSlaveArchitectureServiceLauncher(string serviceId, IDeviceBrick serviceOwner) : base(serviceId, serviceOwner)
        {
            m_DeviceBrick = serviceOwner;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="serviceOwner">service owner, i.e. a device brick</param>
        public MasterSlaveArchitectureServiceLauncher(IDeviceBrick serviceOwner) : base(ServiceId, serviceOwner)
        {
            m_DeviceBrick = serviceOwner;
        }

        private string MonitoringServiceId
        {
            get { return MonitoringParamServiceId; }
        }

        #region Overrides of SynchronousService

        /// <summary>
        /// Stops the master/slave loop only if the device has it, so ending is a no-op otherwise.
        /// </summary>
        public override void EndExecute()
        {
            if (m_DeviceBrick.AsynchronousServiceExists(MonitoringServiceId))
            {
                m_DeviceBrick.StopAsynchronousDeviceService(MonitoringServiceId);
            }
        }

        /// <summary>
        /// Starts the MasterSlave architecture service of the current device if it exists
        /// </summary>
        /// <param name="arguments">In Arguments</param>
        /// <returns>the result of starting the service, false if it does not exist</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            //out parameters
            var result = new object[] { false };
            // Without this check the result stays false, meaning the device has no master/slave
            // service.
            if (m_DeviceBrick.AsynchronousServiceExists(MonitoringServiceId))
            {
                result[0] = m_DeviceBrick.ExecuteAsynchronousDeviceService(MonitoringServiceId, this, null);
            }
            return result;
        }

        #endregion

        #region IAsynchronousServiceLauncher Members

        /// <summary>
        /// Intentionally empty: the launcher does not react when the loop finishes.
        /// </summary>
        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner iServiceOwner, object[] result)
        {
        }

        #endregion
    }
}
