/*
 * Starts the AtsBasicSecurityMonitoringService loop when this synchronous service executes and
 * stops it when this service ends. It registers itself as the owner to be notified when the loop
 * finishes, but ignores that notification.
 */
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace AtsBasicSecurityServices.Monitoring
{
    public class AtsBasicSecurityMonitoringServiceLauncher: SynchronousService,IAsynchronousServiceLauncher
    {
        private const string ServiceId = "AtsBasicSecurityMonitoringServiceLauncher";

        private readonly IDeviceBrick _deviceBrickInstance;

        public AtsBasicSecurityMonitoringServiceLauncher(IDeviceBrick serviceOwner) : base(ServiceId,serviceOwner)
        {
            _deviceBrickInstance = serviceOwner;
        }
        public override void EndExecute()
        {
            try
            {
                StopMonitoringService();
            }
            catch
            {
                // ignored
            }
            finally
            {
                // Runs in finally so the base cleanup happens even if stopping the loop throws.
                base.EndExecute();
            }
        }

        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner serviceOwner,
            object[] result)
        {
            // ignored
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            object[] results = null;

            try
            {
                // The reply holds whether the loop was started; if starting throws, the reply is
                // null rather than an array.
                results = new object[] { StartMonitoringService() };
            }
            catch
            {
                // ignored
            }

            return results;
        }

        private bool StartMonitoringService()
        {
            bool result = false;
            if (_deviceBrickInstance != null && _deviceBrickInstance.AsynchronousServiceExists("AtsBasicSecurityMonitoringService"))
            {
                // Passes this launcher as the listener, which is why the class implements
                // IAsynchronousServiceLauncher.
                result = _deviceBrickInstance.ExecuteAsynchronousDeviceService("AtsBasicSecurityMonitoringService", this, null);
            }

            return result;
        }

        private bool StopMonitoringService()
        {
            bool result = false;
            if (_deviceBrickInstance.AsynchronousServiceExists("AtsBasicSecurityMonitoringService"))
            {
                // The loop is paused and then resumed before the stop request is sent; both calls
                // are skipped when the kernel or services manager is null.
                _deviceBrickInstance?.Kernel?.ServicesManager?.Pause("AtsBasicSecurityMonitoringService");
                _deviceBrickInstance?.Kernel?.ServicesManager?.Continue("AtsBasicSecurityMonitoringService");
                result = _deviceBrickInstance.StopAsynchronousDeviceService("AtsBasicSecurityMonitoringService");
            }

            return result;
        }
    }
}
