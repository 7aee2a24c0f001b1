/*
 * Runs a polling loop that follows which UI node is active and refreshes the diagnostic data for
 * that node. Each DoOneStep, under a lock, reads the active node from the root device's extra-data
 * parameter manager. For Ethernet or FDR diagnostic nodes it uploads a binary diagnostic file
 * through the protocols manager's UploadFile service, decodes it with a template built from an XML
 * structure file, and writes the values to DiagAdvancedNetworkData or DiagAdvancedFDR. For encoder
 * or Profinet nodes it gathers a parameter group's parameters and reads them in batches through an
 * UpdateReadGroup. BeforeRun arms the first connection, and AfterRun clears and disconnects the
 * update group.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ArchitectureLayer.Services;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using DiagnosticsFileDecoder;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Parameters;
using ValriZo.Common;
using ParametersManager.Architecture;
using FMP.FileTransfert;
using ParametersManager.Valorizations.Configurations;
using CommonDtmServices.Update;

namespace ValriZo.EtherDiagnostic
{
    /// <summary>
    /// EthernetDiagnosticsService class
    /// </summary>
    public class EthernetDiagnosticsService : AsynchronousServiceLoop
    {

        private const string ServiceId = "EthernetDiagnosticsService";
        /// <summary>
        /// Both paths are read from the extra-data parameter manager at the start of every step, so
        /// a change of tab or node takes effect on the next step.
        /// </summary>
        private const string ActiveTabPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ActiveTab";
        private const string ActiveNodePath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ActiveNode";
        private IDeviceBrick _deviceBrick;
        private IDeviceBrick systemDevice;
        /// <summary>
        /// Set by BeforeRun and again when a refresh reports NeedReConnect, and cleared once
        /// updateGroup.Connect is called. Only the parameter-monitoring path uses it.
        /// </summary>
        private Boolean _needConnection;
        private Boolean _needDisconnection;
        private string _connectionId;
        private readonly object mutex;
        private readonly IProtocolsManagerPort _protocolsManager;

        private IAttribute activeTab;
        private IAttribute activeNode;

        /// <summary>
        /// Chosen in DoOneStep from the active node and kept across steps. UploadFile uses the file
        /// name, and Decode uses the decoder name.
        /// </summary>
        private string fileNameToDecode;
        private string fileDecoderName;
        private const string DiagnosticsTabPage = "DiagnosticTabPage";


        /// <summary>
        /// Keyed by element Id. Entries are only ever added, so parameters from every group
        /// monitored so far stay in the dictionary and are read again on later steps.
        /// </summary>
        private Dictionary<string, IParameter> MonitoringParamDict = new Dictionary<string, IParameter>();
        private string _grpNameToMonitor;
        private const int TimeOut = 30000;
        /// <summary>
        /// Created on the first monitoring step and then reused, being cleared before each use.
        /// </summary>
        private UpdateGroup updateGroup;
        /// <summary>
        /// Taken from the root device. DoOneStep reads it on every step without a null check.
        /// </summary>
        private readonly IParametersManagerPort _extraDataParametersManagerBrick;

        /// <summary>
        /// Serializes uploads in UploadFile.
        /// </summary>
        private object syncObj = new Object();

        /// <summary>
        /// Constructor for diagnostic service instance.
        /// </summary>
        public EthernetDiagnosticsService(IDeviceBrick serviceOwner)
            : base(ServiceId, (IServiceOwner)serviceOwner)
        {
            _deviceBrick = serviceOwner;
            mutex = new object();
            _protocolsManager = _deviceBrick.ProtocolsManager as IProtocolsManagerPort;

            // GetRootDevice climbs ParentDevice links to the top of the device tree.
            IDeviceBrick rootDevice = GetRootDevice(serviceOwner);
            if (rootDevice != null)
            {
                _extraDataParametersManagerBrick = rootDevice.ExtraDataParametersManager;
            }

            // Only GetFullAbsoluteDataPath uses this, to find a sub-device's diagnostics folder.
            systemDevice = serviceOwner.ParentDevice;
            ChangeWaitTime(2000);
        }

        /// <summary>
        /// Initiliaze service variables
        /// </summary>
        /// <param name="arguments"></param>
        /// <returns></returns>
        public override bool BeforeRun(params object[] arguments)
        {
            // Ensures the update group connects before its first refresh.
            _needConnection = true;
            return true;
        }

        /// <summary>
        /// Called at the end of the service, clears and disconnects the update group.
        /// </summary>
        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            // Only done if a monitoring step created the group. Upload-only runs have nothing to
            // release.
            if (updateGroup != null)
            {
                updateGroup.ClearAllParams();
                updateGroup.Disconnect();
            }

            if (_needDisconnection)
                _needDisconnection = false;

            return new object[0];
        }

        /// <summary>
        /// Executes a one step of the service.
        /// </summary>
        protected override void DoOneStep()
        {
            lock (mutex)
            {
                this.activeTab = _extraDataParametersManagerBrick.GetElement(ActiveTabPath) as IAttribute;
                this.activeNode = _extraDataParametersManagerBrick.GetElement(ActiveNodePath) as IAttribute;



                // default
                bool download = false;
                bool uploadRequired = false;


                // A missing or empty node leaves both flags false, so the step does nothing.
                String node = this.activeNode?.AsString();
                if (!String.IsNullOrEmpty(node))
                {
                    #region setUp Basic and Option Ethernet required variables

                    // Main-board generic and protocol nodes upload DiagBasic0.bin from the IPCL
                    // folder and decode it with the plain decoder.
                    if (node.Equals("DiagnosticDataSources.TVDiagnostic.GenericSettings", StringComparison.OrdinalIgnoreCase) ||
                        node.Equals("DiagnosticDataSources.TVDiagnostic.ProtocolsAndProfiles", StringComparison.OrdinalIgnoreCase))
                    {
                        this.fileNameToDecode = "Proc:/Mod/Diag/1/ADV/IPCL/DiagBasic0.bin";
                        this.fileDecoderName = "FileDecoder";
                        download = uploadRequired = true;
                    }


                    // The option-board counterparts read the same file name from the UAP0 folder.
                    if (node.Equals("DiagnosticDataSources.TVDiagnostic.OptionBoardEthernetDiagnostics", StringComparison.OrdinalIgnoreCase) ||
                        node.Equals("DiagnosticDataSources.TVDiagnostic.OptionBoardProtocolDiagnostics", StringComparison.OrdinalIgnoreCase))
                    {
                        this.fileNameToDecode = "Proc:/Mod/Diag/A/ADV/UAP0/DiagBasic0.bin";
                        this.fileDecoderName = "FileDecoder";
                        download = uploadRequired = true;
                    }

                    #endregion

                    #region setUp FDR required variables

                    // FDR nodes select the FDR client file and FdrFileDecoder, which Decode checks
                    // by name.
                    if (node.Equals("DiagnosticDataSources.TVDiagnostic.FDRDiagnostics", StringComparison.OrdinalIgnoreCase))
                    {
                        this.fileNameToDecode = "Proc:/Mod/Diag/1/ADV/IPCL/DiagFdrClient0.bin";
                        this.fileDecoderName = "FdrFileDecoder";
                        download = uploadRequired = true;
                    }
                    if (node.Equals("DiagnosticDataSources.TVDiagnostic.OptionBoardFDRDiagnostics", StringComparison.OrdinalIgnoreCase))
                    {
                        this.fileNameToDecode = "Proc:/Mod/Diag/A/ADV/UAP0/DiagFdrClient0.bin";
                        this.fileDecoderName = "FdrFileDecoder";

                        download = uploadRequired = true;
                    }


                    #endregion



                    // Encoder panel nodes take the monitoring path, reading parameters directly
                    // instead of uploading a file.
                    if (node.Equals("ParametersListDataSources.TVMenu.DigitalEncoderPanel", StringComparison.OrdinalIgnoreCase) ||
                        node.Equals("FunctionsDataSources.TVFunctions.DigitalEncoderPanel", StringComparison.OrdinalIgnoreCase))
                    {
                        this._grpNameToMonitor = "EncoderMonitoringParameters";
                        download = true;
                        uploadRequired = false;
                    }

                    // Matches any node containing "Profinet" in any case. Because it is checked
                    // last, it overrides the encoder group name if both match.
                    if ((node?.IndexOf("Profinet", StringComparison.InvariantCultureIgnoreCase)) >= 0)
                    {
                        this._grpNameToMonitor = "ProfinetMonitoringParameterList";
                        download = true;
                        uploadRequired = false;
                    }
                }



                // With both flags true, the file is uploaded and decoded again on every step while
                // the node stays selected. A null upload is ignored by Decode.
                if (download & uploadRequired)
                {
                    byte[] fileData = UploadFile(fileNameToDecode);
                    this.Decode(fileData);
                    download = false;
                }

                // The monitoring path: the configured group is flattened into MonitoringParamDict
                // and then read batch by batch.
                if (download && !uploadRequired)
                {
                    IGroup group = this._deviceBrick.ParametersManager.GetModel("DeviceParameters").GetGroup(this._grpNameToMonitor);
                    this.LoadMoniterdParamters(group);

                    if (updateGroup == null)
                    {
                        updateGroup = new UpdateReadGroup(this._protocolsManager, this._deviceBrick);
                    }
                    else
                    {
                        updateGroup.ClearAllParams();
                    }
                    if (this.MonitoringParamDict != null)
                    {
                        // Batching: Fill loads parameters starting at the current item and returns
                        // endParam. The inner loop then skips endParam-1 items, so the next
                        // MoveNext reaches the first item not yet loaded. For example, with the
                        // enumerator on item 1 and endParam 4, items 2 to 4 are skipped and the
                        // next batch starts at item 5.
                        Dictionary<string, IParameter>.ValueCollection.Enumerator enumerator = this.MonitoringParamDict.Values.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            updateGroup.ClearAllParams();
                            int endParam = updateGroup.Fill(enumerator);
                            for (int i = 1; i < endParam; i++)
                            {
                                enumerator.MoveNext();
                            }
                            // Connect is called once before the first refresh, and again after a
                            // NeedReConnect result.
                            if (this._needConnection)
                            {
                                updateGroup.Connect();
                                this._needConnection = false;
                            }

                            // NeedReConnect re-arms the connection, so the next batch in this same
                            // step reconnects first.
                            RefreshResult updateResult = updateGroup.PerformOnUpdateStep();
                            if (updateResult == RefreshResult.NeedReConnect)
                            {
                                this._needConnection = true;
                            }
                        }
                    }
                    download = false;

                }

            }
        }

        /// <summary>
        /// Recursive method collecting all parameters of a group
        /// and of its subgroups to be monitored
        /// </summary>
        /// <param name="group"></param>
        private void LoadMoniterdParamters(IGroup group)
        {
            // Both branches add the group's own parameters, and a group with subgroups then
            // recurses into each of them depth-first. When an Id is seen twice, the first
            // parameter found is kept.
            if (group.GetSubgroups().Count > 0)
            {
                foreach (IParameter parameter in group.GetParameters())
                {
                    if (!this.MonitoringParamDict.ContainsKey(((ParametersManager.Valorizations.IElement)parameter).Id))
                    {
                        this.MonitoringParamDict.Add(((ParametersManager.Valorizations.IElement)parameter).Id, parameter);
                    }
                }
                foreach (IGroup subGroup in group.GetSubgroups())
                {
                    LoadMoniterdParamters(subGroup);
                }
            }
            else
            {
                foreach (IParameter parameter in group.GetParameters())
                {
                    if (!this.MonitoringParamDict.ContainsKey(((ParametersManager.Valorizations.IElement)parameter).Id))
                    {
                        this.MonitoringParamDict.Add(((ParametersManager.Valorizations.IElement)parameter).Id, parameter);
                    }
                }
            }
        }

        protected IDeviceBrick GetRootDevice(IDeviceBrick deviceBrick)
        {
            IDeviceBrick rootDevice = deviceBrick;
            // Stops at a device with no parent or one that is its own parent. A brick with no
            // parent is returned as-is.
            while (rootDevice.ParentDevice != null && rootDevice.ParentDevice != rootDevice)
            {
                rootDevice = rootDevice.ParentDevice;
            }

            return rootDevice;
        }

        /// <summary>
        /// Upload data 
        /// </summary>
        /// <returns>byte[] file content</returns>
        /// <param name="filePath">file path</param>
        private byte[] UploadFile(string filePath)
        {
            // Returns null when the protocols manager is missing or in timeout, the path is empty,
            // a stop is requested, the result is empty, the status is not true, or result[1] is
            // not a byte array.
            lock (syncObj)
            {
                byte[] fileContent = null;

                if (this._protocolsManager != null && !this._protocolsManager.IsInTimeout() &&
                    !string.IsNullOrEmpty(filePath) && !StopRequired())
                {

                    FileTransferArgs args = new FileTransferArgs
                    {
                        FileOpenMode = "r",  //is the mode to open the file read "r"
                        FilePath = filePath,
                        OperationAborted = true
                    };

                    object[] result = this._protocolsManager.ExecuteCommunicationService("UploadFile", args);

                    if ((result != null) && (result.Length != 0))
                    {
                        bool isExecSuccess = false;

                        // The status text is parsed as a bool, so "True" succeeds. Anything
                        // unparseable leaves it false.
                        bool.TryParse(result[0].ToString(), out isExecSuccess);

                        //if command succeeded
                        if (isExecSuccess)
                        {
                            fileContent = result[1] as byte[];

                            if (fileContent == null)
                            {
                                object fileCrc = result[2];
                            }
                        }
                    }
                }

                return fileContent;
            }
        }


        /// <summary>
        /// Maps the active node to a configuration with an exact, case-sensitive switch, while
        /// DoOneStep matches nodes ignoring case. A name that differs only in case is uploaded, but
        /// its values are not written. Unknown names and missing parameters are skipped.
        /// </summary>
        private void UpdateModel(string paramName, string paramValue)
        {
            if (!string.IsNullOrEmpty(paramName))
            {
                string node = this.activeNode?.AsString();

                if (!string.IsNullOrEmpty(node))
                {
                    string modelName = null;

                    switch (node)
                    {
                        case "DiagnosticDataSources.TVDiagnostic.GenericSettings":
                        case "DiagnosticDataSources.TVDiagnostic.ProtocolsAndProfiles":
                        case "DiagnosticDataSources.TVDiagnostic.OptionBoardEthernetDiagnostics":
                        case "DiagnosticDataSources.TVDiagnostic.OptionBoardProtocolDiagnostics":
                            modelName = "DiagAdvancedNetworkData";
                            break;
                        case "DiagnosticDataSources.TVDiagnostic.FDRDiagnostics":
                        case "DiagnosticDataSources.TVDiagnostic.OptionBoardFDRDiagnostics":
                            modelName = "DiagAdvancedFDR";
                            break;
                    }

                    if (!string.IsNullOrEmpty(modelName))
                    {
                        var param = this._deviceBrick.ParametersManager.GetModel("DeviceParameters").GetConfiguration(modelName)?.GetParameter(paramName);

                        if (param == null)
                        {
                            return;
                        }
                        param.GetAttribute("Value")?.ChangeFromString(this, paramValue, true);
                    }
                }

            }

        }

        private string GetXmlFileStructurePath()
        {
            string[] filesPath = new string[2];

            String fullXmlFilePath = string.Empty;

            var xmlfileNameToDecode = "";

            if (activeNode != null)
            {
                // Each board (main or option) and each kind (basic or FDR) has its own XML
                // structure file. Any other node leaves the name empty, and an empty path is
                // returned.
                switch (activeNode.AsString())
                {
                    case "DiagnosticDataSources.TVDiagnostic.GenericSettings":
                    case "DiagnosticDataSources.TVDiagnostic.ProtocolsAndProfiles":
                        xmlfileNameToDecode = "DiagnosticBasicFileStructure.xml";
                        break;

                    case "DiagnosticDataSources.TVDiagnostic.FDRDiagnostics":
                        xmlfileNameToDecode = "DiagnosticFdrFileStructure.xml";
                        break;

                    case "DiagnosticDataSources.TVDiagnostic.OptionBoardEthernetDiagnostics":
                    case "DiagnosticDataSources.TVDiagnostic.OptionBoardProtocolDiagnostics":
                        xmlfileNameToDecode = "DiagnosticOptionFileStructure.xml";
                        break;

                    case "DiagnosticDataSources.TVDiagnostic.OptionBoardFDRDiagnostics":
                        xmlfileNameToDecode = "DiagnosticFdrOptionFileStructure.xml";
                        break;
                }
            }

            // Requires the kernel. When the data folder is zipped, the file is extracted to
            // isolated storage and the first returned path is used.
            if (!string.IsNullOrEmpty(xmlfileNameToDecode) && this.kernel != null)
            {
                fullXmlFilePath = this.GetFullAbsoluteDataPath(xmlfileNameToDecode);

                if (this.kernel.FilesManager.DataFolderZipped)
                {
                    fullXmlFilePath = this.kernel.FilesManager.ExtractFileToIsoLatedStorage(fullXmlFilePath)[0];
                }
            }

            return fullXmlFilePath;
        }

        /// <summary>
        /// Get The full file path of the Data. 
        /// It could be zipped so sometimes there is diffrenece between the run time path 
        /// </summary>
        /// <returns></returns>
        private string GetFullAbsoluteDataPath(string xmlfileNameToDecode)
        {
            // Joins the kernel's data folder, the diagnostics folder of the first sub-device only,
            // and the file name. For example, "Data", "Diag" and a file name give
            // "Data\Diag\<name>" on Windows. Missing parts are left empty, and any exception
            // returns whatever had been built so far.
            string dataDirAbsolutePath = string.Empty;
            string diagnosticsFilePath = string.Empty;
            string fullFilePath = string.Empty;


            try
            {
                if (this.kernel != null)
                {
                    dataDirAbsolutePath = this.kernel.FilesManager.DataFolderAbsolutePath;
                }

                if (systemDevice != null && systemDevice.SubDevices.Count > 0)
                {
                    CommonParametersManager.IDtmParametersManagerPort dtmPortSubdevice = null;

                    foreach (IDeviceBrick deviceBrick in systemDevice.SubDevices.Values)
                    {
                        dtmPortSubdevice = deviceBrick.ParametersManager as CommonParametersManager.IDtmParametersManagerPort;
                        break;
                    }

                    if (dtmPortSubdevice != null)
                    {
                        diagnosticsFilePath = dtmPortSubdevice.GetDiagnosticsFilePath();
                    }
                }

                fullFilePath = Path.Combine(Path.Combine(dataDirAbsolutePath, diagnosticsFilePath), xmlfileNameToDecode);
            }
            catch (Exception ex)
            {
            }

            return fullFilePath;
        }


        /// <summary>
        /// Decodes the uploaded diagnostic file and updates the model
        /// </summary>
        /// <param name="fileData"></param>
        private void Decode(byte[] fileData)
        {
            // Skipped when the upload returned nothing or a stop has been requested.
            if (fileData != null && !StopRequired())
            {
                EthernetDiagFileTemplate ethernetDiagFileTemplate = new EthernetDiagFileTemplate();

                var fileStructurePath = this.GetXmlFileStructurePath();

                if (!string.IsNullOrEmpty(fileStructurePath))
                {
                    // The template is rebuilt from the XML file on every decode.
                    ethernetDiagFileTemplate.CreateFileStructureTemplate(fileStructurePath);

                    IFileTemplate fileTemplate = ethernetDiagFileTemplate.GetFileTemplate();

                    FileDecoder fileDecoder;

                    // The decoder follows fileDecoderName as set by DoOneStep for the current
                    // node.
                    if (fileDecoderName == "FdrFileDecoder")
                    {
                        fileDecoder = new FdrFileDecoder(fileTemplate, fileData);
                    }
                    else
                    {
                        fileDecoder = new FileDecoder(fileTemplate, fileData);
                    }

                    Dictionary<string, object> responseCollection = fileDecoder.DecodeFileData();

                    if (responseCollection != null && responseCollection.Count > 0)
                    {
                        // Only string, UInt16 and UInt32 values reach the model, with numbers
                        // converted by ToString. Values of any other type are ignored.
                        foreach (KeyValuePair<string, object> item in responseCollection)
                        {
                            if (item.Value is string strValue)
                            {
                                this.UpdateModel(item.Key, strValue);
                            }
                            else if (item.Value is UInt16 uint16)
                            {
                                strValue = uint16.ToString();
                                this.UpdateModel(item.Key, strValue);
                            }
                            else if (item.Value is UInt32 uint32)
                            {
                                strValue = uint32.ToString();
                                this.UpdateModel(item.Key, strValue);
                            }
                        }
                    }
                }
            }
        }
    }
}
