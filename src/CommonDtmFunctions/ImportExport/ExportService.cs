/*
 * Builds a configuration package from the device parameter model and saves it to a file the user
 * picks. BeforeRun loads the supported model files with their version strings and whether the
 * communication card is present. ExecuteFunction then prunes the safety files from that list.
 * EncodeTheDataToDownload maps each file to a path inside the package and fetches its bytes.
 * PrePareConfPackageFile serialises those entries into Conf.pck in a fresh temp folder and runs
 * minizip.exe to zip it into ConfPackage.cfg, whose bytes are written to the chosen file; AfterRun
 * deletes the temp folder. The steps share their data through instance fields, so they must run in
 * that order within one run.
 */
namespace CommonDtmFunctions.ImportExport
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using ArchitectureLayer.Architecture;
    using ArchitectureLayer.Services;
    using CommonDtmFunctions.Properties;
    using CommonDtmShared;
    using CommonDtmShared.Common;
    using CommonDtmShared.FactorySettings;
    using CommonParametersManager;
    using RENLAVO.FM;
    using RENLAVO.FM.Architecture;
    using RENLAVO.SysDev.Architecture;
    using DllCheckSumManager;
    using GUILibraryInterfaces.DialogBox;
    using ParametersManager.Architecture;
    using ParametersManager.Valorizations.Model;
    using ParametersManager.Valorizations.Attributes;

    /// <summary>
    /// Instance fields carry the file list, the encoded entries and the temp folder from BeforeRun
    /// through ExecuteFunction to AfterRun, and most of them are rebuilt or overwritten on each
    /// run.
    /// </summary>
    public class ExportService : FunctionService
    {
        /// <summary>
        /// The service identifier
        /// </summary>
        public const string myFunctionModelId = "ExportService";

        /// <summary>
        /// The service identifier
        /// </summary>
        public const string serviceId = "ExportService";

        /// <summary>
        /// Appended to the kernel domain id to look up the FunctionsManagerBrick that shows every
        /// file and message dialog used here.
        /// </summary>
        private const string functionManagerBrickPath = "#FunctionModule#FunctionModule.DD.UserFunctions";
        /// <summary>
        /// Values of the downgraded-mode attribute that make EncodeTheDataToDownload use fixed
        /// Ethernet and ComOption paths instead of the ones from GetFilePathForEthernet.
        /// </summary>
        private const string _DRIVE_SUPR_CMPT_MODE = "DRIVE_SUP";
        private const string _DRIVE_LESS_CMPT_MODE = "DRIVE_LESS";
        /// <summary>
        /// Read from the root device's ExtraDataParametersManager by DowngradedCom; the path below
        /// it is read by DowngradedMode.
        /// </summary>
        private const string DOWNGRADEDCOMPATH = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedCom|ATB#value";
        /// <summary>
        /// Read through the root device's ParametersManager when communication is not downgraded: a
        /// value of "0" keeps EthernetEmb and drops EthernetEmbV2, and any other value does the
        /// reverse.
        /// </summary>
        private const string VGPPath = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_VGP";
        private const string DOWNGRADEDMODEPATH = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedMode|ATB#value";
        private const string FirmwareVersionPath = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_Firmware Version";
        private readonly FunctionsManagerBrick functionManager;
        /// <summary>
        /// Package path mapped to file bytes; cleared and refilled by EncodeTheDataToDownload and
        /// serialised by PrePareConfPackageFile.
        /// </summary>
        private Dictionary<string, byte[]> dictionaryOfFileNameAndData;
        /// <summary>
        /// Model file name without the .cfg suffix, mapped to the version string passed to
        /// GetFileContent; reloaded in BeforeRun and pruned by RemoveSafetyModuleTokenExists.
        /// </summary>
        private Dictionary<string, string> dictionaryOfFileNamesAndTheirVersion;
        /// <summary>
        /// File names, including .cfg, that go under the ConfCmn folders rather than into a
        /// per-configuration folder.
        /// </summary>
        private List<string> confCommonFiles;
        /// <summary>
        /// True when RAM parameter O1CT reads "ADV"; it decides whether ComOption.cfg is encoded
        /// and packed.
        /// </summary>
        private bool communicationCardExists;
        private readonly DeviceBrick deviceBrick;
        private IModel deviceParameterModel;
        private readonly IDtmParametersManagerPort _parametersManagerPort;
        private IDeviceBrick systemDeviceBrick;
        /// <summary>
        /// Temp folder for the current package, created in PrePareConfPackageFile and deleted in
        /// AfterRun.
        /// </summary>
        private string confPackageParentPath;
        /// <summary>
        /// Set by EncodeTheDataToDownload and used there to decide which extra configuration
        /// folders are added to the package.
        /// </summary>
        private FactorySettingsOptions.FactorySettingsMode mode;
        private bool IsCustomConf1Exists;
        private bool IsCustomConf2Exists;
        private bool IsCustomConf3Exists;
        private bool IsOemMode;

        /// <summary>
        /// The service func constructor
        /// </summary>
        public ExportService(IArchitectureElement serviceOwner)
            : base(ExportService.serviceId, ExportService.serviceId, serviceOwner)
        {
            // The owner must be a DeviceBrick; any other type makes this cast throw.
            this.deviceBrick = (DeviceBrick)serviceOwner;
            this.systemDeviceBrick = this.deviceBrick.GetRootDevice();
            // Stays null when the manager does not implement IDtmParametersManagerPort, and
            // BeforeRun then loads no model and no file list.
            this._parametersManagerPort = this.deviceBrick.ParametersManager as IDtmParametersManagerPort;
            // If this lookup yields null, ExecuteFunction exports nothing and SetMessage shows
            // nothing.
            this.functionManager = this.deviceBrick.Kernel.ElementsProvider.GetElement<FunctionsManagerBrick>(this.deviceBrick.Kernel.DomainId + ExportService.functionManagerBrickPath);
        }

        /// <summary>
        /// Key handed to GetFilePathForEthernet to place ComOption.cfg inside /Modules; a subclass
        /// may override it.
        /// </summary>
        protected virtual string EthernetOptionFilePath
        {
            get
            {
                return "Ethernet_Option_File_Path";
            }
        }

        /// <summary>
        /// Key handed to GetFilePathForEthernet to place EthernetEmb.cfg and EthernetEmbV2.cfg
        /// inside /Modules; a subclass may override it.
        /// </summary>
        protected virtual string EmbeddedFilePath
        {
            get
            {
                return "Ethernet_Embedded_File_Path";
            }
        }

        /// <summary>
        /// Returns null here, so PrePareConfPackageFile never runs minizip.exe unless a subclass
        /// returns hashes that the executable's checksum matches.
        /// </summary>
        protected virtual List<byte[]> PossibleExeHashKeys
        {
            get
            {
                return null;
            }
        }

        public override bool BeforeRun(params object[] arguments)
        {
            // The file list is reloaded on every run, so safety entries removed by
            // RemoveSafetyModuleTokenExists in an earlier run are listed again.
            if (this._parametersManagerPort != null)
            {
                this.deviceParameterModel = this._parametersManagerPort.GetModel("DeviceParameters");
                if (this.deviceParameterModel != null)
                {
                    this.dictionaryOfFileNamesAndTheirVersion = this.deviceParameterModel.GetSupportedFileDetails();
                }
            }

            // communicationCardExists changes only when RAM/O1CT/Value is found; if any level is
            // missing, the value from an earlier run is kept, which is false on the first run.
            if (this.deviceParameterModel != null)
            {
                var getConfiguration = this.deviceParameterModel.GetConfiguration("RAM");
                if (getConfiguration != null)
                {
                    var getParameter = getConfiguration.GetParameter("O1CT");
                    if (getParameter != null)
                    {
                        var getAttribute = getParameter.GetAttribute("Value");
                        if (getAttribute != null)
                        {
                            if (getAttribute.AsString() == "ADV")
                            {
                                this.communicationCardExists = true;
                            }
                            else
                            {
                                this.communicationCardExists = false;
                            }
                        }
                    }
                }
            }

            // Rebuilt on every run. EncodeTheDataToDownload and BeforeRun's callers rely on it,
            // and BuildConfigDependantFiles reads it too, so it must exist before ExecuteFunction
            // or those methods throw on a null list.
            this.confCommonFiles = new List<string>();
            this.confCommonFiles.Add("CfgCommonNotFactVar.cfg");
            this.confCommonFiles.Add("CfgCommonPrm.cfg");
            this.confCommonFiles.Add("CfgParametersProtectionVar.cfg");
            this.confCommonFiles.Add("CfgHmiConfigurationsNameVar.cfg");
            this.confCommonFiles.Add("CfgBaseNotFactVar.cfg");
            return base.BeforeRun(arguments);
        }

        /// <summary>
        /// Method called to execute the Export action.
        /// </summary>
        /// <returns>
        /// Returns 'true' if the function is executed OK, otherwise 
        /// 'false'.
        /// </returns>
        protected override bool ExecuteFunction()
        {
            // open custom file name dialog window.
            FileDialogSettings fileDialogSetting = new FileDialogSettings("SaveFileDialog", Environment.GetFolderPath(Environment.SpecialFolder.Desktop), Resource.Confpackage_FileName, Resource.Confpackage_Extension, false);

            // open file dialog to select download location folder and file name.
            if (this.functionManager != null)
            {
                // Only a result whose first element is 1 continues, with the edited settings in
                // the second element; otherwise the method returns true without exporting.
                object[] dialogReturn = this.functionManager.DisplayFileDialogBox(fileDialogSetting);
                if (dialogReturn != null && ((int)dialogReturn[0]) == 1)
                {
                    FileDialogSettings mySetting = (FileDialogSettings)dialogReturn[1];

                    // Conf.cfg only needs to be appended with extension. No Firmware version details
                    string ext = Path.GetExtension(mySetting.SelectedFile);
                    // A name with another extension gets .cfg appended, e.g. "conf.txt" becomes
                    // "conf.txt.cfg". A name with no extension, or one ending in .cfg in any case,
                    // is kept as is, and only the appended case is checked for an existing file.
                    if (!(string.IsNullOrEmpty(ext)) && !ext.Equals(".cfg", StringComparison.CurrentCultureIgnoreCase))
                    {
                        mySetting.SelectedFile = mySetting.SelectedFile + ".cfg";

                        // to check whether same name file exists.
                        if (File.Exists(mySetting.SelectedFile))
                        {
                            string warningMessage = string.Format(Resource.FileReplaceWarning, mySetting.SelectedFile + ".cfg", Environment.NewLine);

                            // Anything other than OK abandons the export, including resultNONE
                            // when there is no function manager; the method still returns true.
                            if (!this.SetMessage(warningMessage, MsgStyle.OKCancelWarning, MsgIco.informationIcon).Equals(MsgBt.resultOK))
                            {
                                return true;
                            }
                        }
                    }

                    var selectedFilePath = mySetting.SelectedFile;
                    // Pruning has to happen before encoding, because EncodeTheDataToDownload walks
                    // the same version dictionary to decide which files to fetch.
                    var ifSafetyModuleIsPresent = this.CheckIfSafetyModuleIsPresent();
                    this.RemoveSafetyModuleTokenExists(ifSafetyModuleIsPresent);
                    this.EncodeTheDataToDownload();
                    var response = this.PrePareConfPackageFile();

                    // A null or empty package means packaging failed; no file is written and no
                    // message is shown.
                    if (response != null && response.Length > 0)
                    {
                        try
                        {
                            File.WriteAllBytes(selectedFilePath, response);
                            this.SetMessage(Resource.CONFIG_EXPORT_SUCCESSFULLY, MsgStyle.MsgOk, MsgIco.iconInformation);
                        }
                        catch (Exception)
                        {
                            // A write failure is only reported to the user; the method returns
                            // true either way.
                            this.SetMessage(Resource.UNABLE_TO_EXPORT, MsgStyle.MsgOk, MsgIco.iconInformation);
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Reads the Drive_O3CT attribute of the current drive and returns two booleans: index 0 is
        /// true for "136" or "143", and index 1 is true for "142". A missing attribute or any
        /// exception leaves both false.
        /// </summary>
        private object[] CheckIfSafetyModuleIsPresent()
        {
            bool isSafetyCardPresent = false;
            bool isDriveOnlySafetyCardPresent = false;
            try
            {
                var attributeValue = this.systemDeviceBrick.ParametersManager.GetAttribute("MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_O3CT");
                if (attributeValue != null)
                {
                    var value = attributeValue.AsString();
                    isSafetyCardPresent = value == "136" || value == "143";
                    isDriveOnlySafetyCardPresent = value == "142";
                }
            }
            catch (Exception)
            {
            }

            return new object[] { isSafetyCardPresent, isDriveOnlySafetyCardPresent };
        }

        private void RemoveSafetyModuleTokenExists(object[] ifSafetyModuleIsPresent)
        {
            // Example: O3CT "142" gives { false, true }, so the first branch still removes both
            // safety files when both are listed. A null version dictionary throws inside the try,
            // and nothing is removed.
            if (ifSafetyModuleIsPresent != null && ifSafetyModuleIsPresent.Length > 1)
            {
                bool isSafetyCardPresent = (bool)ifSafetyModuleIsPresent[0];
                bool isDriveOnlySafetyCardPresent = (bool)ifSafetyModuleIsPresent[1];

                try
                {
                    // With no safety card, both safety files are dropped, but only when both are
                    // listed. Otherwise, if there is no drive-only card, just the configuration
                    // file is dropped.
                    if (!isSafetyCardPresent && this.dictionaryOfFileNamesAndTheirVersion.ContainsKey("CfgSafetyConfigurationVar") &&
                          this.dictionaryOfFileNamesAndTheirVersion.ContainsKey("CfgSafetyCustomVar"))
                    {
                        this.dictionaryOfFileNamesAndTheirVersion.Remove("CfgSafetyConfigurationVar");
                        this.dictionaryOfFileNamesAndTheirVersion.Remove("CfgSafetyCustomVar");
                    }
                    else if (!isDriveOnlySafetyCardPresent && this.dictionaryOfFileNamesAndTheirVersion.ContainsKey("CfgSafetyCustomVar"))
                    {
                        this.dictionaryOfFileNamesAndTheirVersion.Remove("CfgSafetyConfigurationVar");
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// This method sets the message either in the Message BOX or in the Label.
        /// </summary>
        /// <param name="message"><see cref="string"/> type of variable holds the message to be displayed.</param>
        ///  <param name="msgStyle">The MSG style.</param>
        ///  <param name="msgIco">The MSG ico.</param>
        private MsgBt SetMessage(string message, MsgStyle msgStyle, MsgIco msgIco)
        {
            // Returned unchanged when there is no function manager, so callers then see neither OK
            // nor Cancel.
            MsgBt msgButton = MsgBt.resultNONE;
            // Resource.Culture is set on the resource class itself, so the UI culture also applies
            // to the title lookup below and to later resource reads.
            CultureInfo cultureInfo = this.kernel.ServicesManager.GetUICulture();
            if (cultureInfo != null)
            {
                Resource.Culture = cultureInfo;
            }

            MsgConf messageConfig = new MsgConf();
            messageConfig.defaultResultButton = MsgBt.resultCancel;
            messageConfig.buttonsList = msgStyle;
            messageConfig.iconType = msgIco;
            messageConfig.title = Resource.TITLE_EXPORT_CONFIGURATION;
            if (this.functionManager != null)
            {
                msgButton = this.functionManager.DisplayMessageDialogBox(messageConfig, new List<string> { message });
            }

            return msgButton;
        }

        /// <summary>
        /// Called after executing an action.
        /// </summary>
        /// <param name="arguments">Arguments used when the function is run.</param>
        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            // Deletes the temp folder left by the last PrePareConfPackageFile call; a null path,
            // when no package was attempted, is ignored.
            this.RemoveConfPackageFolder(this.confPackageParentPath);
            return base.AfterRun(interupted, arguments);
        }

        /// <summary>
        /// Returns the DowngradedCom flag from the root device's extra data, or false when there is
        /// no root device.
        /// </summary>
        private bool DowngradedCom()
        {
            var dcs = false;
            if (this.systemDeviceBrick != null)
            {
                dcs = (this.systemDeviceBrick.ExtraDataParametersManager.GetElement(ExportService.DOWNGRADEDCOMPATH) as IAttribute).AsBoolean();
            }

            return dcs;
        }

        /// <summary>
        /// Returns the DowngradedMode string, which is compared against DRIVE_LESS and DRIVE_SUP;
        /// it is empty when there is no root device.
        /// </summary>
        private string DowngradedMode()
        {
            string mode = string.Empty;
            if (this.systemDeviceBrick != null)
            {
                mode = (this.systemDeviceBrick.ExtraDataParametersManager.GetElement(ExportService.DOWNGRADEDMODEPATH) as IAttribute).AsString();
            }

            return mode;
        }

        /// <summary>
        /// Maps every listed model file to its path inside the package, fetches its bytes, then
        /// adds the fixed entries. Common files go to /Custom/ConfCmn/, PrdConfigPackCompat.cfg
        /// keeps its bare name, Ethernet and ComOption files go under /Modules, and all other files
        /// go to /Custom/Conf0/.
        /// </summary>
        private void EncodeTheDataToDownload()
        {
            // Written as the second of the two bytes in every Consistent.log entry.
            var cgtyToken = (byte)15;

            // The dictionary is cleared rather than reused as is, so that entries from an earlier
            // run stay out of this package.
            if (this.dictionaryOfFileNameAndData == null)
            {
                this.dictionaryOfFileNameAndData = new Dictionary<string, byte[]>();
            }
            else
            {
                this.dictionaryOfFileNameAndData.Clear();
            }

            DriveFunctionsUtility driveFunctions = new DriveFunctionsUtility();
            // The mode and the three custom-configuration flags decide which extra folders are
            // built after the main pass.
            this.mode = driveFunctions.GetFactorySettingsModeFromCgty(this.deviceBrick);
            this.IsCustomConf1Exists = driveFunctions.ReadDeviceStateParamOffline(this.deviceBrick, "CusConf1Value");
            this.IsCustomConf2Exists = driveFunctions.ReadDeviceStateParamOffline(this.deviceBrick, "CusConf2Value");
            this.IsCustomConf3Exists = driveFunctions.ReadDeviceStateParamOffline(this.deviceBrick, "CusConf3Value");

            this.IsOemMode = this.mode == FactorySettingsOptions.FactorySettingsMode.OEM;

            // With no file list, nothing is added at all, not even Consistent.log or MANIFEST.MF.
            if (this.dictionaryOfFileNamesAndTheirVersion != null)
            {
                foreach (var entry in this.dictionaryOfFileNamesAndTheirVersion)
                {
                    string modelFileName = entry.Key + ".cfg";
                    string modelFileChecksum = entry.Value;
                    // The format name is the key without .cfg; the downgraded branches below may
                    // replace it while keeping this entry's version string.
                    string modelFileFormat = entry.Key;

                    if (this.confCommonFiles.Contains(modelFileName))
                    {
                        modelFileName = "/Custom/ConfCmn/" + modelFileName;
                    }
                    else
                    {
                        // EthernetEmb.cfg and EthernetEmbV2.cfg both map to the same /Modules
                        // path, so at most one is stored. The VGP check skips the unwanted one;
                        // otherwise the ContainsKey test below keeps whichever is enumerated
                        // first.
                        if (modelFileName.Equals("EthernetEmb.cfg") || modelFileName.Equals("EthernetEmbV2.cfg"))
                        {
                            string filePath = driveFunctions.GetFilePathForEthernet(this.deviceBrick, this.EmbeddedFilePath);
                            modelFileName = "/Modules" + filePath;

                            if (!this.DowngradedCom())
                            {
                                var vgp = this.systemDeviceBrick.ParametersManager.GetAttribute(ExportService.VGPPath);

                                if (vgp != null)
                                {
                                    // Example: VGP "0" skips EthernetEmbV2 and VGP "1" skips
                                    // EthernetEmb. A null VGP skips neither.
                                    if (vgp.AsString().Equals("0"))
                                    {
                                        if (modelFileFormat.Equals("EthernetEmbV2"))
                                        {
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        if (modelFileFormat.Equals("EthernetEmb"))
                                        {
                                            continue;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // In downgraded communication the mode fixes both path and format.
                                // DRIVE_LESS gives "/Modules//EthernetEmb.cfg" with format
                                // EthernetEmb. DRIVE_SUP gives
                                // "/Modules//Conf/1/BAS/IPCL/Config.eth" with format
                                // EthernetEmbV2. Any other mode keeps the path from
                                // GetFilePathForEthernet.
                                switch (this.DowngradedMode())
                                {
                                    case ExportService._DRIVE_LESS_CMPT_MODE:
                                        filePath = "/" + "EthernetEmb.cfg";
                                        modelFileName = "/Modules" + "/" + filePath;
                                        modelFileFormat = "EthernetEmb";
                                        break;

                                    case ExportService._DRIVE_SUPR_CMPT_MODE:
                                        filePath = "/Conf/1/BAS/IPCL/Config.eth";
                                        modelFileName = "/Modules" + "/" + filePath;
                                        modelFileFormat = "EthernetEmbV2";
                                        break;
                                }
                            }
                        }
                        else if (modelFileName.Equals("ComOption.cfg"))
                        {
                            // ComOption.cfg is skipped unless BeforeRun found the communication
                            // card.
                            if (!modelFileName.Equals("ComOption.cfg") || this.communicationCardExists)
                            {
                                string filePath = driveFunctions.GetFilePathForEthernet(this.deviceBrick, this.EthernetOptionFilePath);
                                modelFileName = "/Modules/" + filePath;

                                // Downgraded mode again replaces the path: DRIVE_LESS gives
                                // "/Modules//ComOption.cfg" and DRIVE_SUP gives
                                // "/Modules//Conf/A/ADV/IPCL/Config.eth". The format stays
                                // ComOption.
                                if (this.DowngradedCom())
                                {
                                    switch (this.DowngradedMode())
                                    {
                                        case ExportService._DRIVE_LESS_CMPT_MODE:
                                            filePath = "/" + "ComOption.cfg";
                                            modelFileName = "/Modules" + "/" + filePath;
                                            break;

                                        case ExportService._DRIVE_SUPR_CMPT_MODE:
                                            filePath = "/Conf/A/ADV/IPCL/Config.eth";
                                            modelFileName = "/Modules" + "/" + filePath;
                                            break;
                                    }
                                }
                            }
                            else
                            {
                                continue;
                            }
                        }
                        else
                        {
                            // PrdConfigPackCompat.cfg keeps its bare name, which
                            // PrePareConfPackageFile matches in order to also write it as a
                            // separate file.
                            if (!modelFileName.Equals("PrdConfigPackCompat.cfg"))
                            {
                                modelFileName = "/Custom/Conf0/" + modelFileName;
                            }
                        }
                    }

                    // The first file mapped to a path wins; when GetFileContent returns null, that
                    // path is simply left out.
                    if (!this.dictionaryOfFileNameAndData.ContainsKey(modelFileName))
                    {
                        var file = this.deviceParameterModel.GetFileContent(modelFileFormat, modelFileChecksum, string.Empty);
                        if (file != null)
                        {
                            this.dictionaryOfFileNameAndData.Add(modelFileName, file);
                        }
                    }
                }

                // Every Consistent.log entry shares this one two-byte array.
                var token = new byte[] { 0x00, cgtyToken };
                this.dictionaryOfFileNameAndData.Add("/Custom/Conf0/Consistent.log", token);

                // Each custom configuration that exists gets its own copy of the per-configuration
                // files plus a Consistent.log.
                if (this.IsCustomConf1Exists)
                {
                    this.BuildConfigDependantFiles("/Custom/Conf1/");
                    this.dictionaryOfFileNameAndData.Add("/Custom/Conf1/Consistent.log", token);
                }

                if (this.IsCustomConf2Exists)
                {
                    this.BuildConfigDependantFiles("/Custom/Conf2/");
                    this.dictionaryOfFileNameAndData.Add("/Custom/Conf2/Consistent.log", token);
                }

                if (this.IsCustomConf3Exists)
                {
                    this.BuildConfigDependantFiles("/Custom/Conf3/");
                    this.dictionaryOfFileNameAndData.Add("/Custom/Conf3/Consistent.log", token);
                }

                // OEM mode adds an /OEM/Conf0/ folder, with its common files under /OEM/ConfCmn/.
                // The fixed /Common/CfgBaseNotFactVar.cfg content differs between OEM and the
                // other modes.
                if (this.IsOemMode)
                {
                    this.BuildConfigDependantFiles("/OEM/Conf0/");
                    this.dictionaryOfFileNameAndData.Add("/OEM/Conf0/Consistent.log", token);
                    this.dictionaryOfFileNameAndData.Add("/Common/CfgBaseNotFactVar.cfg", new byte[] { 0x00, 0x01, 0x07, 0x10, 0x00, 0x03, 0x00, 0x01, 0x0a, 0x12, 0xb6, 0xd9, 0xc1 });
                }
                else
                {
                    this.dictionaryOfFileNameAndData.Add("/Common/CfgBaseNotFactVar.cfg", new byte[] { 0x00, 0x01, 0x07, 0x10, 0x00, 0x03, 0x00, 0x01, 0x00, 0x3d, 0x3c, 0x0f, 0x17 });
                }

                // The manifest comes from the resources; PrePareConfPackageFile writes it both as
                // a separate file and into Conf.pck.
                var manifestData = Resource.MANIFEST;
                this.dictionaryOfFileNameAndData.Add("MANIFEST.MF", manifestData);
            }
        }

        /// <summary>
        /// Adds the per-configuration files under confName, e.g. key "X" becomes
        /// "/Custom/Conf1/X.cfg". PrdConfigPackCompat, ComOption, the Ethernet files and common
        /// files are skipped, except that for an OEM folder, common files other than
        /// CfgBaseNotFactVar.cfg go to /OEM/ConfCmn/.
        /// </summary>
        private void BuildConfigDependantFiles(string confName)
        {
            foreach (var entry in this.dictionaryOfFileNamesAndTheirVersion)
            {
                string modelFileName = entry.Key + ".cfg";
                string modelFileChecksum = entry.Value;

                if (modelFileName.Equals("PrdConfigPackCompat.cfg") || modelFileName.Equals("ComOption.cfg") || modelFileName.Equals("EthernetEmbV2.cfg") ||
                    modelFileName.Equals("EthernetEmb.cfg") || this.confCommonFiles.Contains(modelFileName))
                {
                    if (this.confCommonFiles.Contains(modelFileName) && !modelFileName.Equals("CfgBaseNotFactVar.cfg")
                        && confName.Contains("OEM"))
                    {
                        modelFileName = "/OEM/ConfCmn/" + modelFileName;
                    }
                    else
                    {
                        continue;
                    }
                }
                else
                {
                    modelFileName = confName + modelFileName;
                }

                if (!this.dictionaryOfFileNameAndData.ContainsKey(modelFileName))
                {
                    // Unlike the main pass, this passes the target path as the third argument of
                    // GetFileContent; paths that already exist are not fetched again.
                    var file = this.deviceParameterModel.GetFileContent(entry.Key, modelFileChecksum, modelFileName);
                    if (file != null)
                    {
                        this.dictionaryOfFileNameAndData.Add(modelFileName, file);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the bytes of the zipped package, or null when the kernel, the checksum check,
        /// the temp folder, minizip or the final read fails; every exception is swallowed.
        /// </summary>
        private byte[] PrePareConfPackageFile()
        {
            byte[] configurationPakageData = null;
            bool configPackageFileFormat = false;
            string minizipPath = null;
            bool isSuccessful = false;
            try
            {
                if (this.kernel != null)
                {
                    var dtmDllFolderPath = this.kernel.GetFullAbsoluteBinPath(string.Empty);
                    string filePath = Path.Combine(dtmDllFolderPath, "minizip.exe");
                    if (!string.IsNullOrEmpty(filePath))
                    {
                        // With no hashes to check, minizip.exe is never run and the result stays
                        // null.
                        if (this.PossibleExeHashKeys != null)
                        {
                            DllCheckSumManager.ValidateDllCheckSum hashvalue = new ValidateDllCheckSum();
                            if (hashvalue.ValidateChecksum(filePath, this.PossibleExeHashKeys))
                            {
                                try
                                {
                                    // A new GUID folder under the temp path separates each run;
                                    // deleting any existing one first ensures it starts empty.
                                    this.confPackageParentPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
                                    if (Directory.Exists(this.confPackageParentPath))
                                    {
                                        Directory.Delete(this.confPackageParentPath, true);
                                    }

                                    Directory.CreateDirectory(this.confPackageParentPath);

                                    minizipPath = Path.Combine(dtmDllFolderPath, "minizip.exe");
                                }
                                catch (Exception exception)
                                {
                                    // A folder error is reported as critical and skips the rest of
                                    // the packaging.
                                    configPackageFileFormat = true;
                                    this.kernel.ServicesManager.NotifyError(ErrorLevel.Critical, Resource.Error_Opening_the_file + exception.Message.Substring(4, 63) + Resource.Retry_to_try_again_or_Cancel);
                                }

                                if (!configPackageFileFormat && this.confPackageParentPath != null)
                                {
                                    // minizip gets -1, -9 and -j, where -j stores entries without
                                    // their folder paths. The first quoted path is the archive
                                    // ConfPackage.cfg, and the other three are the files put into
                                    // it.
                                    var localConfigFile = Path.Combine(this.confPackageParentPath, "ConfPackage.cfg");
                                    var localPrdConfigPackCompatFile = Path.Combine(this.confPackageParentPath, "PrdConfigPackCompat.cfg");
                                    var localManifestFile = Path.Combine(this.confPackageParentPath, "MANIFEST.MF");
                                    var localConfPackageFile = Path.Combine(this.confPackageParentPath, "Conf.pck");
                                    var arguments = new StringBuilder();
                                    arguments.AppendFormat("-1 ");
                                    arguments.AppendFormat("-9 ");
                                    arguments.AppendFormat("-j ");
                                    arguments.AppendFormat("\"");
                                    arguments.AppendFormat(localConfigFile);
                                    arguments.AppendFormat("\" ");
                                    arguments.AppendFormat("\"");
                                    arguments.AppendFormat(localPrdConfigPackCompatFile);
                                    arguments.AppendFormat("\" ");
                                    arguments.AppendFormat("\"");
                                    arguments.AppendFormat(localManifestFile);
                                    arguments.AppendFormat("\" ");
                                    arguments.AppendFormat("\"");
                                    arguments.AppendFormat(localConfPackageFile);
                                    arguments.AppendFormat("\" ");

                                    var fileBytes = new List<byte>();

                                    // write to zip bundle file.
                                    foreach (var entry in this.dictionaryOfFileNameAndData)
                                    {
                                        // Entries whose path contains ComOption.cfg are left out
                                        // unless the communication card was found.
                                        if (!entry.Key.Contains("ComOption.cfg") || this.communicationCardExists)
                                        {
                                            var persistedFilePath = entry.Key;
                                            // PrdConfigPackCompat.cfg and MANIFEST.MF are also
                                            // written as separate files in the temp folder for
                                            // minizip, and they get a leading slash inside
                                            // Conf.pck.
                                            if (entry.Key == "PrdConfigPackCompat.cfg")
                                            {
                                                using (var prdCompStream = File.Create(Path.Combine(this.confPackageParentPath, entry.Key), entry.Value.Length))
                                                {
                                                    prdCompStream.Write(entry.Value, 0, entry.Value.Length);
                                                }

                                                persistedFilePath = "/" + persistedFilePath;
                                            }

                                            if (entry.Key == "MANIFEST.MF")
                                            {
                                                using (var manifestStream = File.Create(Path.Combine(this.confPackageParentPath, entry.Key), entry.Value.Length))
                                                {
                                                    manifestStream.Write(entry.Value, 0, entry.Value.Length);
                                                }

                                                persistedFilePath = "/" + persistedFilePath;
                                            }

                                            // Each record holds one byte for the path length, the
                                            // ASCII path with a terminating NUL, four bytes for
                                            // the data length, then the data. Example:
                                            // "/Custom/Conf0/Consistent.log" has 28 characters, so
                                            // the length byte is 29 and the size bytes are 00 00
                                            // 00 02 on a little-endian machine, where
                                            // Array.Reverse turns BitConverter's order into
                                            // big-endian. The byte cast keeps only the low 8 bits
                                            // of the length.
                                            persistedFilePath = persistedFilePath + "\0";
                                            byte[] filePathArray = Encoding.ASCII.GetBytes(persistedFilePath);
                                            var size = BitConverter.GetBytes(entry.Value.Length);
                                            Array.Reverse(size);

                                            fileBytes.Add((byte)filePathArray.Length);
                                            fileBytes.AddRange(filePathArray);
                                            fileBytes.AddRange(size);
                                            fileBytes.AddRange(entry.Value);
                                        }
                                    }

                                    // Conf.pck holds every record in the dictionary's enumeration
                                    // order, and it is the fourth file handed to minizip.
                                    using (var confPackageStream = File.Create(Path.Combine(this.confPackageParentPath, "Conf.pck"), fileBytes.Count))
                                    {
                                        confPackageStream.Write(fileBytes.ToArray(), 0, fileBytes.Count);
                                    }

                                    var args = arguments.ToString().Trim();
                                    ProcessStartInfo minizipStartInfo = new ProcessStartInfo(minizipPath, args);
                                    minizipStartInfo.CreateNoWindow = true;
                                    minizipStartInfo.RedirectStandardOutput = true;
                                    minizipStartInfo.RedirectStandardError = true;
                                    minizipStartInfo.RedirectStandardInput = true;
                                    minizipStartInfo.UseShellExecute = false;
                                    minizipStartInfo.WorkingDirectory = this.confPackageParentPath;

                                    var process = new Process
                                    {
                                        StartInfo = minizipStartInfo
                                    };

                                    // The empty handlers, together with BeginErrorReadLine and
                                    // BeginOutputReadLine, keep the redirected streams drained so
                                    // minizip cannot block on a full pipe.
                                    process.ErrorDataReceived += this.process_ErrorDataReceived;
                                    process.OutputDataReceived += this.process_OutputDataReceived;
                                    // The archive must not exist beforehand, so any bytes read
                                    // below come from this minizip run.
                                    if (File.Exists(localConfigFile))
                                    {
                                        File.Delete(localConfigFile);
                                    }

                                    try
                                    {
                                        process.Start();
                                        process.BeginErrorReadLine();
                                        process.BeginOutputReadLine();
                                    }
                                    catch (Exception)
                                    {
                                        isSuccessful = false;
                                    }

                                    // Polls every 5 ms until minizip exits. If Start threw,
                                    // reading HasExited throws and the outer catch returns null.
                                    do
                                    {
                                        process.WaitForExit(5);
                                    }
                                    while (!process.HasExited);

                                    Trace.WriteLine("FMP : minizip.exe process has exited ? = {0}", process.HasExited.ToString());
                                    if (process.HasExited)
                                    {
                                        // Only exit code 0 counts as success; any other code
                                        // leaves isSuccessful false.
                                        if (process.ExitCode == 0)
                                        {
                                            isSuccessful = true;
                                        }
                                        else if (process.ExitCode == -1)
                                        {
                                            isSuccessful = false;
                                        }
                                    }

                                    if (isSuccessful)
                                    {
                                        configurationPakageData = File.ReadAllBytes(localConfigFile);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return configurationPakageData;
        }

        /// <summary>
        /// Deletes the temp folder recursively and ignores any failure, so a locked file leaves the
        /// folder behind without affecting the result.
        /// </summary>
        private void RemoveConfPackageFolder(string confPackageParentPath)
        {
            if (confPackageParentPath != null)
            {
                try
                {
                    if (Directory.Exists(confPackageParentPath))
                    {
                        Directory.Delete(confPackageParentPath, true);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private void process_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
        }

        private void process_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
        }
    }
}
