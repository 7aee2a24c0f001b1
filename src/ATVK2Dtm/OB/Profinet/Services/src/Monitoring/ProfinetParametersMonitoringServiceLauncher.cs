/*
 * Ties this launcher to the PROFINET parameters monitoring service by the service id it reports to
 * its ethernet-diagnostics base class.
 */
using ArchitectureLayer.Services;
using CommonDtmServices.EthernetDiagnostics;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;

namespace ATVK2Dtm.OB.Profinet.Services.src.Monitoring
{
    public class ProfinetParametersMonitoringServiceLauncher : BaseEthernetDiagnosticsServiceLauncher
    {
        public ProfinetParametersMonitoringServiceLauncher(IDeviceBrick serviceOwner)
            : base("ProfinetParametersMonitoringServiceLauncher", serviceOwner)
        {
        }

        protected override string EthernetDiagnosticsServiceId
        {
            get
            {
                // Matches the name ProfinetParametersMonitoringService passes to its own base
                // constructor.
                return "ProfinetParametersMonitoringService";
            }
        }
    }
}
