/*
 * Embedded board variant of the Ethernet diagnostics service. It gives the base class the embedded
 * board's device file paths and diagnostic node names, maps the active node to a configuration
 * name, and chooses a decoder for the file data read. Only the FDR decoder name selects
 * EmbeddedFdrFileDecoder, and every other name gets the generic FileDecoder.
 */
using CommonDiagnosticsFileDecoder;
using RENLAVO.SysDev.Architecture;

namespace CommonDtmServices.EthernetDiagnostics
{
    public class EmbeddedEthernetDiagnosticsService : BaseEthernetDiagnosticsService
    {
        private const string EmbeddedEthernetDiagnosticsServiceId = "EmbeddedEthernetDiagnosticsService";
        private const string EmbeddedBoardFDRDiagnostics = "DiagnosticDataSources.TVDiagnostic.FDRDiagnostics";
        private const string EmbeddedBoardEthernetDiagnostics = "DiagnosticDataSources.TVDiagnostic.GenericSettings";
        /// <summary>
        /// The Ethernet node shares its configuration name with the advanced service's Ethernet
        /// node, while FDR uses its own name.
        /// </summary>
        private const string EmbeddedBoardEthernetDiagnosticsConfigName = "DiagAdvancedNetworkData";
        private const string EmbeddedBoardFDRDiagnosticsConfigName = "DiagFDR";

        public EmbeddedEthernetDiagnosticsService(IDeviceBrick serviceOwner) : base(EmbeddedEthernetDiagnosticsServiceId, serviceOwner)
        {
        }

        protected override string DiagnosticsEthernetFilePath => "Proc:/Mod/Diag/1/BAS/IPCL/DiagBasic0.bin";
        protected override string DiagnosticsFdrFilePath => "Proc:/Mod/Diag/1/BAS/IPCL/DiagFdrClient0.bin";
        protected override string GenericEthernetActiveNode => EmbeddedBoardEthernetDiagnostics;
        protected override string FdrActiveNode => EmbeddedBoardFDRDiagnostics;

        /// <summary>
        /// The result is empty when no node is active, its value is empty, or it is neither
        /// embedded node. The FDR node gives "DiagFDR" and the generic settings node gives
        /// "DiagAdvancedNetworkData".
        /// </summary>
        protected override string GetConfigurationNameForActiveNode()
        {
            string configName = string.Empty;

            if (_activeNode != null)
            {
                var activeNodeValue = _activeNode.AsString();
                if (!activeNodeValue.Equals(string.Empty))
                {
                    switch (activeNodeValue)
                    {
                        case EmbeddedBoardFDRDiagnostics:
                            configName = EmbeddedBoardFDRDiagnosticsConfigName;
                            break;

                        case EmbeddedBoardEthernetDiagnostics:
                            configName = EmbeddedBoardEthernetDiagnosticsConfigName;
                            break;
                    }
                }
            }

            return configName;
        }

        protected override FileDecoder GetDiagnosticDecoderData(string _fileDecoderName, IFileTemplate fileTemplate, byte[] fileData, IDeviceBrick deviceBrick)
        {
            // Any decoder name other than the FDR one gets the generic decoder, which does not
            // receive the device brick.
            if (_fileDecoderName != FdrFileDecoder)
                return new FileDecoder(fileTemplate, fileData);
            return new EmbeddedFdrFileDecoder(fileTemplate, fileData, deviceBrick);
        }
    }
}
