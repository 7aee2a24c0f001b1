/*
 * Runs the after-connected-mode service on the drive side, then winds down the services that
 * BeforeSynchro starts. DoExecute first calls the base DoExecuteOnDevice. It then ends each
 * service listed in ServicesToStartAndStop on the owning brick or its sub-devices, and closes the
 * protocol session if one is active. The brick and its protocols manager are captured once, in the
 * constructor.
 */
using ArchitectureLayer.Services;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;

namespace BriraTix.Connect
{
    /// <summary>
    /// AfterSynchro Synchro service class
    /// </summary>
    public class AfterSynchro : SynchronousConnectService
    {
        private readonly IDeviceBrick _currnetDeviceBrick;
        private readonly IProtocolsManagerPort _protocolsManager;
        private const string AFTER_CONNECTED_MODE_DRIVE_SERVICE_ID = "AfterConnectedMode";
        private const string AFTER_CONNECTED_MODE_SYSTEM_SERVICE_ID = "AfterConnectedMode";

        /// <summary>
        /// AfterSynchro service constructor with a serviceOwner.
        /// </summary>
        public AfterSynchro(IServiceOwner serviceOwner) : base(AFTER_CONNECTED_MODE_SYSTEM_SERVICE_ID, serviceOwner, AFTER_CONNECTED_MODE_DRIVE_SERVICE_ID)
        {
            // If the owner is not an IDeviceBrick, both fields stay null, StopRunningServices does
            // nothing, and only the drive service runs.
            _currnetDeviceBrick = serviceOwner as IDeviceBrick;
            _protocolsManager = _currnetDeviceBrick == null ? null : _currnetDeviceBrick.ProtocolsManager;
        }

        /// <summary>
        /// Executes the service on the drive, then stops the running services.
        /// </summary>
        /// <param name="arguments"></param>
        protected override object[] DoExecute(params object[] arguments)
        {
            var executeResult = DoExecuteOnDevice(arguments);

            // The drive service runs before any service is ended. Its result is returned
            // unchanged, whatever happens while stopping.
            StopRunningServices();

            return executeResult;
        }

        private void StopRunningServices()
        {
            if (_currnetDeviceBrick != null)
            {
                foreach (var serviceId in ServiceHelper.ServicesConstants.ServicesToStartAndStop)
                {
                    // A service found on the brick itself is ended there, and continue skips the
                    // sub-devices. Otherwise it is ended on every sub-device that has it.
                    if (_currnetDeviceBrick.SynchronousServiceExists(serviceId))
                    {
                        _currnetDeviceBrick.EndSynchronousDeviceService(serviceId, new object[0]);
                        continue;
                    }

                    foreach (var subDevice in _currnetDeviceBrick.SubDevices.Values)
                    {
                        if (subDevice.SynchronousServiceExists(serviceId))
                        {
                            subDevice.EndSynchronousDeviceService(serviceId, new object[0]);
                        }
                    }
                }

                // With a null protocols manager the ?. yields null, so CloseSession is sent only
                // when a manager exists and reports an active protocol.
                if (_protocolsManager?.GetActiveProtocol() != null)
                {
                    _protocolsManager.ExecuteCommunicationService("CloseSession", null);
                }
            }
        }
    }
}
