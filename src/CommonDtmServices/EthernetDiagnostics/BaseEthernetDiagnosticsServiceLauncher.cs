/*
 * Synchronous wrapper that starts and stops an asynchronous Ethernet diagnostics service on the
 * owning device brick. The service is identified by the ID that each subclass supplies.
 */
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace CommonDtmServices.EthernetDiagnostics
{
    public abstract class BaseEthernetDiagnosticsServiceLauncher : SynchronousService, IAsynchronousServiceLauncher
    {
        private readonly IDeviceBrick _deviceBrick;
        protected abstract string EthernetDiagnosticsServiceId { get; }

        public BaseEthernetDiagnosticsServiceLauncher(string serviceId, IDeviceBrick serviceOwner) : base(serviceId, serviceOwner)
        {
            _deviceBrick = serviceOwner;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            // The result stays false when the device has no such asynchronous service, and
            // otherwise holds whatever the start call returns.
            var result = new object[] { false };
            if (_deviceBrick.AsynchronousServiceExists(EthernetDiagnosticsServiceId))
            {
                // This launcher is passed along with the start request, and the finish
                // notification it can receive is left empty below.
                result[0] = _deviceBrick.ExecuteAsynchronousDeviceService(EthernetDiagnosticsServiceId, this, null);
            }
            return result;
        }
        public override void EndExecute()
        {
            // Stopping happens only when the service exists, which mirrors the check in DoExecute.
            if (_deviceBrick.AsynchronousServiceExists(EthernetDiagnosticsServiceId))
            {
                _deviceBrick.StopAsynchronousDeviceService(EthernetDiagnosticsServiceId);
            }
        }

        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner serviceOwner, object[] result)
        {
        }
    }
}
