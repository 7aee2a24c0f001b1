using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using System;

namespace AtsBasicDtmServices.DeviceConfigurationStateService
{
    /// <summary>
    /// Device config state Service Launcher
    /// </summary>
    public class DeviceConfigStateServiceLauncher : SynchronousService, IAsynchronousServiceLauncher
    {
        #region Member Variables

        /// <summary>
        /// Public so callers can launch this service by its identifier.
        /// </summary>
        public const string ServiceId = "DeviceConfigStateServiceLauncher";
        private const string DeviceConfigStateServiceId = "DeviceConfigurationStateService";
        private readonly IDeviceBrick _deviceBrick;
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceConfigStateServiceLauncher"/> class.
        /// </summary>
        /// <param name="serviceId">The service identifier.</param>
        /// <param name="serviceOwner">The service owner.</param>
        public DeviceConfigStateServiceLauncher(string serviceId, IDeviceBrick serviceOwner) : base(serviceId, serviceOwner)
        {
            _deviceBrick = serviceOwner;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceConfigStateServiceLauncher" /> class.
        /// </summary>
        /// <param name="serviceOwner">The service owner.</param>
        public DeviceConfigStateServiceLauncher(IDeviceBrick serviceOwner)
            : base(ServiceId, serviceOwner)
        {
            _deviceBrick = serviceOwner;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Override to implement the code to be called at the end of service execution instead of the DurationOver code or ReturnParameter code.
        /// </summary>
        public override void EndExecute()
        {
            // Stops the state-polling loop, if registered. Errors are swallowed.
            try
            {
                if (_deviceBrick != null)
                {
                    if (_deviceBrick.AsynchronousServiceExists(DeviceConfigStateServiceId))
                    {
                        _deviceBrick.StopAsynchronousDeviceService(DeviceConfigStateServiceId);
                    }
                }
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Override to define the implementation to be performed by the service.
        /// </summary>
        /// <param name="arguments">Array of service input parameters.</param>
        /// <returns>The result of the service execution.</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            // Stays false when there is no device, the service is not registered, or the launch
            // throws.
            var result = new object[]
            {
                false
            };
            try
            {
                if (_deviceBrick != null)
                {
                    if (_deviceBrick.AsynchronousServiceExists(DeviceConfigStateServiceId))
                    {
                        result[0] = _deviceBrick.ExecuteAsynchronousDeviceService(DeviceConfigStateServiceId, this, null);
                    }
                }
            }
            catch
            {
                // ignored
            }
            return result;
        }
        #endregion

        #region Asynchronous Service Execution Methods

        /// <summary>
        /// Notification method to inform the end of asynchronous service execution.
        /// </summary>
        /// <param name="serviceId">The launched service id.</param>
        /// <param name="serviceOwner">Finished service owner.</param>
        /// <param name="result">Data resulting from the service execution.</param>
        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner serviceOwner,
            object[] result)
        {
        }

        #endregion
    }
}
