/*
 * Synchronous entry point that starts and stops AtsOptimumSecurityMonitoringService on the owning
 * device. DoExecute starts it and returns the start result, while EndExecute stops it and then
 * always runs the base EndExecute.
 */
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using System;

namespace AtsOptimumSecurityServices.Monitoring
{
    public class AtsOptimumSecurityMonitoringServiceLauncher : SynchronousService, IAsynchronousServiceLauncher
    {
        private readonly IDeviceBrick _deviceBrickInstance;
        public AtsOptimumSecurityMonitoringServiceLauncher(IDeviceBrick serviceOwner) : base("AtsOptimumSecurityMonitoringServiceLauncher", serviceOwner)
        {
            _deviceBrickInstance = serviceOwner;
        }

        public override void EndExecute()
        {
            try
            {
                StopMonitoringService();
                // The return still runs the finally block, so base.EndExecute runs whether
                // stopping succeeds, fails or throws.
                return;
            }
            catch (Exception)
            {
                //ignored
            }
            finally
            {
                base.EndExecute();
            }
        }

        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner serviceOwner, object[] result)
        {
            // nothing 
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            object[] ret = null;
            try
            {
                ret = new object[] { StartMonitoringService() };
            }
            catch (Exception)
            {
                // ignored
            }
            // This is null when starting throws. Otherwise it is a single bool, which is false
            // when the monitoring service does not exist on the device.
            return ret;
        }
        private bool StartMonitoringService()
        {
            var startLaunching = false;
            if (_deviceBrickInstance != null &&
                _deviceBrickInstance.AsynchronousServiceExists(nameof(AtsOptimumSecurityMonitoringService)))
            {
                // This launcher is passed as the callback, and its completion notification does
                // nothing.
                startLaunching = _deviceBrickInstance.ExecuteAsynchronousDeviceService(nameof(AtsOptimumSecurityMonitoringService), this, null);
            }
            return startLaunching;
        }

        private bool StopMonitoringService()
        {
            var stopLaunching = false;
            if (_deviceBrickInstance != null && _deviceBrickInstance.AsynchronousServiceExists(nameof(AtsOptimumSecurityMonitoringService)))
            {
                // The service is paused and then continued before the stop request. A null kernel
                // or services manager skips these two calls but not the stop.
                _deviceBrickInstance?.Kernel?.ServicesManager?.Pause(nameof(AtsOptimumSecurityMonitoringService));
                _deviceBrickInstance?.Kernel?.ServicesManager?.Continue(nameof(AtsOptimumSecurityMonitoringService));
                stopLaunching = _deviceBrickInstance.StopAsynchronousDeviceService(nameof(AtsOptimumSecurityMonitoringService));
            }
            return stopLaunching;
        }

    }
}
