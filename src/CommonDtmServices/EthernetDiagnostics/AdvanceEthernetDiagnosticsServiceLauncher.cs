/*
 * Launcher bound to the advanced Ethernet diagnostics service. All of its behaviour comes from the
 * base launcher, which starts and stops the service named here.
 */
using RENLAVO.SysDev.Architecture;

namespace CommonDtmServices.EthernetDiagnostics
{
    public class AdvanceEthernetDiagnosticsServiceLauncher : BaseEthernetDiagnosticsServiceLauncher
    {
        private const string ServiceId = "AdvanceEthernetDiagnosticsServiceLauncher";
        protected override string EthernetDiagnosticsServiceId => "AdvanceEthernetDiagnosticsService";

        public AdvanceEthernetDiagnosticsServiceLauncher(IDeviceBrick serviceOwner) : base(ServiceId, serviceOwner)
        {
        }
    }
}
