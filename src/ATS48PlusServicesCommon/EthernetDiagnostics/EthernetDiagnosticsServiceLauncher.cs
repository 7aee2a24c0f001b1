/*
 * Starts and stops the asynchronous "EthernetDiagnosticsService" of its owner device. It only
 * calls start or stop when that service is registered.
 */
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace ATS48PlusServicesCommon.EthernetDiagnostics
{
    public class EthernetDiagnosticsServiceLauncher : SynchronousService, IAsynchronousServiceLauncher
    {
        #region fields
        private const string ServiceId = "EthernetDiagnosticsServiceLauncher";
        private readonly IDeviceBrick _deviceBrick;

        public EthernetDiagnosticsServiceLauncher(string serviceId, IDeviceBrick serviceOwner)
            : base(serviceId, serviceOwner)
        {
            _deviceBrick = serviceOwner;
        }

        /// <summary>
        /// Uses the default service id, for callers that do not supply one.
        /// </summary>
        public EthernetDiagnosticsServiceLauncher(IDeviceBrick serviceOwner) : base(ServiceId, serviceOwner)
        {
            _deviceBrick = serviceOwner;
        }
        #endregion

        /// <summary>
        /// Returns an array of one item. It stays false when the service is not registered, and
        /// otherwise holds whatever the start call returns. This launcher is passed as the caller.
        /// </summary>
        protected override object[] DoExecute(params object[] arguments)
        {
            var result = new object[] { false };
            if (_deviceBrick.AsynchronousServiceExists("EthernetDiagnosticsService"))
            {
                result[0] = _deviceBrick.ExecuteAsynchronousDeviceService("EthernetDiagnosticsService", this, null);
            }
            return result;
        }

        /// <summary>
        /// Stops the asynchronous service only if it is registered, so calling this when nothing
        /// was started has no effect.
        /// </summary>
        public override void EndExecute()
        {
            if (_deviceBrick.AsynchronousServiceExists("EthernetDiagnosticsService"))
            {
                _deviceBrick.StopAsynchronousDeviceService("EthernetDiagnosticsService");
            }
        }

        #region IAsynchronousServiceLauncher

        /// <summary>
        /// The finish notification is ignored, so the service's results are not collected here.
        /// </summary>
        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner serviceOwner, object[] result) { }

        #endregion
    }
}
