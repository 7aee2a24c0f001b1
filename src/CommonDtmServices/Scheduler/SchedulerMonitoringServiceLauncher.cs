/*
 * Binds the scheduler launcher to the scheduler monitoring service, so its parameter reads run
 * only while the scheduler node is active.
 */
using RENLAVO.SysDev.Architecture;

namespace CommonDtmServices.Scheduler
{
    public class SchedulerMonitoringServiceLauncher : BaseSchedulerMonitoringServiceLauncher
    {
        private const string serviceId = "SchedulerMonitoringServiceLauncher";

        public SchedulerMonitoringServiceLauncher(IDeviceBrick serviceOwner) : base(serviceId, serviceOwner)
        {
        }

        protected override string MonitoringServiceId => "SchedulerMonitoringService"; 
    }
}
