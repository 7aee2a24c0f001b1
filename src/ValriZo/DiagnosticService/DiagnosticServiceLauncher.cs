using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;

namespace ValriZo.DiagnosticService
{
    /// <summary>
    /// Starts the Modbus diagnostics loop on execute and stops it on EndExecute.
    /// </summary>
    public class DiagnosticServiceLauncher : SynchronousService, IAsynchronousServiceLauncher
    {
        /// <summary>
        /// Diagnostic service launcher ID
        /// </summary>
        public const string ServiceId = "DiagnosticServiceLauncher";

        /// <summary>
        /// Must equal DiagnosticService.ServiceId, otherwise the existence check fails and the loop
        /// is never started or stopped.
        /// </summary>
        private const string diagnosticServiceId = "DiagnosticService";

        private readonly IDeviceBrick deviceBrick;

        private string DiagnosticServiceId => diagnosticServiceId;

        /// <summary>
        /// Constructor for DiagnosticServiceLauncher instances.
        /// </summary>
        /// <param name="serviceId">The device service Id.</param>
        /// <param name="serviceOwner">The brick implementing the device service.
        /// This brick should not be null and should derive from DeviceBrick type</param>
        public DiagnosticServiceLauncher(string serviceId, IDeviceBrick serviceOwner)
            : base(serviceId, (IServiceOwner)serviceOwner)
        {
            this.deviceBrick = serviceOwner;
        }

        public DiagnosticServiceLauncher(IDeviceBrick serviceOwner)
            : base(ServiceId, (IServiceOwner)serviceOwner)
        {
            this.deviceBrick = serviceOwner;
        }

        public override void EndExecute()
        {
            if (deviceBrick.AsynchronousServiceExists(DiagnosticServiceId))
            {

                //Stop this asynchronous device service
                deviceBrick.StopAsynchronousDeviceService(DiagnosticServiceId);
            }
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            // Returns false when the device does not offer the diagnostics service; otherwise the
            // start call result.
            var retVal = new object[] { false };
            if (deviceBrick.AsynchronousServiceExists(DiagnosticServiceId))
            {
                //Start this asynchronous device service
                retVal[0] = deviceBrick.ExecuteAsynchronousDeviceService(DiagnosticServiceId, this, null);

            }

            return retVal;
        }

        /// <summary>
        /// Nothing is done when the loop finishes.
        /// </summary>
        public void NotifyAsynchronousServiceExecutionFinished(
            string serviceId,
            IServiceOwner serviceOwner,
            object[] result)
        {
        }
    }
}
