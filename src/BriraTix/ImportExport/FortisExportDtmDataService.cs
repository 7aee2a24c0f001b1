/*
 * Builds the file set for a drive configuration export package and hands it to the base class to
 * pack. DoExecute first checks the hash of minizip.exe. It then runs BeforeExecute, which loads
 * the parameter model, the list of supported files with their versions, the option card flag and
 * the common file list. Next it drops the safety entries that do not apply and calls
 * EncodeTheDataToDownload, which maps each supported file key to a path in the archive. Its
 * content goes into dictionaryOfFileNameAndData before PrePareConfPackageFile runs. BeforeExecute
 * must run before encoding, because the routing of common files depends on confCommonFiles, which
 * it fills.
 */
using System;
using System.Collections.Generic;
using CommonDtmServices.ImportExport;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations;
using System.IO;
using KernelInterfaces;
using CommonParametersManager;
using ParametersManager.Valorizations.Parameters;
using CommonDtmServices;
using FortisDtmKernelPanels.TopologyPanel;
using CommonDtmShared.FactorySettings;
using CommonParameterTemplates;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using CommonDtmShared.Common;
using Tools;
using System.IO.Ports;
using CommonDtmShared;
using DllCheckSumManager;
using BriraTix.Identification;


namespace BriraTix.ImportExport
{
    /// <summary>
    /// Export service that extends the base export with option card, safety, Ethernet and security
    /// policy handling for this drive family.
    /// </summary>
    public class FortisExportDtmDataService : ExportDtmDataService 
    {
        /// <summary>
        /// Starts as the owner cast to IDeviceBrick. On the first BeforeExecute it is replaced by
        /// the first sub-device of the system device.
        /// </summary>
        IDeviceBrick deviceBrick;
        public new const string serviceId = "FortisExportDtmDataService";
        /// <summary>
        /// Cached parameters port. While it is null, BeforeExecute looks it up again.
        /// </summary>
        private IDtmParametersManagerPort _parametersManagerPort;
        /// <summary>
        /// Compared against the O3CT attribute by CheckIfCipSafetyModuleIsPresent.
        /// </summary>
        public const string CipSafetyO3CTValue = "142";
        readonly SystemDeviceBrick _systemDevice; 
        /// <summary>
        /// Set only when the supported file list is first loaded, from RAM parameter O1CT equal to
        /// "ADV". It gates ComOption.cfg and the ADV Ethernet option security policy.
        /// </summary>
        bool communicationCardExists = false;
        readonly IdentificationTools _identificationTools;
        /// <summary>
        /// VGP values below this pick the /Security/C/PNT path for the Profinet policy. Values at
        /// or above it pick /Security/A/PNT.
        /// </summary>
        private const int ProfinetSecuritySupportFirmwareValue = 19;
        ProfinetCompatibilityHandler profinetCompatibilityHandler;
        /// <summary>
        /// Attribute path read from the root system device by both safety checks.
        /// </summary>
        private const string O3CTParamterPath = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_O3CT";

        /// <summary>
        /// With a null owner every field stays null. If the owner is not a SystemDeviceBrick,
        /// _systemDevice and systemDeviceBrick are null, while deviceBrick may still be set by its
        /// own cast.
        /// </summary>
        public FortisExportDtmDataService(ArchitectureLayer.Architecture.IArchitectureElement serviceOwner):base(serviceOwner)
        {
            if (serviceOwner != null)
            {
                _systemDevice = serviceOwner as SystemDeviceBrick;
                this.systemDeviceBrick = _systemDevice?.GetRootDevice();
                deviceBrick = serviceOwner as IDeviceBrick;
                
                _identificationTools = new IdentificationTools(deviceBrick);
                profinetCompatibilityHandler = new ProfinetCompatibilityHandler(_systemDevice);
            }
        }

        /// <summary>
        /// Loads the file list only while dictionaryOfFileNamesAndTheirVersion is null, so removals
        /// made later persist for this instance. confCommonFiles and the Profinet module update run
        /// again on every call.
        /// </summary>
        public override bool BeforeExecute()
        {
            if (_parametersManagerPort == null)
            {
                // Switches deviceBrick to the system's first sub-device before its
                // ParametersManager is read.
                GetRootDevice();
                _parametersManagerPort = deviceBrick.ParametersManager as IDtmParametersManagerPort;
            }
            if (_parametersManagerPort != null)
            {
                if (dictionaryOfFileNamesAndTheirVersion == null)
                {   
                    deviceParameterModel = _parametersManagerPort.GetModel("DeviceParameters");

                    if (deviceParameterModel != null)
                    {
                        dictionaryOfFileNamesAndTheirVersion = deviceParameterModel.GetSupportedFileDetails();
                        var optionCard = deviceParameterModel.GetConfiguration("RAM")?.GetParameter("O1CT")?.GetAttribute("Value");
                        // Reset before the test, so any card value other than "ADV", or a missing
                        // value, leaves the flag false.
                        communicationCardExists = false;
                        if (optionCard != null && optionCard.AsString() == "ADV")
                        {
                            communicationCardExists = true;
                        }
                    }
                }
            }
            // Runs even when no parameters port was found.
            profinetCompatibilityHandler.UpdateProfinetV2Module();
            // A fresh list on each call keeps repeated BeforeExecute calls from adding duplicates.
            // The encoders use it to route these files to the ConfCmn folders.
            confCommonFiles = new List<string>();
            confCommonFiles.Add("CfgCommonNotFactVar.cfg");
            confCommonFiles.Add("CfgCommonPrm.cfg");
            confCommonFiles.Add("CfgParametersProtectionVar.cfg");
            confCommonFiles.Add("CfgHmiConfigurationsNameVar.cfg");
            confCommonFiles.Add("CfgBaseNotFactVar.cfg");

            return base.BeforeExecute();
        }

        /// <summary>
        /// Takes the first value the SubDevices enumeration yields and stops. With no sub-devices,
        /// deviceBrick keeps its current value.
        /// </summary>
        private void GetRootDevice()
        {
            foreach (IDeviceBrick item in _systemDevice.SubDevices.Values)
            {
                deviceBrick = item;
                return;
            }
        }

        /// <summary>
        /// Makes sure the model is loaded, then reads the safety configuration file with version
        /// "V1" and mode "ExportCFG". Returns null when no model is available.
        /// </summary>
        public byte[] GetDeviceParameterSafetyConfiguration()
        {
            BeforeExecute();
            return deviceParameterModel?.GetFileContent("CfgSafetyConfigurationVar", "V1", "ExportCFG");
        }

        /// <summary>
        /// True only when the O3CT attribute reads "136" or "143". A missing attribute gives false.
        /// </summary>
        public bool CheckIfSafetyModuleIsPresent()
        {
            var o3ct = systemDeviceBrick.ParametersManager.GetAttribute(O3CTParamterPath);
            if(o3ct!=null)
            {
                if (o3ct.AsString().Equals("136") || o3ct.AsString().Equals("143"))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Prunes safety files from the supported list. If the CIP safety module is present, it
        /// keeps CfgSafetyCustomVar and drops only CfgSafetyConfigurationVar. Otherwise it drops
        /// both. DoExecute calls it only when CheckIfSafetyModuleIsPresent is false.
        /// </summary>
        public void RemoveSafetyModuleTokenExists()
        {
            BeforeExecute();
            if (dictionaryOfFileNamesAndTheirVersion.ContainsKey("CfgSafetyConfigurationVar") || dictionaryOfFileNamesAndTheirVersion.ContainsKey("CfgSafetyCustomVar"))
            {
                if(CheckIfCipSafetyModuleIsPresent()==true)
                {
                    dictionaryOfFileNamesAndTheirVersion.Remove("CfgSafetyConfigurationVar");
                }
                else
                {
                    dictionaryOfFileNamesAndTheirVersion.Remove("CfgSafetyConfigurationVar");
                    dictionaryOfFileNamesAndTheirVersion.Remove("CfgSafetyCustomVar");
                }
            }
        }

        /// <summary>
        /// Returns a one-element array holding the package bytes. It returns an empty array when
        /// the hash check fails, after showing a warning, or when any exception is thrown.
        /// </summary>
        protected override object[] DoExecute(params Object[] arguments)
        {
            byte[] result = null;
            const string exeName = "minizip.exe";
            try
            {
                var absolutePath = Path.Combine(kernel.GetFullAbsoluteBinPath(""), exeName);
                if (!String.IsNullOrEmpty(absolutePath))
                {
                   // The package is built only if the executable's hash matches one of the
                   // accepted keys.
                   var isChecksumValid = new ValidateDllCheckSum().ValidateChecksum(absolutePath, FortisChecksumManager.FortisChecksumManager.PossibleExeHashKeys);
                    if (isChecksumValid == true)
                    {
                        BeforeExecute();
                        // For example, O3CT "136" keeps both safety files. O3CT "142" fails this
                        // check but passes the CIP check, so only CfgSafetyCustomVar remains. Any
                        // other value removes both.
                        if (CheckIfSafetyModuleIsPresent() == false)
                        {
                            RemoveSafetyModuleTokenExists();
                        }
                        // Encoding must fill the file dictionary before PrePareConfPackageFile
                        // packs it. EndExecute runs only on the success path.
                        EncodeTheDataToDownload();
                        result = PrePareConfPackageFile();
                        EndExecute();
                        return new object[] { result };
                    }
                    MessageBox.Show(CommonDtmShared.Common.Utilities.Checksum_Validation_Warning_Message, CommonDtmShared.Common.Utilities.Warning_Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch (Exception) { }
            return new object[] { };
        }

        /// <summary>
        /// Adds per-configuration copies for one extra folder, with confName as a path prefix
        /// ending in "/". Module, security, safety, compatibility, preset and common files are not
        /// copied. An exception is that common files other than CfgBaseNotFactVar go to
        /// /OEM/ConfCmn/ when confName contains "OEM".
        /// </summary>
        protected override void BuildConfigDependantFiles(string confName)
        {
            foreach (var fileVersionPair in dictionaryOfFileNamesAndTheirVersion)
            {
                string fileName = fileVersionPair.Key + ".cfg";
                string fileVersion = fileVersionPair.Value;


                if (!fileName.Equals("PrdConfigPackCompat.cfg") &&
                 !fileName.Equals("ComOption.cfg") &&
                 !fileName.Equals("EthernetEmbV2.cfg") &&
                 !fileName.Equals("EthernetEmb.cfg") && !confCommonFiles.Contains(fileName) &&
                 !fileName.Equals("CfgSafetyConfigurationVar.cfg") &&
                 !fileName.Equals("CfgSafetyCustomVar.cfg")  && 
                 !fileName.Equals("PresetDataFileEncoder.cfg")
                 && !fileName.Equals("SecurityPolicyFileEncoderForProfinet.cfg")
                 && !fileName.Equals("SecurityPolicyFileEncoder.cfg")
                 && !fileName.Equals("SecurityPolicyFileEncoderForProfinetV2.cfg")
                 && !fileName.Equals("SecurityPolicyFileEncoderAdvEthOption.cfg"))
                {
                    // For example, key "CfgMotorVar" with "/Custom/Conf1/" becomes
                    // "/Custom/Conf1/CfgMotorVar.cfg".
                    fileName = confName + fileName;
                }
                else if (confCommonFiles.Contains(fileName) && !fileName.Equals("CfgBaseNotFactVar.cfg") && confName.Contains("OEM"))
                {
                    // For example, "CfgCommonPrm.cfg" with "/OEM/Conf0/" maps to
                    // "/OEM/ConfCmn/CfgCommonPrm.cfg". With "/Custom/Conf2/" it falls through to
                    // continue.
                    fileName = "/OEM/ConfCmn/" + fileName;
                }
                else
                {
                    continue;
                }

                // A path already present keeps its first content. Here the third argument passed
                // to GetFileContent is the target path itself.
                if (!dictionaryOfFileNameAndData.ContainsKey(fileName))
                {
                    var fileContent = deviceParameterModel?.GetFileContent(fileVersionPair.Key, fileVersion, fileName);

                    if (fileContent != null)
                    {
                        dictionaryOfFileNameAndData.Add(fileName, fileContent);
                    }
                }
            }
        }

        /// <summary>
        /// True when RAM parameter O1CT has value "PNT" or "PNT2". Any missing model,
        /// configuration, parameter or attribute gives false.
        /// </summary>
        private bool ProfinetModuleExist()
        {
            bool profiExist = false;
            var scaModel = deviceParameterModel?.GetConfiguration("RAM");

            if (scaModel != null)
            {
                ParametersManager.Valorizations.Parameters.IParameter optionCardO1CT = scaModel.GetParameter("O1CT");
                if (optionCardO1CT != null)
                {
                    ParametersManager.Valorizations.Attributes.IExtendedAttribute optionCard = optionCardO1CT.GetAttribute("Value");
                    if (optionCard != null)
                    {
                        if ((optionCard.AsString() == "PNT") || (optionCard.AsString() == "PNT2"))
                        {
                            profiExist = true;
                        }
                    }
                }
            }
            return profiExist;
        }

        /// <summary>
        /// Each step in the lookup chain is null-conditional, so a missing device, manager or
        /// attribute gives false.
        /// </summary>
        public bool CheckIfCipSafetyModuleIsPresent()
        {
            bool result = false;
            var o3ct = systemDeviceBrick?.ParametersManager?.GetAttribute(O3CTParamterPath);
            if (o3ct != null && o3ct.AsString().Equals(CipSafetyO3CTValue))
            {
                 result = true;
            }
            return result;
        }

        /// <summary>
        /// Rebuilds dictionaryOfFileNameAndData from scratch on each call. It maps every supported
        /// file to its archive path, then adds extra configuration folders, marker files, the base
        /// file and the manifest.
        /// </summary>
        protected override void EncodeTheDataToDownload()
        {
            // This same two-byte array instance is stored for every Consistent.log entry.
            byte[] consistentLogContent = new byte[] { 0x00, 0x0F };

            if (dictionaryOfFileNameAndData == null)
                dictionaryOfFileNameAndData = new Dictionary<string, byte[]>();
            else
                dictionaryOfFileNameAndData.Clear();

            DriveFunctionsUtility driveFunctionsUtility = new DriveFunctionsUtility();
            // The factory settings mode and the three custom configuration flags decide which
            // extra folders are built at the end.
            mode = driveFunctionsUtility.GetFactorySettingsModeFromCgty(deviceBrick as DeviceBrick);

            IsCustomConf1Exists = driveFunctionsUtility.ReadDeviceStateParamOffline(deviceBrick, "CusConf1Value");
            IsCustomConf2Exists = driveFunctionsUtility.ReadDeviceStateParamOffline(deviceBrick, "CusConf2Value");
            IsCustomConf3Exists = driveFunctionsUtility.ReadDeviceStateParamOffline(deviceBrick, "CusConf3Value");
            IsOemMode = mode == FactorySettingsOptions.FactorySettingsMode.OEM;

            // use GetFileContent function to get data for each file from the Kernel, and take it into the dictionary to be serialized in a stream.
            if (dictionaryOfFileNamesAndTheirVersion != null)
            {
                foreach (var fileVersionPair in dictionaryOfFileNamesAndTheirVersion)
                {
                    string fileNameWithExt = fileVersionPair.Key + ".cfg";
                    string fileVersion = fileVersionPair.Value;
                    string fileKey = fileVersionPair.Key;

                    // The preset file is renamed to ConfPreset.ini. The final else-if below
                    // excludes that name, so it stays at the archive root.
                    if (fileVersionPair.Key.Equals("PresetDataFileEncoder"))
                    {
                        fileNameWithExt = "ConfPreset.ini";
                        fileVersion = fileVersionPair.Value;
                        fileKey = fileVersionPair.Key;
                    }

                    // Common files go to /Custom/ConfCmn/ instead of /Custom/Conf0/.
                    if (confCommonFiles.Contains(fileNameWithExt))
                    {
                        fileNameWithExt = "/Custom/ConfCmn/" + fileNameWithExt;
                    }
                    else if (fileNameWithExt.Equals("EthernetEmb.cfg") || fileNameWithExt.Equals("EthernetEmbV2.cfg"))
                    {
                        // EthernetEmb and EthernetEmbV2 both resolve to the same /Modules path.
                        // Which one fills it is decided below, together with the ContainsKey check
                        // at the end of the loop.
                        var ethFileName = driveFunctionsUtility.GetFilePathForEthernet(deviceBrick, "Ethernet_Embedded_File_Path");
                        fileNameWithExt = "/Modules" + ethFileName;

                        var shadowVGPAttr = systemDeviceBrick.ParametersManager.GetAttribute("MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_VGP");
                        if (!DowngradedCom())
                        {
                            // Not downgraded, with VGP "0" on a drive that is not a shadow drive,
                            // skips the V2 entry. If _identificationTools is null, the comparison
                            // with false fails and the else branch applies.
                            if (shadowVGPAttr != null && shadowVGPAttr.AsString().Equals("0") && _identificationTools?.IsShadowDrive() == false)
                            {
                                if (fileKey.Equals("EthernetEmbV2"))
                                {
                                    continue;
                                }
                            }
                            else if (shadowVGPAttr != null && fileKey.Equals("EthernetEmb"))
                            {
                                continue;
                            }

                        }
                        else
                        {
                            // When downgraded, the content key is forced to the matching variant.
                            // Whichever Ethernet entry is enumerated first supplies that content,
                            // and the second is then skipped as a duplicate path.
                            if (shadowVGPAttr != null && shadowVGPAttr.AsString().Equals("0") && _identificationTools?.IsShadowDrive() == false)
                            {
                                fileKey = "EthernetEmb";
                            }
                            else
                            {
                                fileKey = "EthernetEmbV2";
                            }
                        }

                    }
                    else if (fileNameWithExt.Equals("ComOption.cfg"))
                    {
                        // ComOption is exported only when the ADV card flag was set in
                        // BeforeExecute.
                        if (fileNameWithExt.Equals("ComOption.cfg") && communicationCardExists == false)
                        {
                            continue;
                        }
                        var ethFileName = driveFunctionsUtility.GetFilePathForEthernet(deviceBrick, "Ethernet_Option_File_Path");
                        fileNameWithExt = "/Modules" + ethFileName;
                        if (DowngradedCom())
                        {
                            // "DRIVE_LESS" and "DRIVE_SUP" both replace the path with the fixed
                            // ADV UAP0 path. Other modes keep the path from the utility.
                            switch (DowngradedMode())
                            {
                                case "DRIVE_LESS":
                                    ethFileName = "/Conf/A/ADV/UAP0/Config.eth";
                                    fileNameWithExt = "/Modules" + ethFileName;
                                    break;
                                case "DRIVE_SUP":
                                    ethFileName = "/Conf/A/ADV/UAP0/Config.eth";
                                    fileNameWithExt = "/Modules" + ethFileName;
                                    break;
                                default:
                                    break;
                            }
                        }

                    }
                    else if (fileNameWithExt.Equals("CfgSafetyConfigurationVar.cfg"))
                    {
                        // Both safety paths contain "Sfty", so their content is later requested
                        // with the "ExportCFGSafety" mode.
                        fileNameWithExt = "/Modules/Conf/C/SFTY/SftyConfig.cfg";
                    }
                    else if (fileNameWithExt.Equals("CfgSafetyCustomVar.cfg"))
                    {
                        fileNameWithExt = "/Modules/Conf/C/SFTY/SftyCstm.cfg";
                    }
                    else if (fileNameWithExt.Equals("SecurityPolicyFileEncoder.cfg"))
                    {
                        fileNameWithExt = "/Security/1/ADV/IPCL/securityPolicy.cfg";
                    }
                    else if (fileNameWithExt.Equals("SecurityPolicyFileEncoderAdvEthOption.cfg"))
                    {
                        // Needs both the ADV option card and CAL support on the option module.
                        if (!communicationCardExists || !IsOptionModuleSupportsCAL())
                            continue;

                        fileNameWithExt = "/Security/A/ADV/UAP0/securityPolicy.cfg";
                    }
                    else if (fileNameWithExt.Equals("SecurityPolicyFileEncoderForProfinet.cfg"))
                    {
                        // Needs a PNT or PNT2 card and CAL support. It is skipped when the V2
                        // board is in use, so the V2 policy entry supplies that file.
                        if (!ProfinetModuleExist() || !IsOptionModuleSupportsCAL())
                            continue;

                        if (profinetCompatibilityHandler?.IsProfinetV2BoardUsed() == true)
                            continue;
                        if (deviceParameterModel != null)
                        {
                            // For example, VGP 18 selects /Security/C/PNT/IOC/securityPolicy.cfg,
                            // and VGP 19 or 25 selects /Security/A/PNT/IOC. If the model or the
                            // value is null, the unprefixed file name is kept.
                            object vgpValue = deviceParameterModel.GetConfiguration("RAM").GetParameter("VGP").GetAttribute("Value").AsObject();
                            if (vgpValue != null)
                            {
                                if (Convert.ToInt32(vgpValue) < ProfinetSecuritySupportFirmwareValue)
                                {
                                    fileNameWithExt = "/Security/C/PNT/IOC/securityPolicy.cfg";
                                }
                                else
                                {
                                    fileNameWithExt = "/Security/A/PNT/IOC/securityPolicy.cfg";
                                }
                            }
                        }
                    }
                    else if (fileNameWithExt.Equals("SecurityPolicyFileEncoderForProfinetV2.cfg"))
                    {
                        // Same target as the Profinet policy for firmware 19 and above. Whichever
                        // entry comes first fills that path.
                        fileNameWithExt = "/Security/A/PNT/IOC/securityPolicy.cfg";
                    }
                    else if (!fileNameWithExt.Equals("PrdConfigPackCompat.cfg") && !fileNameWithExt.Equals("ConfPreset.ini"))
                    {
                        fileNameWithExt = "/Custom/Conf0/" + fileNameWithExt;

                    }

                    // The first entry to claim a path wins. Entries whose content comes back null
                    // are left out.
                    if (!dictionaryOfFileNameAndData.ContainsKey(fileNameWithExt))
                    {
                        byte[] fileContent;
                        if (fileNameWithExt.Contains("SftyConfig") || fileNameWithExt.Contains("SftyCstm"))
                        {
                            fileContent = deviceParameterModel?.GetFileContent(fileKey, fileVersion, "ExportCFGSafety");
                        }
                        else
                        {
                            fileContent = deviceParameterModel?.GetFileContent(fileKey, fileVersion, "");
                        }

                        if (fileContent != null)
                        {
                            dictionaryOfFileNameAndData.Add(fileNameWithExt, fileContent);
                        }
                    }
                }

                // Conf0 always gets a Consistent.log. Each enabled extra folder receives its
                // copies first, followed by its own marker.
                dictionaryOfFileNameAndData.Add("/Custom/Conf0/Consistent.log", consistentLogContent);
                if (IsCustomConf1Exists)
                {
                    BuildConfigDependantFiles("/Custom/Conf1/");
                    dictionaryOfFileNameAndData.Add("/Custom/Conf1/Consistent.log", consistentLogContent);
                }

                if (IsCustomConf2Exists)
                {
                    BuildConfigDependantFiles("/Custom/Conf2/");
                    dictionaryOfFileNameAndData.Add("/Custom/Conf2/Consistent.log", consistentLogContent);
                }

                if (IsCustomConf3Exists)
                {
                    BuildConfigDependantFiles("/Custom/Conf3/");
                    dictionaryOfFileNameAndData.Add("/Custom/Conf3/Consistent.log", consistentLogContent);
                }

                // OEM mode adds the OEM Conf0 folder and one fixed base file content. Non-OEM mode
                // writes a different fixed content under the same /Common path.
                if (IsOemMode)
                {
                    BuildConfigDependantFiles("/OEM/Conf0/");
                    dictionaryOfFileNameAndData.Add("/OEM/Conf0/Consistent.log", consistentLogContent);
                    dictionaryOfFileNameAndData.Add("/Common/CfgBaseNotFactVar.cfg", new byte[] { 0, 1, 7, 16, 0, 3, 0, 1, 10, 18, 182, 217, 193 });
                }
                else
                {
                    dictionaryOfFileNameAndData.Add("/Common/CfgBaseNotFactVar.cfg", new byte[] { 0, 1, 7, 16, 0, 3, 0, 1, 0, 61, 60, 15, 23 });
                }

                // The manifest from the shared resources is added last under MANIFEST.MF.
                var manifestData = CommonDtmServices.Properties.Resources.MANIFEST;


                dictionaryOfFileNameAndData.Add("MANIFEST.MF", manifestData);
            }
        }


        /// <summary>
        /// Reads the CAL support flag from the root device's extra-data parameters. A missing
        /// manager or attribute gives false.
        /// </summary>
        private bool IsOptionModuleSupportsCAL()
        {
            ParametersManager.Valorizations.Attributes.IAttribute allowCal = systemDeviceBrick?.ExtraDataParametersManager?.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#CalAttributes|ATB#IsCalOptionCardSupportsCal");
            return allowCal != null && allowCal.AsBoolean();
        }
    }
}
