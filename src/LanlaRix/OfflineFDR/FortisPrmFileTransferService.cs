/*
 * Builds the body of an offline parameter (.prm) file for a drive. It reads which configuration
 * files the device model supports and maps each one to a path inside a package. It collects their
 * bytes, writes them into a length-prefixed Conf.pck container in a new temporary folder, and
 * archives that folder's files with minizip. PreparePrmFileBody runs the steps in order:
 * BeforeExecute resolves the root device, the model and the supported-file list; safety entries
 * are dropped when no safety module is found; EncodeTheDataToDownload fills the name-to-bytes
 * dictionary; PrePareConfPackageFile turns it into the returned bytes. The steps share state only
 * through fields, so they must run in that order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ArchitectureLayer.Architecture;
using CommonDtmShared.Common;
using CommonDtmShared.FactorySettings;
using CommonDtmFunctions.OfflineFdrTransfer;
using CommonDtmShared;
using CommonParameterTemplates;
using CommonParametersManager;
using RENLAVO.SysDev.Architecture;
using DllCheckSumManager;
using FortisChecksumManager;
using LanlaRix;
using BriraTix.Identification;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;


namespace LanlaRix.OfflineFDR
{
    /// <summary>
    /// FortisPrmFileTransferService Class used to prepare .prm file and save the same.
    /// </summary>
    public class FortisPrmFileTransferService : PrmFileTransferService
    {
        /// <summary>
        /// Set in BeforeExecute only when the RAM O1CT value reads "ADV". It gates ComOption.cfg
        /// and the ADV security policy entry, and it keeps its value on later runs because it is
        /// only recomputed while the supported-file list is still null.
        /// </summary>
        private bool communicationCardExists;
        /// <summary>
        /// Package contents keyed by the entry path inside the package. Emptied at the start of
        /// each EncodeTheDataToDownload run and enumerated when Conf.pck is written.
        /// </summary>
        private Dictionary<string, byte[]> _dictionaryOfFileNameAndData;
        /// <summary>
        /// Maps each supported file name (without ".cfg") to its version, as returned by
        /// GetSupportedFileDetails. It is loaded once per instance, and the safety keys removed
        /// from it stay removed on later runs.
        /// </summary>
        private Dictionary<string, string> dictionaryOfFileNamesAndTheirVersion;
        /// <summary>
        /// The preset file is passed to minizip only when the model has a group with this name.
        /// </summary>
        private const string presetGroupName = "PresetParameterGroup";
        /// <summary>
        /// Package name for the PresetDataFileEncoder entry. It stays at the package root instead
        /// of going under /Custom/Conf0/.
        /// </summary>
        private const string confPresetIni = "ConfPreset.ini";
        /// <summary>
        /// This key and CFGSAFETYCUSTOM are removed from the supported list when
        /// CheckIfSafetyModuleIsPresent returns false. When they stay, they are mapped to fixed
        /// /Modules/Conf/C/SFTY/ paths.
        /// </summary>
        private const string CFGSAFETYCONFIGURATION = "CfgSafetyConfigurationVar";
        private const string CFGSAFETYCUSTOM = "CfgSafetyCustomVar";
        /// <summary>
        /// The "DeviceParameters" model of the connected brick. It supplies file contents and the
        /// RAM values (O1CT, VGP) used to choose files.
        /// </summary>
        private IModel deviceParameterModel;
        /// <summary>
        /// Top of the ParentDevice chain above the connected brick. The O3CT, VGP, CAL and
        /// downgraded-communication attributes are read from it, not from the connected brick.
        /// </summary>
        private IDeviceBrick systemDeviceBrick;
        /// <summary>
        /// Supported files that go to a shared ConfCmn folder instead of a per-configuration
        /// folder. BeforeExecute rebuilds the list on every run.
        /// </summary>
        List<string> confCommonFiles;
        /// <summary>
        /// Set on each run from the factory settings mode; when true, the OEM folder is added.
        /// </summary>
        bool isOemmode;

        #region Constants
        /// <summary>
        /// Read by CheckIfSafetyModuleIsPresent through the root device's parameters manager.
        /// </summary>
        private const string O3CTParamterPath = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_O3CT";
        /// <summary>
        /// Read by DowngradedCom from the root device's extra-data manager, not the regular
        /// parameters manager.
        /// </summary>
        private const string DOWNGRADEDCOMPATH = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedCom|ATB#value";
        /// <summary>
        /// Its value compared with "0", together with IsShadowDrive, decides which of EthernetEmb
        /// and EthernetEmbV2 is packaged.
        /// </summary>
        private const string VGPPath = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_VGP";
        private const string DOWNGRADEDMODEPATH = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedMode|ATB#value";
        /// <summary>
        /// Compared with the RAM VGP value for the Profinet policy path. For example, 18 selects
        /// /Security/C/PNT/IOC/, while 19 or more selects /Security/A/PNT/IOC/.
        /// </summary>
        private const int ProfinetSecuritySupportFirmwareValue = 19;
        #endregion

        /// <summary>
        /// Initalizes the class.
        /// </summary>
        /// <param name="serviceOwner">Service owner object.</param>
        public FortisPrmFileTransferService(IArchitectureElement serviceOwner)
            : base(serviceOwner)
        {
        }

        /// <summary>
        ///  Function to remove the Safety Modules CFG files from the dictionary of files to be encoded 
        ///  if the corresponding module is not present
        /// </summary>
        private void RemoveSafetyModuleTokenExists()
        {
            // Both keys are removed together when either one is present. Removing a key that is
            // absent does nothing.
            if (dictionaryOfFileNamesAndTheirVersion.ContainsKey(CFGSAFETYCONFIGURATION) || dictionaryOfFileNamesAndTheirVersion.ContainsKey(CFGSAFETYCUSTOM))
            {
                dictionaryOfFileNamesAndTheirVersion.Remove(CFGSAFETYCONFIGURATION);
                dictionaryOfFileNamesAndTheirVersion.Remove(CFGSAFETYCUSTOM);
            }
        }

        /// <summary>
        /// Function to check if the safety module is present/not
        /// </summary>
        /// <returns>true, if safety module present. false, if safety module not present</returns>
        private bool CheckIfSafetyModuleIsPresent()
        {
            // Read from the root device, so a module brick reports the safety state of its owning
            // drive.
            IAttribute O3CTAttribute = this.systemDeviceBrick.ParametersManager.GetAttribute(O3CTParamterPath);
            if (O3CTAttribute != null)
            {
                // Only the exact strings "136" and "143" count as a safety module. A missing
                // attribute or any other value returns false, and the safety files are then
                // removed.
                if (O3CTAttribute.AsString().Equals("136") || O3CTAttribute.AsString().Equals("143"))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// returns the owning drive of the module brick
        /// </summary>
        private IDeviceBrick GetRootDevice(IDeviceBrick deviceBrick)
        {
            // The walk stops at a brick with no parent, or at one that is its own parent, so a
            // self-reference cannot loop forever. Example: module brick, then its drive whose
            // ParentDevice is null; the drive is returned.
            IDeviceBrick RootDeviceBrick = deviceBrick;
            while (RootDeviceBrick.ParentDevice != null && RootDeviceBrick.ParentDevice != RootDeviceBrick)
            {
                RootDeviceBrick = RootDeviceBrick.ParentDevice;
            }
            return RootDeviceBrick;
        }

        /// <summary>
        /// Prepares the device model, the supported files and the common configuration files
        /// </summary>
        private void BeforeExecute()
        {
            // With no connected brick, the root device, model and card flag keep whatever earlier
            // runs set. The common-file list is still rebuilt below.
            if (this._deviceBrick != null)
            {
                systemDeviceBrick = GetRootDevice(this._deviceBrick); // to get the parent of the device being connected
                IDtmParametersManagerPort dtmParamManagerPort = this._deviceBrick.ParametersManager as IDtmParametersManagerPort;
                // The model, the supported list and the card flag are loaded only on the first run
                // that finds a DTM parameters port. Later runs reuse them.
                if (dtmParamManagerPort != null && this.dictionaryOfFileNamesAndTheirVersion == null)
                {
                    deviceParameterModel = dtmParamManagerPort.GetModel("DeviceParameters");
                    if (deviceParameterModel != null)
                    {
                        dictionaryOfFileNamesAndTheirVersion = deviceParameterModel.GetSupportedFileDetails();
                        // Any missing level in this chain yields null, which leaves
                        // communicationCardExists false.
                        IExtendedAttribute optionCardAttr = deviceParameterModel.GetConfiguration("RAM")?.GetParameter("O1CT")?.GetAttribute("Value");
                        communicationCardExists = false;
                        if (optionCardAttr != null && optionCardAttr.AsString() == "ADV")
                        {
                            communicationCardExists = true;
                        }
                    }
                }
            }
            // Rebuilt on every run, so EncodeTheDataToDownload and BuildConfigDependantFiles test
            // the same five names.
            this.confCommonFiles = new List<string>();
            this.confCommonFiles.Add("CfgCommonNotFactVar.cfg");
            this.confCommonFiles.Add("CfgCommonPrm.cfg");
            this.confCommonFiles.Add("CfgParametersProtectionVar.cfg");
            this.confCommonFiles.Add("CfgHmiConfigurationsNameVar.cfg");
            this.confCommonFiles.Add("CfgBaseNotFactVar.cfg");
        }

        /// <summary>
        /// Function to encode the data
        /// </summary>
        private void EncodeTheDataToDownload()
        {
            // Written as the second byte of every Consistent.log entry added below.
            byte valueOfVersionOfPackageFile = 0x0F;
            // A reused dictionary is emptied so entries from a previous run are not packaged
            // again. The Add calls below would otherwise throw on a duplicate key.
            if (this._dictionaryOfFileNameAndData == null)
            {
                this._dictionaryOfFileNameAndData = new Dictionary<string, byte[]>();
            }
            else
            {
                this._dictionaryOfFileNameAndData.Clear();
            }

            DriveFunctionsUtility driveFunctionUtility = new DriveFunctionsUtility();
            // The mode and the three customer-configuration flags are read offline from the
            // connected brick. Each flag that is true adds a Conf1, Conf2 or Conf3 folder.
            FactorySettingsOptions.FactorySettingsMode factorySettingsMode = driveFunctionUtility.GetFactorySettingsModeFromCgty(this._deviceBrick);
            bool isCustomerConfigOne = driveFunctionUtility.ReadDeviceStateParamOffline(this._deviceBrick, "CusConf1Value");
            bool isCustomerConfigTwo = driveFunctionUtility.ReadDeviceStateParamOffline(this._deviceBrick, "CusConf2Value");
            bool isCustomerConfigThree = driveFunctionUtility.ReadDeviceStateParamOffline(this._deviceBrick, "CusConf3Value");

            // Stored in the field. OEM mode adds the /OEM/Conf0/ files and selects the OEM bytes
            // for /Common/CfgBaseNotFactVar.cfg.
            isOemmode = factorySettingsMode == FactorySettingsOptions.FactorySettingsMode.OEM;
            // Without a supported-file list, no entry is added, including Consistent.log and
            // MANIFEST.MF. PrePareConfPackageFile then packages an empty Conf.pck.
            if (this.dictionaryOfFileNamesAndTheirVersion != null)
            {
                //Encode all data to be encoded to MiniZip ready format
                foreach (KeyValuePair<string, string> supportedFileAndVersion in this.dictionaryOfFileNamesAndTheirVersion)
                {
                    // Default name is the key plus ".cfg". For example, "CfgCommonPrm" becomes
                    // "CfgCommonPrm.cfg", which matches confCommonFiles and becomes
                    // "/Custom/ConfCmn/CfgCommonPrm.cfg".
                    string completeFileName = supportedFileAndVersion.Key + ".cfg";
                    string version = supportedFileAndVersion.Value;
                    string fileName = supportedFileAndVersion.Key;

                    // The preset entry is renamed to ConfPreset.ini. The final else-if excludes
                    // that name, so it gets no folder prefix.
                    if (supportedFileAndVersion.Key.Equals("PresetDataFileEncoder"))
                    {
                        completeFileName = confPresetIni;
                        version = supportedFileAndVersion.Value;
                        fileName = supportedFileAndVersion.Key;
                    }
                    // In this else-if chain, the first matching name sets the path. A continue
                    // drops the entry entirely, and names matching nothing get /Custom/Conf0/.
                    if (confCommonFiles.Contains(completeFileName))
                    {
                        completeFileName = "/Custom/ConfCmn/" + completeFileName;

                    }
                    else if (completeFileName.Equals("EthernetEmb.cfg") || completeFileName.Equals("EthernetEmbV2.cfg"))
                    {
                        // Both Ethernet variants map to the same /Modules path from the utility,
                        // so at most one of them ends up in the package.
                        string filePath = driveFunctionUtility.GetFilePathForEthernet(this._deviceBrick, "Ethernet_Embedded_File_Path");
                        completeFileName = "/Modules" + filePath;
                        IAttribute VGPAttribute = systemDeviceBrick.ParametersManager.GetAttribute(VGPPath);
                        // In normal communication, VGP "0" on a non-shadow drive skips
                        // EthernetEmbV2; any other VGP value skips EthernetEmb. With no VGP
                        // attribute neither is skipped, and the ContainsKey check keeps whichever
                        // is met first.
                        if (!this.DowngradedCom())
                        {

                            if (VGPAttribute != null)
                            {

                                if (VGPAttribute.AsString().Equals("0") && !IsShadowDrive())
                                {
                                    if (fileName.Equals("EthernetEmbV2"))
                                    {
                                        continue;
                                    }
                                }
                                else
                                {
                                    if (fileName.Equals("EthernetEmb"))
                                    {
                                        continue;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A missing VGPAttribute selects EthernetEmbV2 in this branch.
                            if (VGPAttribute != null && VGPAttribute.AsString().Equals("0") && !IsShadowDrive())
                            {
                                // In downgraded communication, both keys pass, but fileName is
                                // forced to one variant. The first key met loads that variant's
                                // content, and the second is dropped by the ContainsKey check.
                                fileName = "EthernetEmb";
                            }
                            else
                            {
                                fileName = "EthernetEmbV2";
                            }
                        }
                    }

                    else if (completeFileName.Equals("ComOption.cfg"))
                    {
                        // Without the "ADV" option card, ComOption.cfg is left out of the package.
                        if (completeFileName.Equals("ComOption.cfg") && !communicationCardExists)
                        {
                            continue;
                        }
                        string filePath = driveFunctionUtility.GetFilePathForEthernet(this._deviceBrick, "Ethernet_Option_File_Path");
                        completeFileName = "/Modules" + filePath;
                        // Downgraded communication replaces the utility's path with a fixed ADV
                        // Config.eth path.
                        if (this.DowngradedCom())
                        {
                            filePath = "/Conf/A/ADV/UAP0/Config.eth";
                            completeFileName = "/Modules" + filePath;
                        }

                    }
                    else if (completeFileName.Equals(CFGSAFETYCONFIGURATION + ".cfg"))
                    {
                        // Mapped to a fixed module path. Content for both safety paths is fetched
                        // below with the "ExportCFGSafety" argument.
                        completeFileName = "/Modules/Conf/C/SFTY/SftyConfig.cfg";
                    }
                    else if (completeFileName.Equals(CFGSAFETYCUSTOM + ".cfg"))
                    {
                        completeFileName = "/Modules/Conf/C/SFTY/SftyCstm.cfg";
                    }

                    //Security Predefined Roles
                    else if (completeFileName.Equals("SecurityPolicyFileEncoder.cfg"))
                    {  
                        // Added whenever the model lists it, with no option-card or CAL check.
                        completeFileName = "/Security/1/ADV/IPCL/securityPolicy.cfg";             
                    }

                    else if (completeFileName.Equals("SecurityPolicyFileEncoderAdvEthOption.cfg"))
                    {
                        // Needs both the "ADV" card and CAL support reported by the root device.
                        // Otherwise the entry is dropped.
                        if (communicationCardExists && this.IsOptionModuleSupportsCAL())
                        {
                            completeFileName = "/Security/A/ADV/UAP0/securityPolicy.cfg";
                        }
                        else
                        {
                            continue;
                        }
                    }

                    else if (completeFileName.Equals("SecurityPolicyFileEncoderForProfinet.cfg"))
                    {
                        // Built on the root device. Its V2-board check excludes this V1 policy
                        // even when O1CT reads "PNT".
                        var profinetHandler = new ProfinetCompatibilityHandler(systemDeviceBrick);
                       

                        // Requires O1CT "PNT", CAL support and no Profinet V2 board. Otherwise the
                        // entry is dropped.
                        if (ProfinetModuleExist() && this.IsOptionModuleSupportsCAL() && !profinetHandler.IsProfinetV2BoardUsed())
                        {
                            
                            // If the model or the VGP value is null, the name stays
                            // "SecurityPolicyFileEncoderForProfinet.cfg" with no folder prefix,
                            // and it is stored under that bare name.
                            if (deviceParameterModel != null)
                            {
                                var tempValue = deviceParameterModel.GetConfiguration("RAM").GetParameter("VGP").GetAttribute("Value").AsObject();
                                if (tempValue != null)
                                {
                                    // Convert.ToInt32 turns the boxed VGP value into a number for
                                    // comparison with ProfinetSecuritySupportFirmwareValue.
                                    if (Convert.ToInt32(tempValue) < ProfinetSecuritySupportFirmwareValue)
                                    {
                                        completeFileName = "/Security/C/PNT/IOC/securityPolicy.cfg";
                                    }
                                    else
                                    {
                                        completeFileName = "/Security/A/PNT/IOC/securityPolicy.cfg";
                                    }
                                }
                            }
                        }
                        else
                        {
                            continue;
                        }
                    }

                    else if (completeFileName.Equals("SecurityPolicyFileEncoderForProfinetV2.cfg"))
                    {
                        // O1CT must read exactly "PNT2" and CAL must be supported. The path
                        // matches the V1 path used for VGP 19 or more, and the ContainsKey check
                        // keeps only the first of the two.
                        if (this.ProfinetV2ModuleExist() && this.IsOptionModuleSupportsCAL())
                        {
                            completeFileName = "/Security/A/PNT/IOC/securityPolicy.cfg";
                        }
                        else
                        {
                            continue;
                        }
                    }

                    else if ((!completeFileName.Equals("PrdConfigPackCompat.cfg")) && (!completeFileName.Equals(confPresetIni)))
                    {
                        // Every remaining file goes to the base configuration folder, for example
                        // "Foo.cfg" becomes "/Custom/Conf0/Foo.cfg". PrdConfigPackCompat.cfg and
                        // ConfPreset.ini stay at the root.
                        completeFileName = "/Custom/Conf0/" + completeFileName;
                    }

                    // The first entry for a path wins, and later ones with the same path are
                    // ignored rather than overwriting it.
                    if (!this._dictionaryOfFileNameAndData.ContainsKey(completeFileName))
                    {
                        byte[] dataContent;
                      
                        // Safety entries pass "ExportCFGSafety" as the third argument to
                        // GetFileContent; all others pass an empty string.
                        if (completeFileName.Contains("SftyConfig") || completeFileName.Contains("SftyCstm"))
                        {
                            dataContent = this.deviceParameterModel?.GetFileContent(fileName, version, "ExportCFGSafety");
                        }
                        else
                        {
                            dataContent = this.deviceParameterModel?.GetFileContent(fileName, version, "");
                        }
                        
                        // A null result, including the case where the model is missing, simply
                        // leaves the file out.
                        if (dataContent != null)
                        {                           
                            this._dictionaryOfFileNameAndData.Add(completeFileName, dataContent);
                        }
                    }
                }
                // Two bytes: 0x00, then the package version. The same array instance is stored for
                // every Consistent.log entry.
                byte[] versionOfPackage = new byte[] {0x00, valueOfVersionOfPackageFile};
                this._dictionaryOfFileNameAndData.Add("/Custom/Conf0/Consistent.log", versionOfPackage);

                if (isCustomerConfigOne)
                {
                    // The folders for the customer configurations are filled after Conf0, so paths
                    // already taken keep their Conf0-stage content.
                    this.BuildConfigDependantFiles("/Custom/Conf1/");
                    this._dictionaryOfFileNameAndData.Add("/Custom/Conf1/Consistent.log", versionOfPackage);
                }
                if (isCustomerConfigTwo)
                {
                    this.BuildConfigDependantFiles("/Custom/Conf2/");
                    this._dictionaryOfFileNameAndData.Add("/Custom/Conf2/Consistent.log", versionOfPackage);
                }

                if (isCustomerConfigThree)
                {
                    this.BuildConfigDependantFiles("/Custom/Conf3/");
                    this._dictionaryOfFileNameAndData.Add("/Custom/Conf3/Consistent.log", versionOfPackage);
                }

                if (isOemmode)
                {
                    this.BuildConfigDependantFiles("/OEM/Conf0/");
                    this._dictionaryOfFileNameAndData.Add("/OEM/Conf0/Consistent.log", versionOfPackage);
                    // Fixed 13-byte content added straight to the package, with one array for OEM
                    // mode and another otherwise. It is not fetched from the model.
                    this._dictionaryOfFileNameAndData.Add("/Common/CfgBaseNotFactVar.cfg",
                        new byte[] { 0x00, 0x01, 0x07, 0x10, 0x00, 0x03, 0x00, 0x01, 0x0A, 0x12, 0xB6, 0xD9, 0xC1 });
                }
                else
                {
                    this._dictionaryOfFileNameAndData.Add("/Common/CfgBaseNotFactVar.cfg",
                        new byte[] { 0x00, 0x01, 0x07, 0x10, 0x00, 0x03, 0x00, 0x01, 0x00, 0x3D, 0x3C, 0x0F, 0x17 });
                }
                // Taken from the embedded resources and added after every other entry.
                byte[] manifestTag = CommonDtmFunctions.Properties.Resource.MANIFEST;
                //Add Manifest at last
                this._dictionaryOfFileNameAndData.Add("MANIFEST.MF", manifestTag);
            }
        }

        /// <summary>
        /// Function to Prepare the conf package file
        /// </summary>
        /// <returns>byte[] containing the data to write to .prm file</returns>
        private byte[] PrePareConfPackageFile()
        {
            // Stays null on every failure path, so PreparePrmFileBody returns null to the caller.
            byte[] prmFileBody = null;
            //The flow of control through this function goes like this.
            //create temporary folder 
            //create minizip command request
            //write to output file
            //read from temporary output file

            #region Initialization


            bool isUnExpectedError = false;
            string minizipExePath = null;
            bool isCompletionSuccess = false;
            string prmFileFullPath = null;
            string temporaryPath = null;
            // Without a kernel, no temp folder or minizip path is set and the error is flagged.
            if (((Brick)_deviceBrick).Kernel != null)
            {
                // minizip.exe is expected in this platform bin folder.
                string platformBinPath = ((Brick)_deviceBrick).Kernel.GetFullAbsoluteBinPath(string.Empty);
                #region "Create temporary folder"
                try
                {
                    // A fresh GUID-named folder is used for each call. The delete branch only runs
                    // if a folder with that name already exists.
                    string tempPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
                    if (Directory.Exists(tempPath))
                    {
                        Directory.Delete(tempPath, true);
                    }
                    Directory.CreateDirectory(tempPath);
                    temporaryPath = tempPath;
                    // Set only after the folder is created, so a failure leaves both paths null
                    // and flags the error.
                    minizipExePath = Path.Combine(platformBinPath, "minizip.exe");
                }
                catch (Exception)
                {
                    //Unable to create or delete the directory
                    isUnExpectedError = true;
                }
                #endregion

            }
            else
            {
                isUnExpectedError = true;
            }
            // When the error flag is set, no files are written, no process runs, and null is
            // returned.
            if (!isUnExpectedError)
            {
                #endregion

                #region Create the minizip command
                // The archive minizip creates. Its bytes become the returned body.
                string outputFullPathOfPrmFile = Path.Combine(temporaryPath, "ConfPackage.cfg");
                // Arguments: option flags, then the quoted archive path, then each quoted input
                // file. The quotes keep paths with spaces intact.
                StringBuilder minizipCommand = new StringBuilder();
                minizipCommand.AppendFormat("-1 ");
                minizipCommand.AppendFormat("-9 ");
                minizipCommand.AppendFormat("-j ");

                minizipCommand.AppendFormat("\"");
                minizipCommand.Append(outputFullPathOfPrmFile);
                minizipCommand.AppendFormat("\" ");

                // Always listed. The file itself is written in the loop below only if the
                // dictionary holds the "PrdConfigPackCompat.cfg" key.
                string prdConfigPackCompat = Path.Combine(temporaryPath, "PrdConfigPackCompat.cfg");
                minizipCommand.AppendFormat("\"");
                minizipCommand.Append(prdConfigPackCompat);
                minizipCommand.AppendFormat("\" ");

                // ConfPreset.ini is listed only when the preset group exists and that entry was
                // actually encoded.
                if (deviceParameterModel != null && deviceParameterModel.GetGroup(presetGroupName) != null && this._dictionaryOfFileNameAndData.ContainsKey(confPresetIni))
                {
                    string confPreset = Path.Combine(temporaryPath, confPresetIni);
                    minizipCommand.AppendFormat("\"");
                    minizipCommand.Append(confPreset);
                    minizipCommand.AppendFormat("\" ");
                }

                string manifestData = Path.Combine(temporaryPath, "MANIFEST.MF");
                minizipCommand.AppendFormat("\"");
                minizipCommand.Append(manifestData);
                minizipCommand.AppendFormat("\" ");

                // Conf.pck is listed last. It carries every dictionary entry, including the
                // root-level ones that are also listed separately.
                string temporaryConfPack = Path.Combine(temporaryPath, "Conf.pck");
                minizipCommand.AppendFormat("\"");
                minizipCommand.Append(temporaryConfPack);
                minizipCommand.AppendFormat("\" ");
                #endregion
                #region write to Conf.PCK file
                // Each record is one length byte for the NUL-terminated ASCII path, then the path,
                // then a 4-byte big-endian content length, then the content. Example:
                // "/MANIFEST.MF\0" is 13 bytes, giving a length byte of 0x0D; 300 bytes of content
                // gives 00 00 01 2C.
                List<byte> dataToBeWrittenToConfPck = new List<byte>();
                foreach (KeyValuePair<string, byte[]> keyVal in this._dictionaryOfFileNameAndData)
                {
                    string pathNameInConfPck = keyVal.Key;
                    // The three root-level entries are also written as separate files for minizip.
                    // In Conf.pck they get a leading "/", while the other keys already start with
                    // "/".
                    if (keyVal.Key == "PrdConfigPackCompat.cfg")
                    {
                        using (FileStream fsConfPck = System.IO.File.Create(Path.Combine(temporaryPath, keyVal.Key), keyVal.Value.Length))
                        {
                            fsConfPck.Write(keyVal.Value, 0, keyVal.Value.Length);
                        }
                        pathNameInConfPck = "/" + pathNameInConfPck;
                    }
                    if (keyVal.Key == confPresetIni)
                    {
                        using (FileStream fsConfPck = System.IO.File.Create(Path.Combine(temporaryPath, keyVal.Key), keyVal.Value.Length))
                        {
                            fsConfPck.Write(keyVal.Value, 0, keyVal.Value.Length);
                        }
                        pathNameInConfPck = "/" + pathNameInConfPck;
                    }
                    if (keyVal.Key == "MANIFEST.MF")
                    {
                        using (FileStream fsConfPck = System.IO.File.Create(Path.Combine(temporaryPath, keyVal.Key), keyVal.Value.Length))
                        {
                            fsConfPck.Write(keyVal.Value, 0, keyVal.Value.Length);
                        }
                        pathNameInConfPck = "/" + pathNameInConfPck;
                    }
                    pathNameInConfPck = pathNameInConfPck + "\0"; //NULL Terminated String
                    byte[] pathInASCII = Encoding.ASCII.GetBytes(pathNameInConfPck);
                    // BitConverter uses host byte order, so reversing gives big-endian on
                    // little-endian hosts.
                    byte[] lengthOfFileInBigEndian = BitConverter.GetBytes(keyVal.Value.Length);
                    Array.Reverse(lengthOfFileInBigEndian);
                    // The cast keeps only the low 8 bits, so a path fits only up to 255 bytes
                    // including the NUL.
                    dataToBeWrittenToConfPck.Add((byte)pathInASCII.Length);
                    dataToBeWrittenToConfPck.AddRange(pathInASCII);
                    dataToBeWrittenToConfPck.AddRange(lengthOfFileInBigEndian);
                    dataToBeWrittenToConfPck.AddRange(keyVal.Value);
                }
                using (FileStream fsConfPck = System.IO.File.Create(Path.Combine(temporaryPath, "Conf.pck"), dataToBeWrittenToConfPck.Count))
                {
                    fsConfPck.Write(dataToBeWrittenToConfPck.ToArray(), 0, dataToBeWrittenToConfPck.Count);
                }
                #endregion

                #region Run the minizip command
                string minizipArguments = minizipCommand.ToString().Trim();
                // An empty exe path skips the run, so the method returns null.
                if (!string.IsNullOrEmpty(minizipExePath))
                {
                    var validatecs = new ValidateDllCheckSum();
                    // The exe's hash must match one of the allowed keys. Otherwise the user sees a
                    // warning dialog and the method returns null.
                    if (validatecs.ValidateChecksum(minizipExePath, FortisChecksumManager.FortisChecksumManager.PossibleExeHashKeys))
                    {
                        ProcessStartInfo processStartInfo = new ProcessStartInfo(minizipExePath, minizipArguments);
                        processStartInfo.CreateNoWindow = true;
                        processStartInfo.RedirectStandardOutput = true;
                        processStartInfo.RedirectStandardError = true;
                        processStartInfo.RedirectStandardInput = true;
                        processStartInfo.UseShellExecute = false;
                        // The working directory is the temp folder that holds every input file.
                        processStartInfo.WorkingDirectory = temporaryPath;
                        Process process = new Process();
                        process.StartInfo = processStartInfo;
                        using (process)
                        {
                            process.ErrorDataReceived += (process_ErrorDataReceived);
                            process.OutputDataReceived += (process_OutputDataReceived);
                            // Removes any earlier archive so that only this run's output is read
                            // back.
                            if (File.Exists(outputFullPathOfPrmFile))

                                File.Delete(outputFullPathOfPrmFile);

                            //In case there is an exception while starting the process have a try/catch
                            try
                            {
                                // The asynchronous reads drain the redirected output and error
                                // streams into the empty handlers. Standard input is redirected,
                                // but nothing is written to it.
                                process.Start();
                                process.BeginErrorReadLine();
                                process.BeginOutputReadLine();
                            }
                            catch (Exception)
                            {
                                return prmFileBody;
                            }

                            // If Start threw, the method has already returned null, so the process
                            // has started here.
                            while (!process.HasExited)
                            {
                                // Polls in 5 ms waits until the process has exited.
                                process.WaitForExit(5);
                            }
                            if (process.HasExited)
                            {
                                // Only exit code 0 counts as success. Any other code leaves
                                // isCompletionSuccess false, and the method returns null.
                                if (process.ExitCode == 0)
                                    isCompletionSuccess = true;
                                else if (process.ExitCode == -1)
                                    isCompletionSuccess = false;
                            }
                            if (isCompletionSuccess)
                            {
                                prmFileFullPath = outputFullPathOfPrmFile;
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show(Utilities.Checksum_Validation_Warning_Message, Utilities.Warning_Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                if (isCompletionSuccess)
                {
                    // The archive is read into memory only after a successful run.
                    prmFileBody = File.ReadAllBytes(prmFileFullPath);
                }
                #endregion
            }


            return prmFileBody;
        }

        /// <summary>
        /// Receives minizip's output lines and discards them. Subscribing lets BeginOutputReadLine
        /// drain the stream.
        /// </summary>
        private void process_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {

        }

        /// <summary>
        /// Receives minizip's error lines and discards them, in the same way as the output handler.
        /// </summary>
        private void process_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {

        }
        /// <summary>
        /// To Build the config dependent files
        /// </summary>
        /// <param name="confName">Folder of the configuration the files are built for.</param>
        private void BuildConfigDependantFiles(string confName)
        {
            // Called only from inside EncodeTheDataToDownload's non-null check, so the supported
            // list is present here.
            foreach (KeyValuePair<string, string> supportedFileAndVersion in this.dictionaryOfFileNamesAndTheirVersion)
            {
                string completeFileName = supportedFileAndVersion.Key + ".cfg";
                string version = supportedFileAndVersion.Value;
                // Every file except PrdConfigPackCompat, the Ethernet and ComOption module files,
                // the common files, the safety files, the preset file and the four security policy
                // files is placed under confName. For example, "X.cfg" becomes
                // "/Custom/Conf1/X.cfg".
                if ((!completeFileName.Equals("PrdConfigPackCompat.cfg")) && (!completeFileName.Equals("ComOption.cfg")) && (!completeFileName.Equals("EthernetEmbV2.cfg")) && (!completeFileName.Equals("EthernetEmb.cfg")) && (!confCommonFiles.Contains(completeFileName)) && (!completeFileName.Equals("CfgSafetyConfigurationVar.cfg")) && (!completeFileName.Equals("CfgSafetyCustomVar.cfg")) && (!completeFileName.Equals("PresetDataFileEncoder.cfg")) && (!completeFileName.Equals("SecurityPolicyFileEncoderForProfinet.cfg")) && (!completeFileName.Equals("SecurityPolicyFileEncoderForProfinetV2.cfg")) && (!completeFileName.Equals("SecurityPolicyFileEncoder.cfg")) && (!completeFileName.Equals("SecurityPolicyFileEncoderAdvEthOption.cfg")))
                {
                    completeFileName = confName + completeFileName;

                }
                else if (confCommonFiles.Contains(completeFileName) && (!// this was done to avoid duplication of filename in Conf0 and OEM folders for data source CfgBaseNotFactVar
                    (completeFileName.Equals("CfgBaseNotFactVar.cfg")) && confName.Contains("OEM")))
                {
                    completeFileName = "/OEM/ConfCmn/" + completeFileName;
                }
                else
                {
                    continue;
                }
                if (!this._dictionaryOfFileNameAndData.ContainsKey(completeFileName))
                {
                    // Here the third argument is the full target path. EncodeTheDataToDownload
                    // passes "" or "ExportCFGSafety" instead.
                    byte[] dataContent = this.deviceParameterModel?.GetFileContent(supportedFileAndVersion.Key, version, completeFileName);
                    if (dataContent != null)
                    {
                        this._dictionaryOfFileNameAndData.Add(completeFileName, dataContent);
                    }
                }
            }
        }

        /// <summary>
        /// Function to check if the profinet module is Profinet (V1)  or not
        /// </summary>
        /// <returns>true, if a Profinet (V1) module is present; false otherwise</returns>
        private bool ProfinetModuleExist()
        {
            // True only for an exact "PNT" value, so "PNT2" is not counted here. A missing
            // configuration, parameter or attribute gives false.
            bool profinetModuleExist = false;
            //Get the option module present.
            IConfiguration ramConfiguration = deviceParameterModel.GetConfiguration("RAM");

            if (ramConfiguration != null)
            {
                IParameter O1ctParameter = ramConfiguration.GetParameter("O1CT");
                if (O1ctParameter != null)
                {
                    IExtendedAttribute optionCardAttr = O1ctParameter.GetAttribute("Value");
                    if (optionCardAttr != null && optionCardAttr.AsString() == "PNT")
                    {
                        profinetModuleExist = true;
                    }
                }
            }

            return profinetModuleExist;
        }


        /// <summary>
        /// Function to check if the profinet module is Profinet (V2)  or not
        /// </summary>
        /// <returns>true, if a Profinet (V2) module is present; false otherwise</returns>
        private bool ProfinetV2ModuleExist()
        {
            // True only for an exact "PNT2" value. A missing configuration, parameter or attribute
            // gives false.
            bool profinetV2ModuleExist = false;
            //Get the option module present.
            IConfiguration ramConfiguration = deviceParameterModel.GetConfiguration("RAM");

            if (ramConfiguration != null)
            {
                IParameter O1ctParameter = ramConfiguration.GetParameter("O1CT");
                if (O1ctParameter != null)
                {
                    IExtendedAttribute optionCardAttr = O1ctParameter.GetAttribute("Value");
                    if (optionCardAttr != null && optionCardAttr.AsString() == "PNT2")
                    {
                        profinetV2ModuleExist = true;
                    }
                }
            }

            return profinetV2ModuleExist;
        }

        /// <summary>
        /// Function to check if drive supports CAL and is the option card supports CAL
        /// </summary>
        /// <returns>true, if both drive and option card supports CAL;false otherwise</returns>
        private bool IsOptionModuleSupportsCAL()
        {
            // Read from the root device's extra-data manager. A missing root device, manager or
            // attribute returns false.
            IAttribute calOptionCardSupportAttribute = this.systemDeviceBrick?.ExtraDataParametersManager?.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#CalAttributes|ATB#IsCalOptionCardSupportsCal");
            return calOptionCardSupportAttribute != null && calOptionCardSupportAttribute.AsBoolean();
        }

 
        /// <summary>
        /// True only when the root device's extra data holds this attribute as an IAttribute that
        /// reads true. Otherwise, including when systemDeviceBrick is null, it returns false.
        /// </summary>
        private bool DowngradedCom()
        {
            bool isdowngraded = false;
            if (systemDeviceBrick != null)
            {
                IAttribute attribute = systemDeviceBrick.ExtraDataParametersManager?.GetElement(DOWNGRADEDCOMPATH) as IAttribute;
                if (attribute != null)
                {
                    isdowngraded = attribute.AsBoolean();
                }
            }
            return isdowngraded;

        }

        /// <summary>
        /// Function to invoke minizip and then return the content of .prm
        /// </summary>
        /// <returns>the body of .prm file.</returns>
        protected override byte[] PreparePrmFileBody()
        {
            // Must run first: it sets the root device, model and supported list that the following
            // steps read.
            this.BeforeExecute();
            // The removal must come before encoding so the safety files are never packaged. It
            // edits the stored list, which later runs reuse.
            if (!CheckIfSafetyModuleIsPresent())
            {
                RemoveSafetyModuleTokenExists();
            }
            this.EncodeTheDataToDownload();
            byte[] prmFileBody = this.PrePareConfPackageFile();
            return prmFileBody;
        }

        /// <summary>
        /// Function to identify if the drive is a shadow drive.
        /// </summary>
        /// <returns>true if the drive is supporting shadow properties, else returns false</returns>
        internal bool IsShadowDrive()
        {
            //The value 0x4C is equal to 76. 
            const ushort ShadowDriveIdentifyingValue = 0x4C;
            // Read from the connected brick rather than the root device. A missing manager or
            // attribute gives null.
            string drive_C1CT = this._deviceBrick?.ParametersManager?.GetAttribute("MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_C1CT")?.AsString();
            // ushort.ToString gives "76", so only that decimal string matches. Null or any other
            // text returns false.
            return (drive_C1CT == ShadowDriveIdentifyingValue.ToString()) || (drive_C1CT == ShadowDriveIdentifyingValue.ToString());
        }
    }
}
