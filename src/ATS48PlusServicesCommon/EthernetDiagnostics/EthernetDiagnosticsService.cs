/*
 * Runs a background loop that reads the active diagnostic node from the root device's extra-data
 * parameters, picks the matching device file and decoder name, uploads that file through the
 * protocols manager and hands the raw bytes to Decode. Only three node values lead to an upload:
 * the FDR node uses the FDR client file, while the generic Ethernet and protocols nodes share the
 * basic file. The node read in each step is kept in _activeNode, and UpdateModel and
 * GetXmlFileStructurePath use it to choose a configuration name and an XML structure file. Each
 * step runs under _mutex, and any exception ends that step without being reported.
 */
using System;
using ATS48PlusServicesCommon.Utilities;
using ArchitectureLayer.Services;
using ArchitectureLayer.Architecture;
using CommonDtmShared.Common;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using Ats48PlusParameterManager;
using ParametersManager.Valorizations.Model;
using RENLAVO.ProtMgr.Architecture;


namespace ATS48PlusServicesCommon.EthernetDiagnostics
{
    public partial class EthernetDiagnosticsService : AsynchronousServiceLoop
    {
        #region Fields

        /// <summary>
        /// Lock taken around the whole of each DoOneStep, so steps never overlap while _activeNode
        /// and _fileDecoderName are being rewritten.
        /// </summary>
        private readonly object _mutex;
        private readonly IDeviceBrick _deviceBrick;
        private readonly IProtocolsManagerPort _protocolsManager;
        /// <summary>
        /// Stays null when the owner has no root device; DoOneStep then reads no node and does
        /// nothing in any step.
        /// </summary>
        private readonly ParametersManager.Architecture.IParametersManagerPort _extraDataParametersManagerBrick;
        /// <summary>
        /// Null when the owner's ParametersManager is not an AtlasParametersManagerPort, and then
        /// UpdateModel finds no model and changes nothing.
        /// </summary>
        private readonly AtlasParametersManagerPort _ats48PlusParameterManagerPort;

        /// <summary>
        /// Overwritten at the start of every step and read by UpdateModel and
        /// GetXmlFileStructurePath, so those two see the node of the latest step.
        /// </summary>
        private IAttribute _activeNode;
        /// <summary>
        /// Holds FdrFileDecoder, "FileDecoder" or an empty string, depending on the active node.
        /// </summary>
        private string _fileDecoderName;
        private const string GenericEthernetActiveNode = "DiagnosticDataSources.TVDiagnostic.OptionBoardEthernetDiagnostics";
        private const string ProtocolsActiveNode = "DiagnosticDataSources.TVDiagnostic.OptionBoardProtocolDiagnostics";
        private const string FdrActiveNode = "DiagnosticDataSources.TVDiagnostic.OptionBoardFDRDiagnostics";
        /// <summary>
        /// Path of the attribute whose string value names the active diagnostic view, compared
        /// against the three node constants above.
        /// </summary>
        private const string ActiveNodePath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ActiveNode";
        #endregion
        private const string FdrFileDecoder = "FdrFileDecoder";

        public EthernetDiagnosticsService(IDeviceBrick serviceOwner)
            : base("EthernetDiagnosticsService", serviceOwner)
        {
            _deviceBrick = serviceOwner;
            _ats48PlusParameterManagerPort = _deviceBrick?.ParametersManager as AtlasParametersManagerPort;
            _protocolsManager = _deviceBrick?.ProtocolsManager;
            var rootDevice = (IDeviceBrick)serviceOwner?.GetRootDevice();
            if (rootDevice != null)
            {
                _extraDataParametersManagerBrick = rootDevice?.ExtraDataParametersManager;
            }
            _mutex = new object();

            ChangeWaitTime(2000);
        }

        #region Overrides

        /// <summary>
        /// Start-up always succeeds; no arguments are checked.
        /// </summary>
        public override bool BeforeRun(params object[] arguments)
        {
            return true;
        }

        /// <summary>
        /// No results are returned when the loop ends, interrupted or not.
        /// </summary>
        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            return new object[0];
        }

        protected override void DoOneStep()
        {
            lock (_mutex)
            {
                // A failed read, upload or decode is swallowed here, so the loop simply tries
                // again on its next step.
                try
                {
                    _activeNode = _extraDataParametersManagerBrick?.GetElement(ActiveNodePath) as IAttribute;
                    if (_activeNode != null)
                    {
                        // For example, a value equal to FdrActiveNode gives DiagFdrClient0.bin,
                        // either of the other two nodes gives DiagBasic0.bin, and any other value
                        // gives an empty path.
                        var filenamepath = _activeNode.AsString().Equals(FdrActiveNode) ?
                            "Proc:/Mod/Diag/A/ADV/IPCL/DiagFdrClient0.bin" : (_activeNode.AsString().Equals(GenericEthernetActiveNode) ||
                                                  _activeNode.AsString().Equals(ProtocolsActiveNode)) ?
                                                  "Proc:/Mod/Diag/A/ADV/IPCL/DiagBasic0.bin" : string.Empty;
                        _fileDecoderName = _activeNode.AsString().Equals(FdrActiveNode) ?
                            FdrFileDecoder : (_activeNode.AsString().Equals(GenericEthernetActiveNode) ||
                                                  _activeNode.AsString().Equals(ProtocolsActiveNode)) ?
                                                  "FileDecoder" : string.Empty;
                        // Both values are empty for any unrecognised node, so no upload takes
                        // place for it.
                        if (!string.IsNullOrEmpty(filenamepath) && !string.IsNullOrEmpty(_fileDecoderName))
                        {
                            // A new upload utility is built for each step on the shared protocols
                            // manager.
                            var uploadConfPackageFileUtility = new UploadFileUtility(_protocolsManager);
                            var rawBytes = uploadConfPackageFileUtility.UploadConfPackageFile(filenamepath);
                            Decode(rawBytes);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Looks up the parameter in the "DeviceParameters" model, in the configuration chosen from
        /// the active node, and writes the value from its string form. If that write returns false
        /// and the attribute is enumerable, the value is parsed as a ushort and written raw, e.g.
        /// "3" becomes 3. A null anywhere in the lookup makes the result null, which is not false,
        /// so no fallback is tried.
        /// </summary>
        private void UpdateModel(string paramName, string paramValue)
        {
            var configurationName = string.Empty;
            if (_activeNode != null)
            {
                configurationName = _activeNode.AsString().Equals(FdrActiveNode) ?
                                    "DiagAdvancedFDR" : (_activeNode.AsString().Equals(GenericEthernetActiveNode) ||
                                                 _activeNode.AsString().Equals(ProtocolsActiveNode)) ?
                                                 "DiagAdvancedNetworkData" : string.Empty;
            }
            IModel deviceParametersModel = ((ParametersManager.Architecture.ParametersManagerPort)_ats48PlusParameterManagerPort)?.GetModel("DeviceParameters");
            var configurationDiagnostic = deviceParametersModel?.GetConfiguration(configurationName);
            var parameter = configurationDiagnostic?.GetParameter(paramName);
            var attributeWasChanged = parameter?.GetAttribute("Value")?.ChangeFromString(this, paramValue, true);
            if (attributeWasChanged == false)
            {
                if (parameter?.GetAttribute("Value") is IEnumerableAttribute)
                {
                    if (ushort.TryParse(paramValue, out ushort rawValue))
                    {
                        parameter?.GetAttribute("Value")?.ChangeFrom(this, rawValue, true);
                    }
                }
            }
        }

        /// <summary>
        /// Returns an empty string when the active node matches none of the constants. Otherwise it
        /// returns the full data path of the FDR or basic structure XML; when the data folder is
        /// zipped, it returns the first extracted copy if extraction returned any files, or else
        /// the unextracted path.
        /// </summary>
        private string GetXmlFileStructurePath()
        {
            var xmlPath = string.Empty;
            var xmlNameFile = string.Empty;
            if (_activeNode != null)
            {
                xmlNameFile = _activeNode.AsString().Equals(FdrActiveNode) ?
                    "DiagnosticFdrFileStructure.xml" : (_activeNode.AsString().Equals(GenericEthernetActiveNode) ||
                                                        _activeNode.AsString().Equals(ProtocolsActiveNode)) ?
                                                        "DiagnosticBasicFileStructure.xml" : string.Empty;
            }

            if (!string.IsNullOrEmpty(xmlNameFile))
            {
                xmlPath = kernel?.GetFullAbsoluteDataPath(_deviceBrick, xmlNameFile);

                if (kernel != null && kernel.FilesManager.DataFolderZipped)
                {
                    //If the .bin file to decode is located inside a zip package, there are some files that are extracted
                    //previously to be able to access the files to be decoded.
                    //We check if the zip package has the Xml that we need and if so, we overwrite the same file that is extracted
                    //to be able to decode it after.
                    var filesExtracted = kernel?.FilesManager?.ExtractFileToIsoLatedStorage(xmlPath);
                    if (filesExtracted != null && filesExtracted.Length != 0)
                    {
                        xmlPath = filesExtracted[0];
                    }
                }
            }

            return xmlPath;
        }
        #endregion
    }
}
