using System;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace Ats48PlusDtmServices.DeviceConfigurationStateService
{
    /// <summary>
    /// Device configuration state management Service Launcher
    /// </summary>
    public class DeviceConfigStateServiceLauncher : SynchronousService, IAsynchronousServiceLauncher
    {
        #region private attributes
        private readonly IDeviceBrick _deviceBrick;

        #endregion

        #region public attributes

        /// <summary>
        /// The service identifier
        /// </summary>
        public const string ServiceId = "DeviceConfigStateServiceLauncher";
        #endregion

        #region private consts

        private const string DeviceConfigStateServiceId = "DeviceConfigurationStateService";
        #endregion

        #region constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceConfigStateServiceLauncher"/> class.
        /// </summary>
        /// <param name="serviceId">The service Identifier.</param>
        /// <param name="serviceOwner">The service owner.</param>
        public DeviceConfigStateServiceLauncher(string serviceId, IDeviceBrick serviceOwner) : base(serviceId, serviceOwner)
        {
            _deviceBrick = serviceOwner;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceConfigStateServiceLauncher"/> class.
        /// </summary>
        /// <param name="serviceOwner">The service owner.</param>
        public DeviceConfigStateServiceLauncher(IDeviceBrick serviceOwner) : base(ServiceId, serviceOwner)
        {
            _deviceBrick = serviceOwner;
        }


        /// <summary>
        /// Termination of service execution
        /// </summary>
        public override void EndExecute()
        {
            // Failures while stopping are ignored so ending the launcher never throws.
            try
            {
                if (_deviceBrick.AsynchronousServiceExists(DeviceConfigStateServiceId))
                {
                    _deviceBrick.StopAsynchronousDeviceService(DeviceConfigStateServiceId);
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Method to be overriden by derived classes in order to handle the real execution
        /// </summary>
        /// <param name="arguments">The arguments.</param>
        /// <returns>
        /// the result of the service execution to give back to the execution service mechanism
        /// </returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            // Stays false when the state service is not registered; otherwise holds the result the
            // brick returns for starting it.
            object[] result = { false };
            // run the asynchronous chronogram

            if (_deviceBrick.AsynchronousServiceExists(DeviceConfigStateServiceId))
            {
                result[0] = _deviceBrick.ExecuteAsynchronousDeviceService(
                    DeviceConfigStateServiceId, this);
            }

            return result;
        }
        #endregion

        #region Public Functions

        /// <summary>
        /// Notify that an Asynchronous Service execution is terminated
        /// </summary>
        /// <param name="serviceId"></param>
        /// <param name="serviceOwner"></param>
        /// <param name="result"></param>
        public void NotifyAsynchronousServiceExecutionFinished(String serviceId, IServiceOwner serviceOwner, object[] result)
        {
        }
        #endregion
    }
}
