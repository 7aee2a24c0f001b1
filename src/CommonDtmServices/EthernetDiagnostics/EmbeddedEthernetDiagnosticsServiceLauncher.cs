/*
 * Launcher bound to the embedded Ethernet diagnostics service. Starting, stopping and the
 * existence check all come from the base launcher, using the ID below.
 */
using RENLAVO.SysDev.Architecture;

namespace CommonDtmServices.EthernetDiagnostics
{
    public class EmbeddedEthernetDiagnosticsServiceLauncher : BaseEthernetDiagnosticsServiceLauncher
    {
        private const string ServiceId = "EmbeddedEthernetDiagnosticsServiceLauncher";
        protected override string EthernetDiagnosticsServiceId => "EmbeddedEthernetDiagnosticsService";

        public EmbeddedEthernetDiagnosticsServiceLauncher(IDeviceBrick serviceOwner) : base(ServiceId, serviceOwner)
        {
        }
    }
}
