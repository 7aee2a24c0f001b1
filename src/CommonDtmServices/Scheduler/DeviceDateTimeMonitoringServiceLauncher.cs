/*
 * Binds the scheduler launcher to the device date/time monitoring service, so the clock is polled
 * only while the scheduler node is active.
 */
using RENLAVO.SysDev.Architecture;

namespace CommonDtmServices.Scheduler
{
    public class DeviceDateTimeMonitoringServiceLauncher : BaseSchedulerMonitoringServiceLauncher
    {
        private const string serviceId = "DeviceDateTimeMonitoringServiceLauncher";

        public DeviceDateTimeMonitoringServiceLauncher(IDeviceBrick serviceOwner) : base(serviceId, serviceOwner)
        {
        }

        protected override string MonitoringServiceId => "DeviceDateTimeMonitoringService";
    }
}
