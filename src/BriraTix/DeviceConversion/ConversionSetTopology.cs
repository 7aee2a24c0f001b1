/*
 * Lets the user pick a replacement drive reference and firmware for a converted source drive, then
 * writes that choice into the topology model. DoExecute checks the arguments, optionally asks for
 * a password and reads the source drive reference from the first saved parameter structure. It
 * then loads the reference filter configuration file into the filter utility and copies the
 * utility's reference lists into the private fields. The mapped target references are matched
 * against that list to fill a TopologyInformations object, which a dialog shows; when the user
 * confirms a choice, SetDeviceTopology writes its values. The loading steps must run before
 * UpdateReferenceFirmware, which reads _refInfoList.
 */
namespace BriraTix.DeviceConversion
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    using ArchitectureLayer.Services;
    using ArchitectureLayer.Architecture;

    using RENLAVO.FM;
    using RENLAVO.FM.Architecture;
    using RENLAVO.SysDev.Architecture;
    using RENLAVO.SysDev.System;

    using FortisDtmKernelPanels.TopologyPanel;

    using BriraTix.DeviceConversion.TopologyModel;

    using global::BriraTix.DeviceConversion;
    using global::BriraTix.Properties;

    using Tools.I18nManagement;
    using Attributes = ParametersManager.Valorizations.Attributes;

    public class ConversionSetTopology : SynchronousService
    {
        private readonly IDeviceBrick _systemDeviceBrick;
        /// <summary>
        /// Relative data path resolved through the kernel. When the data folder is zipped, the file
        /// is extracted first and the extracted path is used instead.
        /// </summary>
        private const string ReferenceFilterConfigurationFilePath = @"data\TopologyFiles\ReferenceFilterConfiguration";
        private const string PasswordServiceId = "DeviceConversionPasswordService";
        /// <summary>
        /// Filled by the zipped-data extraction; only element 0, the extracted file path, is read.
        /// </summary>
        private string[] _tempFileInformation = new string[2];        
        private readonly ReferenceFilterUtility _referenceFilterUtility;
        /// <summary>
        /// These lists are replaced through the by-ref call in UpdateReferenceDependency; of them,
        /// only _refInfoList is read afterwards, by GetReferenceObject.
        /// </summary>
        private List<string> _singlePhaseVoltageList;
        private List<string> _threePhaseVoltageList;

        private List<string> _powerList;

        private List<string> _hpList;

        private List<string> _currentList;

        private List<string> _firmwareList;

        private List<ReferenceInfo> _refInfoList;

        private List<string> _ipList;

        /// <summary>
        /// Maps a source reference to its candidate target references in DoExecute.
        /// </summary>
        private readonly AtvReferenceMapping _atvReferenceMapping;

        /// <summary>
        /// Shared result container, cleared and refilled by UpdateReferenceFirmware on each run and
        /// passed as-is to the conversion dialog, so its content reflects only the current
        /// execution.
        /// </summary>
        private readonly TopologyInformations _topologyInformationsMapping;

        public ConversionSetTopology(IArchitectureElement serviceOwner) : base("DeviceConversion.SetTopology", (IServiceOwner)serviceOwner)
        {            
            _systemDeviceBrick = serviceOwner as IDeviceBrick;
            _referenceFilterUtility = new ReferenceFilterUtility();
            _atvReferenceMapping = new AtvReferenceMapping();
            _topologyInformationsMapping = new TopologyInformations();
        }
        /// <summary>
        /// The result is a one-element array: false on every early exit, otherwise the first
        /// element of the dialog response.
        /// </summary>
        protected override object[] DoExecute(params object[] arguments)
        {
            var returnValue = new object[] { false };
            // Argument 0 is the drive type and argument 3 the saved parameter structures of the
            // source device. The method proceeds only with an owning device brick, at least four
            // arguments, the expected drive type and a non-empty structure list; otherwise it
            // returns false.
            const int DriveTypeIndex = 0;
            const int SourceDeviceStructurePmListIndex = 3;
            if (_systemDeviceBrick != null && arguments.Length > SourceDeviceStructurePmListIndex && (string)arguments[DriveTypeIndex] == "ATV71" &&
                arguments[SourceDeviceStructurePmListIndex] is IList<DeviceSavedPMStructure> sourceDeviceStructurePmList && sourceDeviceStructurePmList.Count > 0)
                {
                    var functionsManagerBrick = Kernel.ElementsProvider.GetElement<FunctionsManagerBrick>("FORTIS#FunctionModule#FunctionModule.DD.UserFunctions");
                    string sourceReference;
                    // The password prompt is optional: without the password service the step is
                    // skipped. When the service is present, a false first result cancels the whole
                    // step before anything is loaded.
                    if (_systemDeviceBrick.SynchronousServiceExists(PasswordServiceId))
                    {
                        var serviceArguments = new object[]
                                                   {
                                                       null, "DeviceConversionPasswordDialogBox", "DeviceConversionPasswordRequest",
                                                       Properties.Resources.DriveModernizationPasswordBoxText
                                                   };
                        if (!Convert.ToBoolean(((object[])_systemDeviceBrick.ExecuteSynchronousDeviceService(PasswordServiceId, serviceArguments))[0]))
                        {
                            return returnValue;
                        }
                    }
                    // The path runs through the Drive_Current configuration, the
                    // Drive_Identification parameter and the Drive_Reference attribute. A missing
                    // level yields null, which is reported below as reference not found.
                    sourceReference = sourceDeviceStructurePmList[0].Model.GetConfiguration("Drive_Current")?.GetParameter("Drive_Identification")?.GetAttribute("Drive_Reference")?.AsDisplayedValue();
                    // Without the functions manager no dialog can be shown, so nothing is loaded
                    // and false is returned.
                    if (functionsManagerBrick != null)
                    {
                        if (string.IsNullOrEmpty(sourceReference))
                        {
                            DisplayErrorMessage(functionsManagerBrick,
                                new List<string>
                                    {
                                        Resources.ReferenceNotFound
                                    });
                            return returnValue;
                        }
                        // The order matters: first the path is resolved, possibly by extraction;
                        // then the filter utility loads the file; only then are its lists copied
                        // into the fields that UpdateReferenceFirmware reads.
                        var binaryReferenceFilterConfigFilePath = LoadReferenceInformation();
                        _referenceFilterUtility.LoadReferenceDependancies(binaryReferenceFilterConfigFilePath);
                        UpdateReferenceDependency(binaryReferenceFilterConfigFilePath);
                        // A missing or empty candidate list is handled like an unknown source
                        // reference.
                        var targetReferences = _atvReferenceMapping?.GetTargetReferences(sourceReference);
                        if (targetReferences?.Count > 0)
                        {
                            UpdateReferenceFirmware(targetReferences);
                        }
                        else
                        {
                            DisplayErrorMessage(functionsManagerBrick,
                                                new List<string>
                                                    {
                                                        Resources.ReferenceNotFound
                                                    });
                            return returnValue;
                        }

                        // Reached when there are candidates but none of them was found in the
                        // reference list or got a firmware list; the dialog is then not shown.
                        if (!(_topologyInformationsMapping.ReferenceFirmwareMapping?.Count > 0))
                        {
                            DisplayErrorMessage(functionsManagerBrick,
                                                new List<string>
                                                    {
                                                        Resources.FirmwareNotFound
                                                    });
                            return returnValue;
                        }
                        // The dialog receives the filled mapping and answers with an array:
                        // element 0 is the user's confirmation and element 1 the selected
                        // ReferenceInfo.
                        var response = functionsManagerBrick.DisplayComplexDialogBoxNoBorder("TopologyConversionDialog", new object[] { _topologyInformationsMapping });
                        const int ResponseIndex = 0;
                        const int ReferenceInfoIndex = 1;
                        if (response != null && response.Length >= 2)
                        {
                            // The raw confirmation value is returned even when no ReferenceInfo
                            // came back, so a confirmed dialog without a selection returns true
                            // and leaves the topology unchanged.
                            returnValue[ResponseIndex] = response[ResponseIndex];
                            if (Convert.ToBoolean(returnValue[ResponseIndex]))
                            {
                                if (response[ReferenceInfoIndex] is ReferenceInfo selectedTopology)
                                {
                                    SetDeviceTopology(selectedTopology);
                                }
                            }
                        }
                    }
                }
                return returnValue;
        }

        /// <summary>
        /// Rebuilds the mapping from scratch. For each target found in _refInfoList it records the
        /// firmware list keyed by the ReferenceInfo, but only when the utility returns one. It also
        /// records the current and a combined power text, both keyed by the reference string.
        /// Targets that are not found are skipped. For example, Power 5.5 and HP 7.5 give the text
        /// "5.5 / 7.5".
        /// </summary>
        private void UpdateReferenceFirmware(List<string> targetReferences)
        {
            _topologyInformationsMapping.ClearTopologyInformations();
            foreach (var reference in targetReferences)
            {
                var refInfo = GetReferenceObject(reference);
                if (refInfo != null)
                {
                    var firmwareList = _referenceFilterUtility.GetFirmWareListForReference(refInfo);
                    if (firmwareList != null)
                    {
                        _topologyInformationsMapping.ReferenceFirmwareMapping.Add(refInfo, firmwareList);
                    }
                    _topologyInformationsMapping.ReferenceCurrentMapping.Add(reference, refInfo.Current);
                    _topologyInformationsMapping.ReferencePowerMapping.Add(reference, refInfo.Power + " / " + refInfo.HP);
                }
            }
        }

        private ReferenceInfo GetReferenceObject(string reference)
        {
            // Matches by exact string equality against the trimmed input, so " ABC " finds an
            // entry whose Reference is "ABC". A null input matches nothing and returns null.
            return _refInfoList.FirstOrDefault(x => reference != null && x.Reference == reference.Trim());
        }

        /// <summary>
        /// Returns the absolute path of the configuration file, or of its extracted copy when the
        /// data folder is zipped. Any exception is swallowed and the path computed so far is
        /// returned; it may be empty or null, and the later File.Exists check then returns false.
        /// </summary>
        private string LoadReferenceInformation()
        {
            var binaryConfigurationFilePath = string.Empty;
            try
            {
                binaryConfigurationFilePath = Kernel?.GetFullAbsoluteDataPath(null, ReferenceFilterConfigurationFilePath);
                if (Kernel != null && Kernel.FilesManager.DataFolderZipped)
                {
                    _tempFileInformation = Kernel.FilesManager.ExtractFileToIsoLatedStorage(binaryConfigurationFilePath);
                    binaryConfigurationFilePath = _tempFileInformation[0];
                }
            }
            catch (Exception)
            {
                // suppress the exception
            }
            return binaryConfigurationFilePath;
        }

        ///<summary>
        /// Updates the Reference Dependency Mapping.
        ///</summary>
        private void UpdateReferenceDependency(string binaryConfigurationFilePath)
        {
            // The lists are populated only when the file exists and the utility holds a family
            // mapping; otherwise the fields keep their previous values, which are null on first
            // use.
            if (File.Exists(binaryConfigurationFilePath))
            {
                if (_referenceFilterUtility?.FamilyFirmWareReferenceInfoMapping != null)
                {
                    // The "All" argument and the by-ref fields let the utility replace each list
                    // of this instance in place.
                    _referenceFilterUtility.PopulateReferenceDependancies("All", ref _refInfoList, ref _powerList,
                                                                          ref _singlePhaseVoltageList,
                                                                          ref _threePhaseVoltageList, ref _hpList,
                                                                          ref _firmwareList, ref _currentList, ref _ipList, false);
                }
            }
        }

        /// <summary>
        /// Displays the error message.
        /// </summary>
        /// <param name="functionManager">FunctionManager</param>
        /// <param name="messages">Messages to display</param>
        private static void DisplayErrorMessage(FunctionsManagerBrick functionManager, List<string> messages)
        {
            // Every error shown by this class uses the import-failed title with an error icon and
            // a single OK button; the given messages form the body.
            functionManager.DisplayMessageDialogBox(
                new MsgConf(MsgIco.Err, MsgStyle.Ok, MsgBt.Ok, Resources.ImportFailed),
                messages);
        }
        /// <summary>
        /// Writes the chosen reference into eight Drive_Identification attributes of the Topology
        /// model's temporary drive configuration; an attribute that is not found is skipped by the
        /// null-conditional call. The reference also fills the displayed reference, and the family
        /// also fills the hardware type.
        /// </summary>
        private void SetDeviceTopology(ReferenceInfo targetReference)
        {
            _systemDeviceBrick.ParametersManager
                              .GetAttribute(
                                  "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_Reference")
                              ?.ChangeFromString(this, targetReference.Reference, true);
            _systemDeviceBrick.ParametersManager
                              .GetAttribute(
                                  "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_Firmware Version")
                              ?.ChangeFromString(this, targetReference.FirmwareVersion, true);
            _systemDeviceBrick.ParametersManager
                              .GetAttribute("MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_Displayed Reference")
                              ?.ChangeFromString(this, targetReference.Reference, true);
            _systemDeviceBrick.ParametersManager
                              .GetAttribute(
                                  "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_Nominal Current")
                              ?.ChangeFromString(this, targetReference.Current, true);
            _systemDeviceBrick.ParametersManager
                              .GetAttribute(
                                  "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_Family")
                              ?.ChangeFromString(this, targetReference.Family, true);
            // The supply voltage is taken from the three-phase value of the selection.
            _systemDeviceBrick.ParametersManager
                              .GetAttribute(
                                  "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_Supply Voltage")
                              ?.ChangeFromString(this, targetReference.ThreePhase, true);
            _systemDeviceBrick.ParametersManager
                              .GetAttribute("MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_Nominal Power")
                              ?.ChangeFromString(this, targetReference.Power, true);
            _systemDeviceBrick.ParametersManager
                                                      .GetAttribute(
                                                          "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_HardwareType")
                                                      ?.ChangeFromString(this, targetReference.Family, true);
        }
    }
}
