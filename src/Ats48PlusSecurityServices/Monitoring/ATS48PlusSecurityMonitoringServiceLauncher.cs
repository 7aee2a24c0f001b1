/*
 * Starts and stops the security monitoring loop as a synchronous service. DoExecute launches the
 * asynchronous ATS48PlusSecurityMonitoringService with itself as launcher. It returns a
 * one-element array holding whether the launch succeeded, or null if an exception was thrown.
 * EndExecute stops that service and then ends itself through the base class.
 */
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using System;

namespace Ats48PlusSecurityServices.Monitoring
{
    public class ATS48PlusSecurityMonitoringServiceLauncher : SynchronousService, IAsynchronousServiceLauncher
    {
        private readonly IDeviceBrick _deviceBrickInstance;
        private const string ServiceId = "ATS48PlusSecurityMonitoringServiceLauncher";
        private const string MonitoringServiceId = "ATS48PlusSecurityMonitoringService";

        public ATS48PlusSecurityMonitoringServiceLauncher(IDeviceBrick serviceOwner)
            : base(ServiceId, serviceOwner)
        {
            _deviceBrickInstance = serviceOwner;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            object[] securityMonitoringServiceResult = null;
            try
            {
                securityMonitoringServiceResult = new object[] { StartMonitoringService() };
            }
            catch (Exception Ex)
            {
            }
            return securityMonitoringServiceResult;
        }
        public override void EndExecute()
        {
            try
            {
                StopMonitoringService();
            }
            catch (Exception Ex)
            {
            }
            finally
            {
                // Placed in finally so the base class ends this service even when stopping the
                // loop throws.
                base.EndExecute();
            }
        }

        private bool StartMonitoringService()
        {
            var result = false;
            if (_deviceBrickInstance != null && _deviceBrickInstance.AsynchronousServiceExists(MonitoringServiceId))
            {
                // This object is passed as the launcher; the finished notification it can receive
                // is handled by the empty method at the end of the class.
                result = _deviceBrickInstance.ExecuteAsynchronousDeviceService(MonitoringServiceId, this, null);
            }
            return result;
        }

        private bool StopMonitoringService()
        {
            var result = false;
            if (_deviceBrickInstance.AsynchronousServiceExists(MonitoringServiceId))
            {
                // The loop is paused and resumed before it is stopped; the stop call's result is
                // what this method returns, and false when the service does not exist.
                _deviceBrickInstance?.Kernel?.ServicesManager?.Pause(MonitoringServiceId);
                _deviceBrickInstance?.Kernel?.ServicesManager?.Continue(MonitoringServiceId);
                result = _deviceBrickInstance.StopAsynchronousDeviceService(MonitoringServiceId);
            } 
            return result;
        }

        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, ArchitectureLayer.Services.IServiceOwner serviceOwner, object[] result)
        { }
    }
}
