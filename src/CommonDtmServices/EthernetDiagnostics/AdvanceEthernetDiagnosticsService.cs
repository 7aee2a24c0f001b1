/*
 * Option board variant of the Ethernet diagnostics service. It gives the base class the option
 * board's device file paths and diagnostic node names, maps whichever node is active to a
 * configuration name, and picks the decoder for the file data read. Only the FDR decoder name gets
 * the option-board AdvanceFdrFileDecoder, and every other name falls back to the generic
 * FileDecoder.
 */
using CommonDiagnosticsFileDecoder;
using RENLAVO.SysDev.Architecture;

namespace CommonDtmServices.EthernetDiagnostics
{
    public class AdvanceEthernetDiagnosticsService : BaseEthernetDiagnosticsService
    {
        private const string AdvanceEthernetDiagnosticsServiceId = "AdvanceEthernetDiagnosticsService";
        private const string OptionBoardFDRDiagnostics = "DiagnosticDataSources.TVDiagnostic.OptionBoardFDRDiagnostics";
        private const string OptionBoardEthernetDiagnostics = "DiagnosticDataSources.TVDiagnostic.OptionBoardEthernetDiagnostics";
        public AdvanceEthernetDiagnosticsService(IDeviceBrick serviceOwner) : base(AdvanceEthernetDiagnosticsServiceId, serviceOwner)
        {
        }

        protected override string DiagnosticsEthernetFilePath => "Proc:/Mod/Diag/A/ADV/IPCL/DiagBasic0.bin";
        protected override string DiagnosticsFdrFilePath => "Proc:/Mod/Diag/A/ADV/IPCL/DiagFdrClient0.bin";
        protected override string GenericEthernetActiveNode => OptionBoardEthernetDiagnostics;
        protected override string FdrActiveNode => OptionBoardFDRDiagnostics;

        /// <summary>
        /// The result is an empty string when no node is active, its value is empty, or it matches
        /// neither option board node. For example, the FDR node value yields "DiagAdvancedFDR" and
        /// the Ethernet node yields "DiagAdvancedNetworkData".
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
                        case OptionBoardFDRDiagnostics:
                            configName = "DiagAdvancedFDR";
                            break;

                        case OptionBoardEthernetDiagnostics:
                            configName = "DiagAdvancedNetworkData";
                            break;
                    }
                }
            }

            return configName;
        }

        protected override FileDecoder GetDiagnosticDecoderData(string _fileDecoderName, IFileTemplate fileTemplate, byte[] fileData, IDeviceBrick deviceBrick)
        {
            //The Advance Diagnostics  also uses the generic diagnostics decoder
            if (_fileDecoderName != FdrFileDecoder)
                return new FileDecoder(fileTemplate, fileData);
            // The device brick is passed only to this FDR decoder.
            return new AdvanceFdrFileDecoder(fileTemplate, fileData, deviceBrick);
        }
    }
}
