/*
 * A synchronous launcher that starts and stops the asynchronous "DiagnosticService" registered on
 * the device brick. DoExecute returns a one-element array holding false when that service is not
 * registered, otherwise whatever ExecuteAsynchronousDeviceService returns. EndExecute stops the
 * service only if it exists.
 */
using RENLAVO.SysDev.Architecture;
using ArchitectureLayer.Services;

namespace Ats48PlusDtmServices.DiagnosticService
{
    public class DiagnosticServiceLauncher : SynchronousService, IAsynchronousServiceLauncher
    {
        private readonly IDeviceBrick _deviceBrick;
        private const string ServiceId = "DiagnosticServiceLauncher";
        private const string DiagnosticServiceId = "DiagnosticService";
        public DiagnosticServiceLauncher(string serviceId, IDeviceBrick serviceOwner) : base(serviceId, serviceOwner)
        {
            _deviceBrick = serviceOwner;
        }

        public DiagnosticServiceLauncher(IDeviceBrick serviceOwner) : base(ServiceId, serviceOwner)
        {
            _deviceBrick = serviceOwner;
        }

        public override void EndExecute()
        {
            if (_deviceBrick.AsynchronousServiceExists(DiagnosticServiceId))
            {
                _deviceBrick.StopAsynchronousDeviceService(DiagnosticServiceId);
            }
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            object[] result = { false };
            if (_deviceBrick.AsynchronousServiceExists(DiagnosticServiceId))
            {
                // Passing this launcher as owner lets the device call
                // NotifyAsynchronousServiceExecutionFinished when the service finishes.
                result[0] = _deviceBrick.ExecuteAsynchronousDeviceService(DiagnosticServiceId, this);
            }
            return result;
        }

        /// <summary>
        /// Left empty, so completion of the diagnostic service changes nothing here.
        /// </summary>
        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner serviceOwner, object[] result)
        {
        }
    }
}
