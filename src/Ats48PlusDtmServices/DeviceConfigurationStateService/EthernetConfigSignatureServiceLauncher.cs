using System;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace Ats48PlusDtmServices.DeviceConfigurationStateService
{
    /// <summary>
    /// Starts and stops the asynchronous Ethernet signature check registered as
    /// "EthernetConfigSignatureService".
    /// </summary>
    public class EthernetConfigSignatureServiceLauncher : SynchronousService, IAsynchronousServiceLauncher
    {
        private const string ServiceId = "EthernetConfigSignatureServiceLauncher";
        private readonly IDeviceBrick _deviceBrick;
        private const string EthernetConfigSignatureServiceId = "EthernetConfigSignatureService";

        /// <summary>
        /// Initializes a new instance of the <see cref="EthernetConfigSignatureServiceLauncher"/> class.
        /// </summary>
        /// <param name="serviceId">The service Identifier.</param>
        /// <param name="serviceOwner">The service owner.</param>
        public EthernetConfigSignatureServiceLauncher(string serviceId, IServiceOwner serviceOwner) : base(serviceId, serviceOwner)
        {
            // The owner is cast with "as", so a non-device owner leaves the brick null and
            // DoExecute would throw on first use.
            _deviceBrick = serviceOwner as IDeviceBrick;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EthernetConfigSignatureServiceLauncher"/> class.
        /// </summary>
        /// <param name="serviceOwner">The service owner.</param>
        public EthernetConfigSignatureServiceLauncher(IServiceOwner serviceOwner) : base(ServiceId, serviceOwner)
        {
            _deviceBrick = serviceOwner as IDeviceBrick;
        }

        /// <summary>
        /// Method to be overriden by derived classes in order to 
        /// handle the real execution
        /// </summary>
        /// <param name="arguments">The arguments.</param>
        /// <returns>
        /// the result of the service execution to give 
        /// back to the execution service mechanism
        /// </returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            // Stays false when the Ethernet signature service is not registered; otherwise holds
            // the result the brick returns for starting it.
            object[] result = { false };

            // run the asynchronous chronogram
            if (_deviceBrick.AsynchronousServiceExists(EthernetConfigSignatureServiceId))
            {
                result[0] = _deviceBrick.ExecuteAsynchronousDeviceService(
                    EthernetConfigSignatureServiceId, this);
            }
            return result;
        }

        /// <summary>
        /// Termination of service execution
        /// </summary>
        public override void EndExecute()
        {
            // Failures while stopping, including a null brick, are ignored so ending the launcher
            // never throws.
            try
            {
                if (_deviceBrick.AsynchronousServiceExists(EthernetConfigSignatureServiceId))
                {
                    _deviceBrick.StopAsynchronousDeviceService(EthernetConfigSignatureServiceId);
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Notify that an Asynchronous Service execution is terminated
        /// </summary>
        /// <param name="serviceId"></param>
        /// <param name="serviceOwner"></param>
        /// <param name="result"></param>
        public void NotifyAsynchronousServiceExecutionFinished(String serviceId, IServiceOwner serviceOwner, object[] result)
        {
        }
    }
}
