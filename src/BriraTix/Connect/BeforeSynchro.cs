/*
 * Runs the before-connected-mode service on the drive side, then opens a protocol session and
 * starts the services listed in ServicesToStartAndStop. AfterSynchro ends those services and
 * closes the session. DoExecute reads the session flag from the drive result. Services are started
 * only after a non-empty drive result, and then only if OpenSession itself answers true. The
 * caller always gets a one-element array holding that flag.
 */
using BriraTix.ServiceHelper;
using ArchitectureLayer.Services;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;

namespace BriraTix.Connect
{
    /// <summary>
    /// BeforeSynchro class
    /// </summary>
    public class BeforeSynchro : SynchronousConnectService
    {
        private readonly IDeviceBrick _currentDeviceBrick;
        private readonly IProtocolsManagerPort _protocolsManager;
        private const string BEFORE_CONNECTED_MODE_DRIVE_SERVICE_ID = "BeforeConnectedMode";
        private const string BEFORE_CONNECTED_MODE_SYSTEM_SERVICE_ID = "BeforeConnectedMode";

        /// <summary>
        /// BeforeSynchro service constructor with a serviceOwner.
        /// </summary>
        public BeforeSynchro(IServiceOwner serviceOwner) : base(BEFORE_CONNECTED_MODE_SYSTEM_SERVICE_ID, serviceOwner, BEFORE_CONNECTED_MODE_DRIVE_SERVICE_ID)
        {
            _currentDeviceBrick = serviceOwner as IDeviceBrick;
            _protocolsManager = _currentDeviceBrick == null ? null : _currentDeviceBrick.ProtocolsManager;
        }

        /// <summary>
        /// Executes the service on the drive, then starts the running services.
        /// </summary>
        /// <param name="arguments"></param>
        protected override object[] DoExecute(params object[] arguments)
        {
            // Stays false when the drive call yields no elements. DoExecuteOnDevice returns an
            // empty array when no sub-device ran the service.
            var sessionIsOpen = false;

            var executeResult = DoExecuteOnDevice(arguments);

            if (executeResult != null && executeResult.Length > 0)
            {
                // The flag only shapes the returned value. StartRunningServices is called for any
                // non-empty result, even when the flag is false.
                sessionIsOpen = (bool)executeResult[0];

                StartRunningServices();
            }
       
            return new object[] { sessionIsOpen };
        }

        private void StartRunningServices()
        {
            // The services are started only when OpenSession returns true as its first element.
            var executeResult = _protocolsManager?.ExecuteCommunicationService("OpenSession", null);
            // A null protocols manager leaves executeResult null, so nothing starts. A non-bool or
            // false first element also blocks every service.
            if (executeResult != null && executeResult.Length > 0 && executeResult[0] is bool && (bool)executeResult[0] && _currentDeviceBrick != null)
            {
                foreach (var serviceId in ServicesConstants.ServicesToStartAndStop)
                {
                    // Unlike the stopping side, the brick is used only if the service exists there
                    // and its init succeeds. Otherwise every sub-device is tried.
                    if (_currentDeviceBrick.SynchronousServiceExists(serviceId) && _currentDeviceBrick.InitSynchronousDeviceService(serviceId, new object[0]))
                    {
                        _currentDeviceBrick.ExecuteSynchronousDeviceService(serviceId, new object[0]);
                    }
                    else
                    {
                        foreach (var subDevice in _currentDeviceBrick.SubDevices.Values)
                        {
                            // Each sub-device that has the service and initialises it is executed,
                            // so one id may run on several sub-devices.
                            if (subDevice.SynchronousServiceExists(serviceId) && subDevice.InitSynchronousDeviceService(serviceId, new object[0]))
                            {
                                subDevice.ExecuteSynchronousDeviceService(serviceId, new object[0]);
                            }
                        }
                    }
                }
            }
        }
    }
}
