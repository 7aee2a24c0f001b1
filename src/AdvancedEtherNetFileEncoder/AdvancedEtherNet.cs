using System;
using System.Collections.Generic;
using System.IO;
using EtherNet;
using AdvanceEtherNet = EtherNet.AdvanceEtherNet;
using KernelInterfaces.Techno;
using ParametersManager.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Files;
using ParametersManager.Valorizations.Model;

namespace AdvancedEthernetFileEncoder
{
    /// <summary>
    /// Allows us to encode and decode AdvancedEtherNet.
    /// </summary>
    public partial class AdvancedEtherNet : FileEncoder
    {
        #region const
        /// <summary>
        /// Path of Device Parameters Parameter Model
        /// </summary>
        private const string DeviceParametersModelPath = "#DEV#Drive#DeviceModule.CD.ParameterModel";

        /// <summary>
        /// Path of ExtraData Parameters Parameter Model
        /// </summary>
        private const string ExtraDataParametersModelPath = "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";

        /// <summary>
        /// Current configured com ( For Legacy ASO drive)
        /// </summary>
        private const string _DRIVE_LESS_MODE = "DRIVE_LESS";

        private const string _DRIVE_SUP_MODE = "DRIVE_SUP";

        /// <summary>
        /// Path of the Communication Mode variable, to get current configured com mode ( ASO drive supported or not)
        /// </summary>
        private const string DOWNGRADEDCOMPATH = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedCom|ATB#value";

        /// <summary>
        /// Path to the variable "Downgrade mode"
        /// </summary>
        private const string DOWNGRADEDMODEPATH = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedMode|ATB#value";
        #endregion

        #region Fields

        /// <summary>
        /// is device a Unity device
        /// </summary>
        private bool IsUnity;

        /// <summary>
        /// This list contains all element of the EtherNet file (in the same order)
        /// </summary>
        private List<EtherNetSection> listOfEtherNetSection;

        /// <summary>
        /// This flag is true if the field is initialized
        /// </summary>
        private bool initialized;

        /// <summary>
        /// EtherNetConfConstant
        /// </summary>
        private EtherNetConfConstants etherNetConfConstants;
        #endregion

        #region Properties

        /// <summary>
        /// Max size of config file
        /// </summary>
        protected virtual int SizeOfConfig
        {
            // Expected byte length of a full configuration file; derived encoders may override it,
            // and it sets the buffer size in EncodeContent and the size checks in CanWriteData.
            get { return 3046; }
        }
        #endregion

        #region Functions

        /// <summary>
        /// Checks whether the specified file to write on and its associated data can be written.
        /// </summary>
        /// <param name="fileToWriteOn">file to write on</param>
        /// <param name="fileData">array of file data bytes</param>
        /// <returns>True if writing is possible, else False</returns>
        public override bool CanWriteData(IFileContent fileToWriteOn, byte[] fileData)
        {
            bool result = false;

            try
            {
                // Initialize builds the section list on first use; CanWriteData and EncodeContent
                // call it, while WriteInFile and ValidateFileContent rely on an earlier call
                // having set listOfEtherNetSection and etherNetConfConstants.
                this.Initialize();

                //Controlv3 File
                if (fileData.Length == SizeOfConfig)
                {
                    result = true;
                }
                else //case of legacy ( migrated) ASO
                {
                    // A file of any other size is accepted only when the extra-data model reports
                    // a downgraded communication mode; a missing model throws into the catch below
                    // and the file is rejected.
                    ParametersManagerBrick extraDataPm = this.kernel.ElementsProvider.GetElement<ParametersManagerBrick>(this.kernel.DomainId + ExtraDataParametersModelPath);
                    if (this.DowngradedCom(extraDataPm))
                    {
                        // Any other mode string, including the empty string from DowngradedMode
                        // when the attribute is absent, leaves the result false.
                        switch (DowngradedMode(extraDataPm))
                        {
                            case _DRIVE_SUP_MODE: // Drive Sup mode
                                // In DRIVE_SUP mode a longer file is accepted, so sections must be
                                // decoded by offset and never rely on the file ending at
                                // SizeOfConfig.
                                if (fileData.Length >= SizeOfConfig)
                                {
                                    result = true;
                                }

                                break;
                            case _DRIVE_LESS_MODE: // Drive Less mode
                                // In DRIVE_LESS mode a shorter file is accepted; a section whose
                                // offset lies past the end then throws while decoding and
                                // WriteInFile stops at that section.
                                if (fileData.Length <= SizeOfConfig)
                                {
                                    result = true;
                                }

                                break;
                        }
                    } 
                }
            }
            catch (Exception) { }

            return result;
        }

        /// <summary>
        /// Encodes the given FDR file based on a provided operation name (currently used by the FDR service).
        /// </summary>
        /// <param name="fileToEncode">Object containing the provided parameters from the FDR service (ConfigData) and its model</param>
        /// <param name="confName">Name of the configuration</param>
        /// <returns>A stream on the encoded file</returns>
        public override byte[] EncodeContent(IFileContent fileToEncode, string confName)
        {
            // Allocated before the try so that a zero-filled file of the expected size is still
            // returned if decoding or encoding fails.
            byte[] fileData = new byte[this.SizeOfConfig];

            try
            {
                this.Initialize();

                var contents = fileToEncode.GetContent();

                // Tries to make sure config is in V3 format by "filling" the config with stream
                if (contents != null && contents.Count > 0)
                {
                    var attr = contents[0].GetAttribute();
                    if (attr != null)
                    {
                        var confString = attr.AsString();
                        if (confString != null)
                        {
                            var confTmp = Convert.FromBase64String(confString);

                            // Only a decoded configuration of exactly SizeOfConfig bytes is
                            // re-encoded; any other length leaves fileData as the zero-filled
                            // buffer allocated above.
                            if (confTmp.Length == this.SizeOfConfig)
                            {
                                fileData = confTmp;

                                // The header is held back rather than encoded in the loop because
                                // its CRC depends on the bytes the other sections write.
                                AdvanceEtherNet.AdvancedFileHeader advFileHeader = null;

                                // This foreach loop writes all section of the file on the fileData array
                                // except file header that needs CRC of the config 
                                foreach (var etherNetSection in this.listOfEtherNetSection)
                                {
                                    // Saves the file header section in order to add the CRC later.
                                    if (etherNetSection is AdvanceEtherNet.AdvancedFileHeader)
                                    {
                                        advFileHeader = etherNetSection as AdvanceEtherNet.AdvancedFileHeader;
                                    }
                                    else
                                    {
                                        etherNetSection.EncodeData(ref fileData);
                                    }
                                }

                                // Calculates CRC of the config
                                byte[] configDataWithoutHeader = new byte[fileData.Length - this.etherNetConfConstants.FileHeader_DataSize];

                                // Fills the configDataWithoutHeader with all fields except header
                                Array.Copy(fileData, this.etherNetConfConstants.FileHeader_DataSize, configDataWithoutHeader, 0, configDataWithoutHeader.Length);

                                // Calculates the crc of the config 
                                var crc = CRC32.CalculateCRC(configDataWithoutHeader);

                                // Sets the crc in the file header and encode it in fileData
                                if (advFileHeader != null)
                                {
                                    advFileHeader.SetCRC(crc);
                                    advFileHeader.EncodeData(ref fileData);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception) { }

            // Every failure path returns the buffer as it stood: an all-zero array of SizeOfConfig
            // bytes when the content is missing, not base64 or of another length, or when any step
            // throws.
            return fileData;
        }

        /// <summary>
        /// Writes the given FDR file based on a provided operation name (currently used by the FDR service).
        /// </summary>
        /// <param name="fileToEncode">Object containing the provided parameters from the FDR service : fileDataContent(ConfigData) and its model except deviceId</param>
        /// <param name="fileData">provided parameters from the FDR service: config in commonFormat</param>
        /// <param name="confName">provided parameters from the FDR service: commonFormat operation name</param>
        /// <param name="currentUsecase">provided parameters from the FDR service: currentUsecase</param>
        public override void WriteInFile(IFileContent fileToEncode, byte[] fileData, string confName, string currentUsecase)
        {
            try
            {
                var contents = fileToEncode.GetContent();
                if (contents != null && contents.Count > 0)
                {
                    IAttribute xtsFileDataAttribute = contents[0].GetAttribute();

                    if (xtsFileDataAttribute != null)
                    {
                        // Converts the config to base64 and writes that in ConfigData
                        var v3Config = System.Convert.ToBase64String(fileData);

                        // Calculates CRCs of the config
                        var configDataWithoutHeaderLength = fileData.Length - this.etherNetConfConstants.FileHeader_DataSize;
                        var configDataWithoutHeader = new byte[configDataWithoutHeaderLength];

                        Array.Copy(fileData, this.etherNetConfConstants.FileHeader_DataSize, configDataWithoutHeader, 0, configDataWithoutHeaderLength);

                        // Computes the CRC of the config without Header
                        var crc = CRC32.CalculateCRC(configDataWithoutHeader);

                        // Decodes the base64 array to the PM
                        foreach (var etherNetSection in this.listOfEtherNetSection)
                        {
                            if (etherNetSection is AdvanceEtherNet.AdvancedFileHeader)
                            {
                                var advFileHeader = etherNetSection as AdvanceEtherNet.AdvancedFileHeader;

                                // Decodes the header section
                                advFileHeader.DecodeData(ref fileData, currentUsecase);
                            }

                            // The header was decoded just above and is decoded again by the
                            // generic call below, since it is not one of the excluded section
                            // types.
                            if(kernel.IsControlInterfacePlus)
                            {
                                if(etherNetSection is AdvanceEtherNet.AdvancedDeviceName
                                || etherNetSection is AdvanceEtherNet.AdvancedIPAM
                                || etherNetSection is AdvanceEtherNet.AdvancedInternetProtocol)
                                {
                                    // For Control Interface Plus, the DeviceName and IP sections are not decoded.
                                }
                                else
                                {
                                    etherNetSection.DecodeData(ref fileData, currentUsecase);
                                }
                            }
                            else
                            {
                                etherNetSection.DecodeData(ref fileData, currentUsecase);
                            }
                        }

                        // Updates ConfigData attribute
                        if (!"OnlineCompare".Equals(currentUsecase))
                        {
                            // The stored attribute receives the received bytes as base64
                            // unchanged, whatever their length.
                            xtsFileDataAttribute.ChangeFrom(this, v3Config, true);
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Lets each section compare the received bytes against the parameter model and combines
        /// the kinds of change they report.
        /// </summary>
        public override TypeOfDatasetChange ValidateFileContent(IFileContent fileToEncode, byte[] fileData, string configName)
        {
            // The result starts as ConfigurationChanged and each section's flags are OR-ed in, so
            // it can never drop back to a value without that flag, even when an exception cuts the
            // loop short.
            TypeOfDatasetChange hasChanged = TypeOfDatasetChange.ConfigurationChanged;

            try
            {
                var contents = fileToEncode.GetContent();
                if (contents != null && contents.Count > 0)
                {
                    // Decodes the base64 array to the PM
                    foreach (var etherNetSection in this.listOfEtherNetSection)
                    {
                        hasChanged |= etherNetSection.ValidateDecodeData(ref fileData);
                    }
                }
            }
            catch (Exception) { }

            return hasChanged;
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Initializes fields required to compute
        /// </summary>
        private void Initialize()
        {
            // The initialized flag is set even when either parameter model or the DeviceParameters
            // model is missing, so a failed lookup is never retried and the section list stays
            // null for the life of this encoder.
            if (!this.initialized)
            {
                ParametersManagerBrick deviceParametersPm = this.kernel.ElementsProvider.GetElement<ParametersManagerBrick>(this.kernel.DomainId + DeviceParametersModelPath);
                ParametersManagerBrick extraDataPm = this.kernel.ElementsProvider.GetElement<ParametersManagerBrick>(this.kernel.DomainId + ExtraDataParametersModelPath);

                // Updates EtherNetsection list
                if (deviceParametersPm != null && extraDataPm != null)
                {
                    var deviceParameterModel = deviceParametersPm.GetModel("DeviceParameters");

                    if (deviceParameterModel != null)
                    {
                        this.etherNetConfConstants = new EtherNetConfConstants();
                        // The order of this list is the order in which sections are encoded and
                        // decoded; the header must stay among them so EncodeContent can find it
                        // and fill in the CRC.
                        this.listOfEtherNetSection = new List<EtherNetSection>()
                        {
                            new AdvanceEtherNet.AdvancedFileHeader(deviceParameterModel, etherNetConfConstants),
                            new AdvanceEtherNet.AdvancedSwitchControl(deviceParameterModel, etherNetConfConstants),
                            new AdvanceEtherNet.AdvancedMasterIP(deviceParameterModel, etherNetConfConstants),
                            new AdvanceEtherNet.RSTP(deviceParameterModel, etherNetConfConstants),
                            new AdvanceEtherNet.AdvancedStormProtection(deviceParameterModel, etherNetConfConstants),
                            new AdvanceEtherNet.AdvancedDNS(deviceParameterModel, etherNetConfConstants),
                            new AdvanceEtherNet.AdvancedSNTP(deviceParameterModel, etherNetConfConstants),
                            new AdvanceEtherNet.AdvancedInternetProtocol(deviceParameterModel, etherNetConfConstants),
                            new AdvanceEtherNet.AdvancedDeviceControl(deviceParameterModel, etherNetConfConstants),
                            new AdvanceEtherNet.AdvancedDeviceName(deviceParameterModel, etherNetConfConstants),
                            new AdvanceEtherNet.AdvancedIPAM(deviceParameterModel, etherNetConfConstants),
                            new AdvanceEtherNet.AdvancedTCPUDP(deviceParameterModel, etherNetConfConstants),
                            new AdvanceEtherNet.AdvancedFDR(deviceParameterModel, etherNetConfConstants),
                            new AdvanceEtherNet.AdvancedSNMP(deviceParameterModel, etherNetConfConstants),
                            new AdvanceEtherNet.AdvancedHoldupTime(deviceParameterModel, etherNetConfConstants),
                            new AdvanceEtherNet.Assem100101(deviceParameterModel, etherNetConfConstants),
                            new AdvanceEtherNet.AdvanceIoScanning(deviceParameterModel, etherNetConfConstants),
                            new AdvanceEtherNet.LLDP(deviceParameterModel, etherNetConfConstants)
                        };
                    }

                    var envModel = extraDataPm.GetModel("Environment");
                    if (envModel != null)
                    {
                        var isFrameSupportsReconcile = envModel.GetChild("CFG#States|CFG#ApplicativeStates|ATB#IsFrameSupportsReconcile") as IAttribute;

                        // IsUnity becomes true only when the attribute exists and is true; it is
                        // never reset to false afterwards.
                        if (isFrameSupportsReconcile != null && isFrameSupportsReconcile.AsBoolean())
                        {
                            this.IsUnity = true;
                        }
                    }
                }

                this.initialized = true;
            }
        }

        /// <summary>
        /// Check if the device communication mode is downgraded or not
        /// </summary>
        /// <param name="envPm">Environment parameter model</param>
        /// <returns>true or false</returns>
        private bool DowngradedCom(ParametersManagerBrick envPm)
        {
            var result = false;
            var downgradedComAtr = envPm.GetElement(DOWNGRADEDCOMPATH) as IAttribute;

            if (downgradedComAtr != null)
            {
                result = downgradedComAtr.AsBoolean();
            }

            return result;
        }

        /// <summary>
        /// Check modes activated in downgraded communication
        /// </summary>
        /// <param name="envPm">Environment parameter model</param>
        /// <returns>name of the downgraded com mode</returns>
        private string DowngradedMode(ParametersManagerBrick envPm)
        {
            string result = string.Empty;
            var downgradedModeAtr = envPm.GetElement(DOWNGRADEDMODEPATH) as IAttribute;

            if (downgradedModeAtr != null)
            {
                result = downgradedModeAtr.AsString();
            }

            return result;
        }

        #endregion
    }
}
