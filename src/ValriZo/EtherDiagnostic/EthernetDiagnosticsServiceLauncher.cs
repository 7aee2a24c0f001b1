/*
 * A synchronous service that starts and stops the asynchronous EthernetDiagnosticsService on the
 * owning device brick. DoExecute launches it with this launcher as the notification target, and
 * EndExecute stops it. Both act only when the brick reports that the service exists.
 */
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace ValriZo.EtherDiagnostic
{
    public class EthernetDiagnosticsServiceLauncher : SynchronousService, IAsynchronousServiceLauncher
    {
        private const string ServiceId = "EthernetDiagnosticsServiceLauncher";

        private const string etherDiagServiceId = "EthernetDiagnosticsService";

        private readonly IDeviceBrick deviceBrick;

        private string EtherDiagServiceId => etherDiagServiceId;
        /// <summary>
        /// Constructor for EthernetDiagnosticsServiceLauncher instances.
        /// </summary>
        /// <param name="serviceId">The device service Id.</param>
        /// <param name="serviceOwner">The brick implementing the device service. 
        /// This brick should not be null and should derive from DeviceBrick type</param>
        public EthernetDiagnosticsServiceLauncher(string serviceId, IDeviceBrick serviceOwner)
            : base(serviceId, (IServiceOwner)serviceOwner)
        {
            this.deviceBrick = serviceOwner;
        }

        /// <summary>
        /// Registers the launcher under its own ServiceId. The other constructor takes the id from
        /// the caller.
        /// </summary>
        public EthernetDiagnosticsServiceLauncher(IDeviceBrick serviceOwner)
            : base(ServiceId, (IServiceOwner)serviceOwner)
        {
            this.deviceBrick = serviceOwner;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            // The result is a one-element array. It holds false when the service does not exist,
            // and otherwise whatever ExecuteAsynchronousDeviceService returned.
            var retVal = new object[] { false };
            if (deviceBrick.AsynchronousServiceExists(EtherDiagServiceId))
            {
                //Start this asynchronous device service
                retVal[0] = deviceBrick.ExecuteAsynchronousDeviceService(
                    EtherDiagServiceId,
                    this,
                    null);
            }

            return retVal;
        }

        /// <summary>
        /// Stops the asynchronous loop, which then runs its AfterRun cleanup through the base
        /// service.
        /// </summary>
        public override void EndExecute()
        {
            if (deviceBrick.AsynchronousServiceExists(EtherDiagServiceId))
            {
                //Stop this asynchronous device service
                deviceBrick.StopAsynchronousDeviceService(EtherDiagServiceId);
            }
        }

        /// <summary>
        /// The completion notification is accepted and ignored, so nothing happens here when the
        /// loop ends.
        /// </summary>
        public void NotifyAsynchronousServiceExecutionFinished(
            string serviceId,
            IServiceOwner iServiceOwner,
            object[] result)
        {
        }
    }
}
