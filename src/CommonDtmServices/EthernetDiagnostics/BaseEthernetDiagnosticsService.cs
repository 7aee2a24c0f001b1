/*
 * A polling service that, on each step, reads the active node from the root device's extra-data
 * parameters manager, picks a diagnostics file path and a decoder name for the FDR or generic
 * Ethernet node, uploads that file through the protocols manager and hands the bytes to Decode.
 * Subclasses supply both upload paths, the two node values they are matched against, and the
 * configuration name for the active node. Helpers resolve the XML structure file for the node,
 * build the matching decoder and write decoded values into the device parameter model. DoOneStep
 * sets _activeNode and _fileDecoderName under the mutex, and the helpers read them.
 */
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using CommonDiagnosticsFileDecoder;
using CommonDtmShared;
using CommonDtmShared.Common;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using System;

namespace CommonDtmServices.EthernetDiagnostics
{
    public abstract partial class BaseEthernetDiagnosticsService : AsynchronousServiceLoop
    {
        /// <summary>
        /// The active node selects which diagnostics file is uploaded and which decoder and
        /// configuration are used.
        /// </summary>
        private const string ActiveNodePath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ActiveNode";
        /// <summary>
        /// Compared against _fileDecoderName to choose the FDR decoder; the generic decoder name is
        /// written inline in DoOneStep, so the two strings must stay distinct.
        /// </summary>
        protected const string FdrFileDecoder = "FdrFileDecoder";
        /// <summary>
        /// Appended to kernel.DomainId to find the device's parameters manager brick in
        /// UpdateModel.
        /// </summary>
        private const string ParameterModel = "#DEV#Drive#DeviceModule.CD.ParameterModel";
        /// <summary>
        /// Refreshed on every step. It is null when the extra-data manager is missing or the
        /// element is not an attribute, and the helpers then fall back to empty names.
        /// </summary>
        protected IAttribute _activeNode;
        private readonly object _mutex;
        private readonly IDeviceBrick _deviceBrick;
        private readonly IProtocolsManagerPort _protocolsManager;
        /// <summary>
        /// Stays null when the owner or its root device is null, and then every step finds no
        /// active node and does nothing.
        /// </summary>
        private readonly IParametersManagerPort _extraDataParametersManagerBrick;

        /// <summary>
        /// Holds FdrFileDecoder, "FileDecoder" or empty after each step that found an active node.
        /// </summary>
        private string _fileDecoderName;

        /// <summary>
        /// The two node strings are matched with ordinal Equals, so case and spelling must match
        /// the active node value exactly.
        /// </summary>
        protected abstract string DiagnosticsEthernetFilePath { get; }
        protected abstract string DiagnosticsFdrFilePath { get; }
        protected abstract string GenericEthernetActiveNode { get; }
        protected abstract string FdrActiveNode { get; }

        /// <summary>
        /// Called by UpdateModel only when _activeNode is non-null.
        /// </summary>
        protected abstract string GetConfigurationNameForActiveNode();
        protected virtual string DiagFdrXmlFile => "DiagnosticFdrFileStructure.xml";
        protected virtual string DiagEthernetXmlFile => "DiagnosticBasicFileStructure.xml";

        public BaseEthernetDiagnosticsService(string serviceId, IDeviceBrick serviceOwner) : base(serviceId, serviceOwner)
        {
            _deviceBrick = serviceOwner;
            // A null owner leaves _deviceBrick and _protocolsManager null here without throwing.
            _protocolsManager = _deviceBrick?.ProtocolsManager;
            var rootDevice = serviceOwner?.GetRootDevice();
            if (rootDevice != null)
            {
                _extraDataParametersManagerBrick = rootDevice?.ExtraDataParametersManager;
            }
            _mutex = new object();
            // The upload and decode loop runs every 2000 ms.
            ChangeWaitTime(2000); // 2 sec
        }


        /// <summary>
        /// Always allows the loop to start.
        /// </summary>
        public override bool BeforeRun(params object[] arguments)
        {
            return true;
        }

        /// <summary>
        /// Returns an empty result whether or not the run was interrupted.
        /// </summary>
        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            return new object[0];
        }

        protected override void DoOneStep()
        {
            // Serialises steps so the active node and decoder name are not changed mid step.
            lock (_mutex)
            {
                // Any exception from reading the node, uploading or decoding is swallowed. The
                // lock is still released and _fileDecoderName keeps whatever it was set to before
                // the throw.
                try
                {
                   
                    // The node is re-read on every step, so a node change between steps switches
                    // the file and the decoder on the next step.
                    _activeNode =
                        _extraDataParametersManagerBrick?.GetElement(ActiveNodePath) as IAttribute;

                    if (_activeNode != null)
                    {
                        // An active node that is neither FDR nor generic Ethernet yields empty
                        // path and decoder name, and nothing is uploaded.
                        var activeNodeValue = _activeNode.AsString().Equals(FdrActiveNode)
                            ? DiagnosticsFdrFilePath
                            : _activeNode.AsString().Equals(GenericEthernetActiveNode) ? DiagnosticsEthernetFilePath : string.Empty;

                        // Uses the same two comparisons as the path, so a recognised node sets
                        // both values and an unknown node leaves both empty.
                        _fileDecoderName = _activeNode.AsString().Equals(FdrActiveNode)
                            ? FdrFileDecoder
                            : _activeNode.AsString().Equals(GenericEthernetActiveNode) ? "FileDecoder" : string.Empty;

                        if (!string.IsNullOrEmpty(activeNodeValue) && !string.IsNullOrEmpty(_fileDecoderName))
                        {
                            // A new upload helper is created for each step, using whatever
                            // protocols manager the constructor captured.
                            var uploadHelper = new UploadFileUtility(_protocolsManager);

                            var uploadedBytes = uploadHelper.UploadConfPackageFile(activeNodeValue);

                            Decode(uploadedBytes);
                        }  
                    }
                }
                catch (Exception)
                {
                    //Nothing to do.
                }
            }
        }
        
        /// <summary>
        /// Writes a decoded value into the configuration chosen by the active node; an empty
        /// configuration name makes the lookup find nothing.
        /// </summary>
        private void UpdateModel(string paramName, string paramValue)
        {
            // Stays empty when there is no active node, so the configuration lookup below finds
            // nothing.
            var configName = string.Empty;

            if (_activeNode != null)
            {
                configName = GetConfigurationNameForActiveNode();
            }

            var parameterModel = kernel?.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + ParameterModel);
            IModel model = parameterModel?.GetModel(ModelNames.DeviceParametersModelName);
            IConfiguration configuration = model?.GetConfiguration(configName);
            var parameter = configuration?.GetParameter(paramName);
            // Every link in this chain may be null. A null anywhere leaves attributeValueChanged
            // null rather than false, so the retry below does not run.
            var attributeValueChanged = parameter?.GetAttribute(ParameterConstants.Value)?.ChangeFromString(this, paramValue, true);
            // If the string change is rejected on an enumerated attribute, a numeric value from 0
            // to 65535 is retried as a raw value.
            if (attributeValueChanged == false )
            {
                ushort assetNumber;
                // For example, "12" rejected as a string on an enumerated attribute is retried as
                // the value 12. "70000" or "-1" fails TryParse and is dropped.
                if ((parameter?.GetAttribute(ParameterConstants.Value) is IEnumerableAttribute) && ushort.TryParse(paramValue, out assetNumber) && parameter != null)
                {
                    parameter.GetAttribute(ParameterConstants.Value).ChangeFrom(this, assetNumber, true);
                }
            }
        }

        private string GetXmlFileStructurePath()
        {
            // Stays empty when there is no XML file name for the node or no kernel.
            string path = string.Empty;
            var file = GetXMLFileName();
            if (!string.IsNullOrEmpty(file) && kernel != null)
            {
                path = kernel.GetFullAbsoluteDataPath(_deviceBrick, file);
                // When the data folder is zipped, the first file extracted to isolated storage is
                // used as the path.
                if (kernel.FilesManager.DataFolderZipped)
                {
                    var result = kernel.FilesManager.ExtractFileToIsoLatedStorage(path);
                    if (result != null && result.Length > 0)
                    {
                        path = result[0];
                    }
                }
            }
            return path;
        }

        /// <summary>
        /// Returns empty for a null node, an empty node value or a value matching neither node. For
        /// example, only FdrActiveNode maps to DiagFdrXmlFile.
        /// </summary>
        private string GetXMLFileName()
        {
            string fileName = string.Empty;

            if (_activeNode != null)
            {
                var activeNodeValue = _activeNode.AsString();
                if (!activeNodeValue.Equals(string.Empty))
                {
                    if (activeNodeValue.Equals(FdrActiveNode))
                    {
                        fileName = DiagFdrXmlFile;
                    }
                    else if(activeNodeValue.Equals(GenericEthernetActiveNode))
                    {
                        fileName = DiagEthernetXmlFile;
                    }
                    else
                    {
                        fileName = string.Empty;
                    }
                }
            }

            return fileName;
        }

        /// <summary>
        /// The FDR decoder needs the device brick; other files decode from template and data alone.
        /// </summary>
        protected virtual FileDecoder GetDiagnosticDecoderData(string _fileDecoderName, IFileTemplate fileTemplate, byte[] fileData, IDeviceBrick deviceBrick)
        {
            // Any name other than FdrFileDecoder, including "FileDecoder" and empty, gets the
            // plain decoder.
            if (_fileDecoderName != FdrFileDecoder)
                return new FileDecoder(fileTemplate, fileData);
            return new FdrFileDecoder(fileTemplate, fileData, deviceBrick);
        }
    }
}
