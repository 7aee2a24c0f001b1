/*
 * Checks whether a connected drive matches the project by comparing two 25-word compatibility
 * tables: one read from the drive as object 0x0090, and one rebuilt from fifteen identification
 * parameters of the project model. Each public check reads both tables afresh, and all of them
 * share the IdentificationParamHandler set up in the constructor. On a topology mismatch,
 * IsDynamicTopologyRequired builds project and drive topology summaries and asks the user through
 * two dialogs; if the user accepts, it blanks the stored card information. Device type, firmware
 * and reference checks are handed to separate handler classes, and most public methods catch every
 * exception and fall back to false, null or outputs left as set.
 */
using System;
using ArchitectureLayer.Services;
using System.Collections.Generic;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using RENLAVO.FM;
using DriveTransportServices.DriveTransportTypes;
using AtsBasicSystemServices.ServiceHelper;
using ParametersManager.Architecture;
using ParametersManager.Valorizations;
using AtsBasicSystemServices.Properties;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Attributes;
namespace AtsBasicSystemServices
{
    public class CompatibilityDataHandler
    {
        #region Initializations
        /// <summary>
        /// Keys are word positions in the compatibility table, and each value holds a short code
        /// and a description that form the first two columns of a mismatch row. Only these two
        /// positions can ever produce rows in PrepareCompatibilityData.
        /// </summary>
        private readonly Dictionary<UInt16, List<string>> referenceInfo = new Dictionary<ushort, List<string>>
        {
            {9,new List<string>() { "C1CT", "Card 1 Card Type" } },
            {14,new List<string>() { "PWT", "Power Type of Product" } },
        };
        private readonly IDeviceBrick deviceBrickInstance;
        private readonly SystemDeviceBrick systemDeviceInstance;
        /// <summary>
        /// Stays null when the constructor receives no device brick; model-side reads then throw,
        /// and their callers catch this and give null or false.
        /// </summary>
        private readonly IdentificationParamHandler identificationParamHandler;
        #endregion
        #region Constructor

        public CompatibilityDataHandler(IDeviceBrick deviceBrick, SystemDeviceBrick systemDeviceBrick)
        {
            deviceBrickInstance = deviceBrick;
            systemDeviceInstance = systemDeviceBrick;
            if (deviceBrickInstance != null)
            {
                identificationParamHandler = new IdentificationParamHandler(deviceBrickInstance);
                // Initialization happens once here against the CURRENT topology model, and every
                // later model read reuses it.
                identificationParamHandler?.InitializeIdentificationParameters(deviceBrickInstance.ParametersManager, CommonUtilities.TopologyModelEnum.CURRENT);
            }
        }
        #endregion

        #region Read Compatibility data
        public UInt16[] ReadCompatibilityDataFromDrive()
        {
            UInt16[] parsedData = null;
            object[] setData = new object[] { (UInt16)0x0090 }; /* COMPATIBILITY_DATA_IDM(0x0090) */
            // Sends a ReadObjects request for object 0x0090. A missing device brick or protocols
            // manager gives null data and therefore a null return, and exceptions from the call
            // are not caught in this method.
            object[] data = deviceBrickInstance?.ProtocolsManager?.ExecuteCommunicationService("ReadObjects", setData);
            // A response with fewer than two elements, or with a false status, is not parsed.
            if (data != null && data.Length > 1 && (data[0] is bool bl) && bl && (data[1] is ReadObjectResult[] readObjectResult))
            {
                ReadObjectResult[] readObjectResults = data[1] as ReadObjectResult[];
                // Exactly one result with a non-empty value is required, and its bytes go through
                // parseCompatData, so a successful read always yields 25 words.
                if (readObjectResults != null && readObjectResults.Length == 1 && readObjectResults[0].value != null && readObjectResults[0].value.Length > 0)
                {
                    parsedData = parseCompatData(readObjectResults[0].value);
                }
            }
            return parsedData;
        }
        /// <summary>
        /// The model table is built from parameters, not read from a device. Any exception yields
        /// null, for example from a missing identification handler or an attribute with fewer than
        /// two bytes.
        /// </summary>
        public UInt16[] ReadCompatibilityDataFromModel()
        {
            UInt16[] deviceDTMTopologyInformation = null;
            try
            {
                Byte[] compatibilityDataFromModel = GetModelCompatibilityData();
                deviceDTMTopologyInformation = parseCompatData(compatibilityDataFromModel);
            }
            catch (Exception) { }
            return deviceDTMTopologyInformation;
        }

        /// <summary>
        /// method to validate device and DTM compatibility
        /// </summary>
        /// <param name="isTopologySupported">output - validate whether the device is compatible with the DTM</param>
        /// <param name="isTopologyMatched">output - validate whether the device and DTM compatible compatible with each other</param>
        /// <returns>validate whether the device is compatible with the DTM</returns>
        public bool ValidateDeviceAndDtmCompatibility(ref bool isTopologySupported, ref bool isTopologyMatched)
        {
            // Starts true, so identical tables report success without any further assignment.
            bool valueMatched = true;
            try
            {
                // isTopologyMatched is reset to true on entry. isTopologySupported keeps the
                // caller's value unless a mismatch or the final full match sets it.
                isTopologyMatched = true;
                UInt16[] deviceDTMTopologyInformation = ReadCompatibilityDataFromDrive();
                UInt16[] ApplicationTopologyInformation = ReadCompatibilityDataFromModel();
                UInt16[] criticalItemIndex = new UInt16[]
                {
                    (UInt16)CommonUtilities.CompatibilityEnum.NCD,
                    (UInt16)CommonUtilities.CompatibilityEnum.SCAL,
                    (UInt16)CommonUtilities.CompatibilityEnum.VGP,
                    (UInt16)CommonUtilities.CompatibilityEnum.PWT,
                    (UInt16)CommonUtilities.CompatibilityEnum.C1CT,
                };
                // If either read fails, the outputs keep the state described above and the method
                // returns false.
                if (deviceDTMTopologyInformation != null && ApplicationTopologyInformation != null)
                {
                    for (byte index = 0; index < criticalItemIndex.Length; index++)
                    {
                        int itemIndex = criticalItemIndex[index];
                        if (deviceDTMTopologyInformation[itemIndex] != ApplicationTopologyInformation[itemIndex])
                        {
                            valueMatched = false;
                            // Positions 14 and 9 are the power type and card 1 card type keys of
                            // referenceInfo. A mismatch there marks the topology unsupported and
                            // stops the loop. A mismatch anywhere else marks it supported but
                            // unmatched and keeps looking, so a later mismatch at 14 or 9 still
                            // overrides it. Example: if only a word at some other position
                            // differs, the method returns false with supported true and matched
                            // false.
                            if (itemIndex == 14 || itemIndex == 9)
                            {
                                isTopologySupported = false;
                                isTopologyMatched = false;
                                break;
                            }
                            else
                            {
                                isTopologySupported = true;
                                isTopologyMatched = false;
                            }
                        }
                    }
                }
                else
                {
                    valueMatched = false;
                }
                // Only a full match sets supported true here, so a clean comparison returns true
                // with both outputs true.
                if (valueMatched)
                {
                    isTopologySupported = true;
                }
            }
            catch (Exception)
            {
                // An exception returns false and leaves the outputs as far as the loop had set
                // them.
                valueMatched = false;
            }
            return valueMatched;
        }

        public bool ValidateDeviceAndDtmVgp()
        {
            bool result = false;
            try
            {
                UInt16[] deviceDTMTopologyInformation = ReadCompatibilityDataFromDrive();
                UInt16[] ApplicationTopologyInformation = ReadCompatibilityDataFromModel();
                if (deviceDTMTopologyInformation != null && ApplicationTopologyInformation != null)
                {
                    // True only when both tables are read and the words at the VGP position are
                    // equal; any failure gives false.
                    int vgpIndex = Convert.ToInt16(CommonUtilities.CompatibilityEnum.VGP);
                    result = deviceDTMTopologyInformation[vgpIndex].Equals(ApplicationTopologyInformation[vgpIndex]);
                }
            }
            catch (Exception) { }
            return result;
        }

        /// <summary>
        /// Adds a row to both lists for each mismatched word. It compares the power type and card 1
        /// type words, the two entries in referenceInfo.
        /// </summary>
        public void GetInCompatibilityData(ref List<string[]> projectMismatchData, ref List<string[]> driveMismatchData)
        {
            try
            {
                UInt16[] deviceDTMTopologyInformation = ReadCompatibilityDataFromDrive();
                UInt16[] ApplicationTopologyInformation = ReadCompatibilityDataFromModel();
                // Both lists must be non-null, because Add on a null list throws and the swallowed
                // exception stops further rows. Rows appear only if the enum value is a
                // referenceInfo key. Example: a project power type word of 66 against a drive word
                // of 67 gives the project row {"PWT", "Power Type of Product", "66"} and a drive
                // row ending in "67".
                if (deviceDTMTopologyInformation != null && ApplicationTopologyInformation != null)
                {
                    UInt16 pwvuIndex = Convert.ToUInt16(CommonUtilities.CompatibilityEnum.PWT);
                    UInt16 c1ctIndex = Convert.ToUInt16(CommonUtilities.CompatibilityEnum.C1CT);
                    if (ApplicationTopologyInformation[pwvuIndex] != deviceDTMTopologyInformation[pwvuIndex])
                    {
                        PrepareCompatibilityData(pwvuIndex, ApplicationTopologyInformation[pwvuIndex], deviceDTMTopologyInformation[pwvuIndex], ref projectMismatchData, ref driveMismatchData);
                    }
                    if (ApplicationTopologyInformation[c1ctIndex] != deviceDTMTopologyInformation[c1ctIndex])
                    {
                        PrepareCompatibilityData(c1ctIndex, ApplicationTopologyInformation[c1ctIndex], deviceDTMTopologyInformation[c1ctIndex], ref projectMismatchData, ref driveMismatchData);
                    }
                }
            }
            catch (Exception) { }

        }

        /// <summary>
        /// Acts only after a failed topology match and when a system device is present. The user
        /// must choose Modify in the mismatch dialog and then confirm the safety dialog. The
        /// confirmed flag is returned and also drives the clearing of card information.
        /// </summary>
        public bool IsDynamicTopologyRequired(bool topologyMatched)
        {
            bool dynamicTopologyRequired = false;
            try
            {
                if (!topologyMatched && systemDeviceInstance != null)
                {
                    TopologyInformation driveTopologyInfo = GetDriveTopology();
                    TopologyInformation projectTopologyInfo = GetDtmTopology();
                    object[] userResponse = systemDeviceInstance.functionManager?.DisplayComplexDialogBox("ModifyTopologyMismatch", new object[] { projectTopologyInfo, driveTopologyInfo });
                    // The response must carry at least two elements, though only the first one, an
                    // int option, is read.
                    if (userResponse != null && userResponse.Length > 1)
                    {
                        if (userResponse[0] is int selectOption)
                        {
                            if (selectOption == (int)UserSelectOptions.Modify)
                            {
                                // A false result still reaches the next call, which then leaves
                                // the parameters untouched.
                                dynamicTopologyRequired = ShowModifyTopologySafetyDialogBox(projectTopologyInfo, driveTopologyInfo);
                                UpdateStructureDataInformation(dynamicTopologyRequired);  // 206885 - Need to change structure data from Project to drive, when user yes to Modify Topology
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
            return dynamicTopologyRequired;
        }

        public bool ValidateDeviceType()
        {
            bool isMatching = false;
            try
            {
                // A failed drive read passes null on, which the type handler treats as no match
                // and reports as an unknown drive type.
                UInt16[] deviceCompData = ReadCompatibilityDataFromDrive();
                DeviceTypeDataHandler deviceTypeDataHandler = new DeviceTypeDataHandler(deviceBrickInstance);
                isMatching = deviceTypeDataHandler.ValidateDeviceType(deviceCompData);
            }
            catch (Exception) { }
            return isMatching;
        }

        public bool ValidateDeviceFirmware()
        {
            bool isMatching = false;
            try
            {
                // The firmware and reference handlers are created on each call, so nothing is
                // cached between checks.
                FirmwareVersionDataHandler firmwareVersionDataHandler = new FirmwareVersionDataHandler(deviceBrickInstance, systemDeviceInstance);
                isMatching = firmwareVersionDataHandler.ValidateDeviceFirmware();
            }
            catch (Exception) { }
            return isMatching;
        }

        public bool ValidateDeviceReference()
        {
            bool isMatching = false;
            try
            {
                ReferenceDataHandler referenceDataHandler = new ReferenceDataHandler(deviceBrickInstance);
                isMatching = referenceDataHandler.ValidateDeviceReference();
            }
            catch (Exception) { }
            return isMatching;
        }

        public UInt16 ReadVfdcParameterValueFromDevice()
        {
            UInt16 deviceVfdc = 0;
            UInt16[] deviceVfdcArray = ReadCompatibilityDataFromDrive();
            if (deviceVfdcArray != null)
            {
                // Word 8 is the VFDC position in the parameter list of GetModelCompatibilityData.
                // A failed read gives 0.
                deviceVfdc = deviceVfdcArray[8];
            }
            return deviceVfdc;
        }
        #endregion

        #region Topology methods
        /// <summary>
        /// Builds the drive-side summary from live device reads: the reference, and the current
        /// firmware stored as FWToUpdate.
        /// </summary>
        private TopologyInformation GetDriveTopology()
        {
            TopologyInformation driveTopologyInfo = new TopologyInformation();
            ReferenceDataHandler referenceDataHandler = new ReferenceDataHandler(deviceBrickInstance);
            driveTopologyInfo.Reference = referenceDataHandler.ReadDeviceReference();
            FirmwareVersionDataHandler firmwareVersionDataHandler = new FirmwareVersionDataHandler(deviceBrickInstance,systemDeviceInstance);
            driveTopologyInfo.FWToUpdate = firmwareVersionDataHandler.ReadDeviceFirmware();
            List<string> supportedFWVersions = firmwareVersionDataHandler.GetSupportedFirmwareVersions();
            // When the drive's firmware is not in the supported list, FirmwareVersion falls back
            // to the list's last entry while FWToUpdate keeps the drive's own value. For example,
            // drive firmware "X" with supported {"A", "B"} gives FirmwareVersion "B". A null list
            // keeps both values equal.
            if (supportedFWVersions!=null && !supportedFWVersions.Contains(driveTopologyInfo.FWToUpdate))
            {
                driveTopologyInfo.FirmwareVersion = supportedFWVersions[supportedFWVersions.Count - 1];
            }
            else
            {
                driveTopologyInfo.FirmwareVersion = driveTopologyInfo.FWToUpdate;
            }          
            return driveTopologyInfo;
        }

        /// <summary>
        /// Builds the project-side summary from identification attributes, and a missing attribute
        /// leaves its field null. IsStandardMode is therefore null when the attribute is absent,
        /// true only for the exact string "YES", and false otherwise.
        /// </summary>
        public TopologyInformation GetDtmTopology()
        {
            TopologyInformation dtmTopologyInfo = new TopologyInformation();
            IAttribute referenceAttribute = identificationParamHandler.GetAttribute("Drive_Reference");
            dtmTopologyInfo.Reference = referenceAttribute?.AsString();
            IAttribute firmwareAttribute = identificationParamHandler.GetAttribute("Drive_Firmware Version");
            dtmTopologyInfo.FirmwareVersion = firmwareAttribute?.AsString();
            IAttribute standardModeAttribute = identificationParamHandler.GetAttribute("Drive_IsStandardMode");
            dtmTopologyInfo.IsStandardMode = standardModeAttribute?.AsString().Equals("YES");
            IAttribute mlfaAttribute = identificationParamHandler.GetAttribute("Drive_MLFA1");
            // MLFAValue is set only for a non-empty value, converted from the attribute's object
            // form to a 16-bit word.
            if (mlfaAttribute != null && !string.IsNullOrEmpty(mlfaAttribute.AsString()))
            {
                dtmTopologyInfo.MLFAValue = Convert.ToUInt16(mlfaAttribute.AsObject());
            }
            return dtmTopologyInfo;
        }

        /// <summary>
        /// method to prepare compatibility data
        /// </summary>
        /// <param name="itemIndex"></param>
        /// <param name="valueDTM"></param>
        /// <param name="valueDevice"></param>
        /// <param name="projectMismatchData"></param>
        /// <param name="driveMismatchData"></param>
        private void PrepareCompatibilityData(UInt16 itemIndex, UInt16 valueDTM, UInt16 valueDevice, ref List<string[]> projectMismatchData, ref List<string[]> driveMismatchData)
        {
            // Positions without a referenceInfo entry are skipped silently. Each row holds the
            // code, the description and the word as a decimal string.
            List<string> refInfo = null;
            referenceInfo.TryGetValue(itemIndex, out refInfo);
            if (refInfo != null)
            {
                projectMismatchData.Add(new string[] { refInfo[0], refInfo[1], valueDTM.ToString() });
                driveMismatchData.Add(new string[] { refInfo[0], refInfo[1], valueDevice.ToString() });
            }
        }

        private UInt16[] parseCompatData(byte[] compatData)
        {
            // The table has 25 slots, but the loop stops at index 24, so the last word is always
            // zero. Slots beyond the input also stay zero, and an odd trailing byte is ignored.
            UInt16[] parsedData = new UInt16[25];
            byte[] rev_bytes = new byte[2];
            for (int a = 0; a < compatData.Length / 2; a++)
            {
                if (a == 24)
                {
                    break;
                }
                // Each byte pair is big-endian: bytes 0x12, 0x34 are swapped to 0x34, 0x12, which
                // BitConverter on a little-endian machine reads as 0x1234.
                rev_bytes[0] = compatData[a * 2 + 1];
                rev_bytes[1] = compatData[a * 2];
                parsedData[a] = BitConverter.ToUInt16(rev_bytes, 0);
            }
            return parsedData;
        }

        // 206897 - Need to change structure data from Project to drive, when user yes to Modify Topology
        private void UpdateStructureDataInformation(bool userOption)
        {
            // Only a true option clears anything; false, as passed after a refused safety dialog,
            // does nothing.
            if (userOption)
            {
                // Version, serial number and checksum of cards 1, 2, 8 and 3 are each set to
                // string.Empty, twelve updates in all.
                identificationParamHandler.UpdateParameter("Drive_Internal Card 1 Info.Version", string.Empty);
                identificationParamHandler.UpdateParameter("Drive_Internal Card 1 Info.SerialNumber", string.Empty);
                identificationParamHandler.UpdateParameter("Drive_Internal Card 1 Info.Checksum", string.Empty);
                identificationParamHandler.UpdateParameter("Drive_Internal Card 2 Info.Version", string.Empty);
                identificationParamHandler.UpdateParameter("Drive_Internal Card 2 Info.SerialNumber", string.Empty);
                identificationParamHandler.UpdateParameter("Drive_Internal Card 2 Info.Checksum", string.Empty);
                identificationParamHandler.UpdateParameter("Drive_Internal Card 8 Info.Version", string.Empty);
                identificationParamHandler.UpdateParameter("Drive_Internal Card 8 Info.SerialNumber", string.Empty);
                identificationParamHandler.UpdateParameter("Drive_Internal Card 8 Info.Checksum", string.Empty);
                identificationParamHandler.UpdateParameter("Drive_Internal Card 3 Info.Version", string.Empty);
                identificationParamHandler.UpdateParameter("Drive_Internal Card 3 Info.SerialNumber", string.Empty);
                identificationParamHandler.UpdateParameter("Drive_Internal Card 3 Info.Checksum", string.Empty);
            }
        }

        #region Compatibity methods
        private byte[] GetModelCompatibilityData()
        {
            // List order matters: each name's position becomes its word index, so VFDC lands at 8,
            // C1CT at 9 and PWT at 14. This matches referenceInfo and
            // ReadVfdcParameterValueFromDevice. Fifteen names fill 30 bytes, so parseCompatData
            // leaves words 15 to 24 at zero.
            List<string> identificationParamsPath = new List<string>{
                "PN0",
                "PN1",
                "SPN",
                "SFE1",
                "SFE2",
                "SFE3",
                "SFE4",
                "VGP",
                "VFDC",
                "C1CT",
                "CTVU",
                "NCD",
                "SCAL",
                "PWVU",
                "PWT"
            };
            byte[] modelData = new byte[identificationParamsPath.Count * 2];
            int offset = 0;
            foreach (string paramPath in identificationParamsPath)
            {
                byte[] ba;
                IAttribute attribute = identificationParamHandler.GetValueAttributeFromParameterModel(paramPath);
                if (attribute != null)
                {
                    // The attribute's first two bytes are stored swapped, the reverse of the swap
                    // in parseCompatData, so the parsed word equals BitConverter's reading of
                    // ba[0] and ba[1]. A missing attribute gives a zero word.
                    ba = attribute.AsBytes();
                    modelData[offset + 1] = ba[0];
                    modelData[offset] = ba[1];
                }
                else
                {
                    modelData[offset + 1] = (byte)0;
                    modelData[offset] = (byte)0;
                }
                offset += 2;
            }
            return modelData;
        }

        private bool ShowModifyTopologySafetyDialogBox(TopologyInformation projectTopologyInfo, TopologyInformation driveTopologyInfo)
        {
            bool dynamicTopologyRequired = false;
            object[] userResponse = systemDeviceInstance?.functionManager?.DisplayComplexDialogBoxNoBorder("ModifyTopologySafetyDialogBox", new object[] { false, MsgStyle.YesNo });
            // Any first response element other than "0" counts as Yes, and a null response counts
            // as No.
            if (userResponse != null && userResponse[0].ToString() != "0")
            {
                string safetyAtbPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";
                ParametersManagerBrick safetyAtblElement = systemDeviceInstance?.Kernel?.ElementsProvider?.GetElement<ParametersManagerBrick>(systemDeviceInstance.Kernel?.DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel");
                IElement safetyAtbElement = safetyAtblElement?.GetElement(safetyAtbPath);
                // If the Synchronized state attribute in the system device's extra data reads
                // "YES", the change is refused with an error notification and false is returned.
                if (safetyAtbElement is IAttribute isSafetyAtributeNameYes && isSafetyAtributeNameYes.AsString() == "YES")
                {
                    systemDeviceInstance.Kernel?.ServicesManager?.NotifyError(ErrorLevel.Error, Resource.Error_UpdateTopology);
                }
                else
                {
                    dynamicTopologyRequired = true;
                    // A firmware difference between project and drive also flags a change between
                    // standard and expert mode on the system device.
                    if (projectTopologyInfo.FirmwareVersion != driveTopologyInfo.FirmwareVersion && systemDeviceInstance != null)
                    {
                        systemDeviceInstance.ModeChangingBetweenStandardAndExpert = true;
                    }
                }
            }

            return dynamicTopologyRequired;
        }
        #endregion

        #endregion
    }
}
