/*
 * Reads a drive's identification and compatibility data, and moves it into and out of the DTM
 * parameter model. Object reads (ReadObjects) and parameter reads (ReadParamsNonCons) go through
 * the device brick's ProtocolsManager and are expected to reply with an object array of a bool and
 * a result array. The methods check that shape, decode the bytes as big-endian words, ASCII text
 * or a built firmware string, and fill a TopologyInfo. UpdateDTMTopology and
 * UpdateDtmInternalTopology write such values into topology attributes addressed by '|'-separated
 * paths; the latter also looks the drive up in a binary-serialized reference file.
 * GetProjectTopologyInfo reads the same attributes back. A drive whose C1CT value matches either
 * shadow constant gets ShadowSuffix on its firmware version, and firmware versions are checked
 * against the supported list from the reference filter file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RENLAVO.SysDev.Architecture;
using DriveTransportServices.DriveTransportTypes;
using System.Runtime.Serialization.Formatters.Binary;
using FortisDtmKernelPanels.TopologyPanel;
using ReferenceInfo = K2Dtm.Common.TopologyDataModel.ReferenceInfo;
using System.IO;
using CommonDtmComponent.CommonDtmParameterManager;

namespace BriraTix.Identification
{
    public partial class IdentificationTools
    {
        /// <summary>
        /// Action name passed to ExecuteCommunicationService for object reads; the reply is
        /// expected as an object array holding a bool and a ReadObjectResult array.
        /// </summary>
        private const string ReadObjectsActionID = "ReadObjects";
        /// <summary>
        /// Default root for UpdateValueInModel, which builds root + "PRM#&lt;id&gt;" + ATB_Value,
        /// e.g. "MDL#DeviceParameters|CFG#RAM|PRM#X|ATB#Value".
        /// </summary>
        private const string MDL_path = "MDL#DeviceParameters|CFG#RAM|";
        /// <summary>
        /// Root that UpdatePasswordInModel passes so the three SFMPWD entries are written under the
        /// safety-password configuration rather than the default root.
        /// </summary>
        private const string Safety_Password_Conf_Path = "MDL#DeviceParameters|CFG#SafetyPwdConf|";
        private const string PresetConf_Path = "MDL#DeviceParameters|CFG#PresetConf|";
        /// <summary>
        /// Closes every path that UpdateValueInModel builds; it starts with '|' because the
        /// parameter segment before it does not end with one.
        /// </summary>
        private const string ATB_Value = "|ATB#Value";

        #region Enumerations

        /// <summary>
        /// Names positions in the 32-word compatibility array produced by parseCompatData; each
        /// member's numeric value is the array index it refers to. Members count up from 0 to 22,
        /// O3CT restarts the count at 25 so indexes 23 and 24 have no name, and SFMPWDC ends at 30.
        /// </summary>
        public enum CompatibilityEnum
        {
            PN0,
            PN1,
            SPN,
            SFE1,
            SFE2,
            SFE3,
            SFE4,
            VGP,
            VFDC,
            C1CT,
            CTVU,
            NCV,
            VCAL,
            PWVU,
            PWT,
            O1CT,
            O1CG,
            O2CT,
            O2CG,
            CODA,
            CODB,
            CODC,
            OCCT,
            /// <summary>
            /// O3CG, SM_Version and SFMPWDA to SFMPWDC follow this explicit value as 26 to 30, and
            /// UpdatePasswordInModel relies on SFMPWDA being 28.
            /// </summary>
            O3CT = 25,
            O3CG,
            SM_Version,
            SFMPWDA,
            SFMPWDB,
            SFMPWDC
        };

        #endregion Variables

        #region Private Variables

        /// <summary>
        /// Gives access to the parameter model (ParametersManager), the communication stack
        /// (ProtocolsManager) and the kernel file services; most methods use it without a null
        /// check, so it must be non-null for them.
        /// </summary>
        private IDeviceBrick _deviceBrick;
        /// <summary>
        /// Relative location of the binary-serialized family/firmware/reference collection;
        /// GetSupportedFirmwareList either extracts it from the zipped data folder or resolves it
        /// against the absolute data path.
        /// </summary>
        private const string _ReferenceFilterConfigurationFilePath = "data\\TopologyFiles\\ReferenceFilterConfiguration";
        /// <summary>
        /// Separate parameter manager used by UpdateValueInModel; the constructor does not set it,
        /// and while it is null UpdateValueInModel writes nothing.
        /// </summary>
        DtmParameterManagerBrick _lanratraParametersManagerBrick;
        private const string DeviceModuleElementId = "#DEV#Drive#DeviceModule.CD.ParameterModel";
        /// <summary>
        /// Topology-model attribute paths that GetProjectTopologyInfo reads and UpdateDTMTopology
        /// writes; the Drive paths sit under CFG#System_Temp, and the option-board name and
        /// reference paths sit under their own OB1 to OB3 configurations.
        /// </summary>
        private const string REFERENCE_PATH =
            "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_Reference";

        private const string FIRMWARWE_VERSION_PATH =
            "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_Firmware Version";

        /// <summary>
        /// Slots A, B and C are stored in the O1CT, O2CT and O3CT attributes. UpdateDTMTopology
        /// writes the slot text from a TopologyInfo into them, and GetDriveTopologyInfo produces
        /// that text as decimal numbers.
        /// </summary>
        private const string SLOTA_PATH =
            "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_O1CT";

        private const string SLOTB_PATH =
            "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_O2CT";

        private const string SLOTC_PATH =
            "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_O3CT";

        private const string O3SV_PATH =
             "MDL#Topology|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_O3SV";

        private const string SLOTANAME_PATH =
            "MDL#Topology|CFG#OB1_Temp|PRM#OB1_Identification|ATB#OB1_Name";

        private const string SLOTBNAME_PATH =
            "MDL#Topology|CFG#OB2_Temp|PRM#OB2_Identification|ATB#OB2_Name";

        private const string SLOTCNAME_PATH =
            "MDL#Topology|CFG#OB3_Temp|PRM#OB3_Identification|ATB#OB3_Name";

        private const string SLOTA_REFERENCE_PATH =
            "MDL#Topology|CFG#OB1_Temp|PRM#OB1_Identification|ATB#OB1_Reference";

        private const string SLOTB_REFERENCE_PATH =
            "MDL#Topology|CFG#OB2_Temp|PRM#OB2_Identification|ATB#OB2_Reference";

        private const string SLOTC_REFERENCE_PATH =
            "MDL#Topology|CFG#OB3_Temp|PRM#OB3_Identification|ATB#OB3_Reference";

        private const string SM_Version_PATH =
            "MDL#Topology|CFG#OB3_Temp|PRM#OB3_Identification|";

        private const string WCAL_PATH =
             "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_WCAL";

        /// <summary>
        /// Property path (PPT#SupportedValues) under the firmware attribute. GetDriveTopologyInfo
        /// only checks whether it exists; when it does, a firmware version that is not supported is
        /// replaced by the newest supported one.
        /// </summary>
        private const string SUPPORTED_FIRMWARE =
            "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_Firmware Version|PPT#SupportedValues";

        /// <summary>
        /// Holds the standard-mode flag as the text "YES" or "NO"; UpdateDTMTopology writes it, and
        /// GetProjectTopologyInfo treats only an exact "YES" as true.
        /// </summary>
        private const string STANDARD_MODE_PATH =
            "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_IsStandardMode";

        /// <summary>
        /// Receives the OCCT index text ("0", "1" or "2") that UpdateDTMTopology picks from the
        /// drive family.
        /// </summary>
        private const string DRIVE_OCCT_PATH =
            "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_OCCT";

        private const string DRIVE_HARDWARETYPE_PATH =
            "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_HardwareType";

        private const string DRIVE_IP_PATH_MODEL =
            "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_IP";

        private const string DRIVE_COUNTRY_STANDARD =
            "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_Country Standard";

        private const string DRIVE_SUPPLY_VOLTAGE_PATH_MODEL =
            "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_Supply Voltage";

        private const string DRIVE_NOMINALPOWER_PATH_MODEL =
            "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_Nominal Power";

        private const string DRIVE_NOMINALCURRENT_PATH_MODEL =
            "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_Nominal Current";

        /// <summary>
        /// Receives a display name for the module type, which UpdateDTMTopology writes for each
        /// known family except Standard and the IP21 variants.
        /// </summary>
        private const string MCE_SELECTED_ITEM_PATH =
            "MDL#Topology|CFG#MCE_Temp|PRM#MCE_Identification|ATB#MCE_Name";

        private const string DRIVE_FAMILY_SELECTED_ITEM_PATH =
           "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_Family";

        /// <summary>
        /// Family name checked along with "APMStandard" and "APMLowHarmonic" when the nominal power
        /// text is built.
        /// </summary>
        private const string APMLSTD = "APMLStandard";
        /// <summary>
        /// Appended to a firmware version to mark a shadow drive, so "V1.2IEXX" becomes
        /// "V1.2IEXX_Shadow"; the supported-firmware check accepts a version in either form.
        /// </summary>
        private const string ShadowSuffix = "_Shadow";
        /// <summary>
        /// The two C1CT values that mark a shadow drive. GetDriveVersionWithSuffixShadow compares
        /// them with the value read from the drive, and IsShadowDrive compares them with the text
        /// of the current-model attribute.
        /// </summary>
        private const ushort ShadowC1Ct = 76;
        private const ushort ShadowC1CtInternal = 26956;

        #endregion Private Variables

        #region Public Functions

        /// <summary>
        /// Keeps the device brick for all later reads and writes; nothing is read from the drive or
        /// the model here.
        /// </summary>
        public IdentificationTools(IDeviceBrick deviceBrick)
        {
            _deviceBrick = deviceBrick;
        }

        /// <summary>
        /// Converts the raw bytes from getDeviceCompatDatas into the 32-word layout indexed by
        /// CompatibilityEnum, using the same parser as the direct drive read.
        /// </summary>
        public ushort[] GetDeviceCompatibilityDatas()
        {
            return parseCompatData(getDeviceCompatDatas());
        }

        public void UpdateSafetyModuleVersion(ushort[] driveCompatData)
        {
        }
        /// <summary>
        /// Copies the three safety-password words at indexes 28, 29 and 30 (SFMPWDA to SFMPWDC)
        /// into the parameters named after those members under Safety_Password_Conf_Path.
        /// driveCompatData must have at least 31 entries; arrays from parseCompatData have 32.
        /// </summary>
        public void UpdatePasswordInModel(ushort[] driveCompatData)
        {
            CompatibilityEnum[] Drives = new[] { CompatibilityEnum.SFMPWDA, CompatibilityEnum.SFMPWDB, CompatibilityEnum.SFMPWDC };
            for (int i = 0; i < Drives.Length; i++)
            {
                // For i = 1 this reads driveCompatData[29] and writes it to
                // "MDL#DeviceParameters|CFG#SafetyPwdConf|PRM#SFMPWDB|ATB#Value".
                UpdateValueInModel(Drives[i].ToString(), driveCompatData[(i + (int)CompatibilityEnum.SFMPWDA)], Safety_Password_Conf_Path);
            }
        }

        /// <summary>
        /// Writes a value to any attribute of the device brick's parameter model, addressed by its
        /// full path. It does nothing when the brick, its manager or the attribute is missing. The
        /// trailing true is passed to ChangeFrom, as in every other write in this class.
        /// </summary>
        public void UpdateValueInTopologyModel(string path, ushort value)
        {
            if (_deviceBrick != null && _deviceBrick.ParametersManager != null)
            {
                var attrib = _deviceBrick.ParametersManager.GetAttribute(path);
                if (attrib != null)
                {
                    attrib.ChangeFrom(this, value, true);
                }
            }
        }

        /// <summary>
        /// Writes one parameter's Value attribute through the separate parameter manager brick, at
        /// root + "PRM#" + paramId + "|ATB#Value". Nothing happens when that brick, its port or the
        /// attribute is missing, or when the attribute is not an IAttribute.
        /// </summary>
        public void UpdateValueInModel(string paramId, ushort value, string path = MDL_path)
        {
            if (_lanratraParametersManagerBrick != null && _lanratraParametersManagerBrick.parameterManagerPort != null)
            {
                string paramOrAttPath = string.Format("PRM#{0}", paramId);
                var attrib = _lanratraParametersManagerBrick.parameterManagerPort.GetAttribute(path + paramOrAttPath + ATB_Value);
                if (attrib != null && attrib is ParametersManager.Valorizations.Attributes.IAttribute)
                {
                    attrib.ChangeFrom(this, value, true);
                }
            }
        }
        #endregion Public Functions

        #region Protected Functions

        #endregion Protected Functions

        #region Private Functions

        /// <summary>
        /// Gives the same result as ExecuteDeviceCompatibility: the drive's compatibility words, or
        /// null when the read fails.
        /// </summary>
        public ushort[] GetDriveCompatibilityData()
        {
            return ExecuteDeviceCompatibility();
        }

        /// <summary>
        /// Reads object 144 from the drive with the ReadObjects service and parses the bytes into
        /// 32 words. Returns null rather than an empty array when the reply lacks the
        /// bool/ReadObjectResult[] shape, holds other than exactly one result, or that result
        /// carries no bytes.
        /// </summary>
        public ushort[] ExecuteDeviceCompatibility()
        {
            ushort[] driveCompatData = null;
            object[] messageToSend = new object[] { (ushort)144 };

            object[] objResponse = _deviceBrick.ProtocolsManager.ExecuteCommunicationService(ReadObjectsActionID, messageToSend);
            // Only the type of the leading element is tested here, not whether the bool is true.
            if (objResponse != null
                && objResponse.Length > 0
                && objResponse[0] is bool
                && objResponse[1] is ReadObjectResult[])

            {
                ReadObjectResult[] results = (ReadObjectResult[])objResponse[1];
                // Exactly one result with a non-empty byte array is needed; anything else leaves
                // driveCompatData null.
                if (results != null
                    && results.Length == 1
                    && results[0].value != null
                    && results[0].value.Length > 0)
                {
                    //Parse received data
                    driveCompatData = parseCompatData(results[0].value);
                }
            }
            return driveCompatData;
        }

        /// <summary>
        /// Turns a big-endian byte stream into ushort words, two bytes per word, in a fixed
        /// 32-entry array. A shorter input leaves the remaining entries at 0, a trailing odd byte
        /// is ignored, and at most 31 words are filled, so entry 31 stays 0.
        /// </summary>
        private ushort[] parseCompatData(byte[] compatData)
        {
            ushort[] data = new ushort[32];
            byte[] wordBytes = new byte[2];
            for (int i = 0; i < compatData.Length / 2; i++)
            {
                // Stops before index 31, so any bytes beyond the first 62 are not read.
                if (31 == i)
                {
                    break;
                }
                // The bytes are swapped before BitConverter so that on a little-endian machine the
                // first byte becomes the high byte: bytes 0x01, 0x02 give 0x0102 = 258.
                wordBytes[0] = compatData[i * 2 + 1];
                wordBytes[1] = compatData[i * 2];
                data[i] = BitConverter.ToUInt16(wordBytes, 0);
            }

            return data;
        }

        /// <summary>
        /// Combines two bytes with the first as the high byte: GetWord(0x12, 0x34) returns 0x1234.
        /// </summary>
        protected static ushort GetWord(byte firstByte, byte secondByte)
        {
            return (ushort)((firstByte << 8) | (secondByte));
        }

        /// <summary>
        /// Reads the identification already stored in the DTM topology model, not from the drive,
        /// into a new TopologyInfo; a missing attribute leaves its field at the TopologyInfo
        /// default. Reference, firmware, slot, family and standard-mode fields come from the
        /// attributes UpdateDTMTopology writes, while the slot names come from the option-board
        /// name attributes.
        /// </summary>
        public TopologyInfo GetProjectTopologyInfo()
        {
            TopologyInfo topoloyInfoObj = new TopologyInfo();
            ParametersManager.Valorizations.Attributes.IAttribute paraAttribute;
            paraAttribute = _deviceBrick.ParametersManager.GetAttribute(REFERENCE_PATH);
            if (paraAttribute != null)
            {
                topoloyInfoObj.Reference = paraAttribute.AsString();
            }

            paraAttribute = _deviceBrick.ParametersManager.GetAttribute(FIRMWARWE_VERSION_PATH);
            if (paraAttribute != null)
            {
                topoloyInfoObj.FirmwareVersion = paraAttribute.AsString();
            }

            paraAttribute = _deviceBrick.ParametersManager.GetAttribute(SLOTA_PATH);
            if (paraAttribute != null)
            {
                topoloyInfoObj.SlotA = paraAttribute.AsString();
            }

            paraAttribute = _deviceBrick.ParametersManager.GetAttribute(SLOTB_PATH);
            if (paraAttribute != null)
            {
                topoloyInfoObj.SlotB = paraAttribute.AsString();
            }

            paraAttribute = _deviceBrick.ParametersManager.GetAttribute(SLOTC_PATH);
            if (paraAttribute != null)
            {
                topoloyInfoObj.SlotC = paraAttribute.AsString();
            }

            paraAttribute = _deviceBrick.ParametersManager.GetAttribute(SLOTANAME_PATH);
            if (paraAttribute != null)
            {
                topoloyInfoObj.SlotAName = paraAttribute.AsString();
            }

            paraAttribute = _deviceBrick.ParametersManager.GetAttribute(SLOTBNAME_PATH);
            if (paraAttribute != null)
            {
                topoloyInfoObj.SlotBName = paraAttribute.AsString();
            }

            paraAttribute = _deviceBrick.ParametersManager.GetAttribute(SLOTCNAME_PATH);
            if (paraAttribute != null)
            {
                topoloyInfoObj.SlotCName = paraAttribute.AsString();
            }

            paraAttribute = _deviceBrick.ParametersManager.GetAttribute(DRIVE_FAMILY_SELECTED_ITEM_PATH);
            if (paraAttribute != null)
            {
                topoloyInfoObj.Family = paraAttribute.AsString();
            }

            paraAttribute = _deviceBrick.ParametersManager.GetAttribute(STANDARD_MODE_PATH);
            if (paraAttribute != null)
            {
                // Only the exact, case-sensitive text "YES" gives true; "NO", "yes" or any other
                // text gives false.
                topoloyInfoObj.IsStandardMode = (paraAttribute.AsString().Equals("YES")) ? true : false;
            }

            return topoloyInfoObj;
        }

        /// <summary>
        /// Orders firmware versions by their numeric parts, so "V10.1IEXX" comes after "V9.1IEXX";
        /// equal numbers are ordered as text.
        /// </summary>
        public static int CompareFirmwareVersions(string first, string second)
        {
            // Keeps only digits and dots before parsing, so "V10.1IEXX" becomes "10.1" and
            // "V1.2IEXX_Shadow" becomes "1.2". A null, or text that is not a valid version of two
            // to four parts (such as "V9IEXX", which leaves "9"), counts as 0.0.
            Func<string, Version> parse = firmware => Version.TryParse(new string((firmware ?? string.Empty).Where(c => char.IsDigit(c) || c == '.').ToArray()), out var version) ? version : new Version(0, 0);
            int compared = parse(first).CompareTo(parse(second));
            // Equal numeric versions fall back to an ordinal text comparison, so "V1.2IEXX" sorts
            // before "V1.2IEXX_Shadow" because it is a prefix of it.
            return compared != 0 ? compared : string.CompareOrdinal(first, second);
        }

        /// <summary>
        /// Collects the distinct, non-empty firmware versions listed in the reference filter
        /// configuration file, in order of first appearance. An entry may hold several versions
        /// separated by '|', and each is added on its own. Returns an empty list when the kernel is
        /// missing or the file does not deserialize to the expected collection.
        /// </summary>
        public List<string> GetSupportedFirmwareList()
        {
            List<string> firmwareToUpdate = new List<string>();
            if (_deviceBrick != null && _deviceBrick.Kernel != null)
            {

                string filePath;
                //  Check for Zipped Data Folder
                if (_deviceBrick.Kernel != null && _deviceBrick.Kernel.FilesManager.DataFolderZipped)
                {
                    // With a zipped data folder the file must first be extracted, and the first
                    // path returned by the extraction is used.
                    filePath = _deviceBrick.Kernel.FilesManager.ExtractFileToIsoLatedStorage(_ReferenceFilterConfigurationFilePath)[0];
                }
                else
                {
                    filePath = _deviceBrick.Kernel.GetFullAbsoluteDataPath(null, _ReferenceFilterConfigurationFilePath);
                }
                // Opened read-only with FileShare.Read so other readers can open the file at the
                // same time; the using block closes it even if deserialization throws.
                using (Stream stream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    // The file is a BinaryFormatter stream. The 'as' cast gives null, and so an
                    // empty list, when the stream holds a different type.
                    var collection = bf.Deserialize(stream) as FamilyFirmwareReferenceInfoCollection;
                    if (collection != null)
                    {
                        foreach (var item in collection.FamilyFirmWareReferenceInfoCollObj)
                        {
                            if (item != null)
                            {
                                // The duplicate and empty checks run on each part, so
                                // "V1.1IEXX|V1.2IEXX" adds two entries and an entry such as
                                // "V1.1IEXX||" adds only its non-empty version.
                                if (item.FirmWareVersion.Contains("|"))
                                {
                                    var parts = item.FirmWareVersion.Split('|');
                                    for (int i = 0; i < parts.Length; i++)
                                    {
                                        if (!firmwareToUpdate.Contains(parts[i]) && !string.IsNullOrEmpty(parts[i]))
                                        {
                                            firmwareToUpdate.Add(parts[i]);
                                        }
                                    }
                                    // Skips the single-value check below, which would otherwise
                                    // add the whole '|'-joined text as one more entry.
                                    continue;
                                }
                                if (!firmwareToUpdate.Contains(item.FirmWareVersion) && !string.IsNullOrEmpty(item.FirmWareVersion))
                                {
                                    firmwareToUpdate.Add(item.FirmWareVersion);
                                }
                            }
                        }
                    }
                }

            }
            return firmwareToUpdate;
        }

        /// <summary>
        /// Reads the drive's identity live: object 1 is decoded as the reference, object 2 as the
        /// firmware version, and objects 138, 139 and 140 as the slot A, B and C words. All five
        /// reads are sent before any reply is examined. Each reply is accepted only with exactly
        /// two elements, a bool and one ReadObjectResult, and a field whose read fails keeps its
        /// default.
        /// </summary>
        public TopologyInfo GetDriveTopologyInfo()
        {
            TopologyInfo topoloyInfoObj = new TopologyInfo();
            // Each request is a one-element object array holding the object number as a ushort,
            // which is the form ReadObjects is called with throughout this class.
            object[] referenceMsg = new object[] { (ushort)1 };
            object[] fwVersionMsg = new object[] { (ushort)2 };
            object[] slotAMsg = new object[] { (ushort)138 };
            object[] slotBMsg = new object[] { (ushort)139 };
            object[] slotCMsg = new object[] { (ushort)140 };
            object objResponse = null;

            objResponse = _deviceBrick.ProtocolsManager.ExecuteCommunicationService(ReadObjectsActionID, referenceMsg);
            // referenceResult holds the reply to object 2, the firmware-version read; the
            // reference reply is in objResponse.
            object[] referenceResult = _deviceBrick.ProtocolsManager.ExecuteCommunicationService(ReadObjectsActionID, fwVersionMsg);
            object[] slotAResult = _deviceBrick.ProtocolsManager.ExecuteCommunicationService(ReadObjectsActionID, slotAMsg);
            object[] slotBResult = _deviceBrick.ProtocolsManager.ExecuteCommunicationService(ReadObjectsActionID, slotBMsg);
            object[] slotCResult = _deviceBrick.ProtocolsManager.ExecuteCommunicationService(ReadObjectsActionID, slotCMsg);
            /*---------------------------------Reference--------------------------*/
            if (objResponse != null && ((object[])objResponse).Length == 2 && ((object[])objResponse)[0] is bool && ((object[])objResponse)[1] is ReadObjectResult[])
            {
                ReadObjectResult[] results = (ReadObjectResult[])((object[])objResponse)[1];
                if (results != null && results.Length == 1)
                {
                    ReadObjectResult result = results[0];
                    if (result.value != null && result.value.Length > 0)
                    {
                        // The reference bytes are taken as ASCII text exactly as received, with no
                        // trimming.
                        string Reference = Encoding.ASCII.GetString(result.value);
                        topoloyInfoObj.Reference = Reference;
                    }
                }
            }
            /*-----------------------Firmware version------------*/
            if (referenceResult != null && ((object[])referenceResult).Length == 2 && ((object[])referenceResult)[0] is bool && ((object[])referenceResult)[1] is ReadObjectResult[])
            {
                ReadObjectResult[] results = (ReadObjectResult[])((object[])referenceResult)[1];
                if (results != null && results.Length == 1 && results[0].value != null && results[0].value.Length >= 4)
                {
                    // This read requires the value to be non-null and at least four bytes long
                    // before building the version string.
                    string fwVersion = Encoding.ASCII.GetString(results[0].value);
                    // Turns the four ASCII digits into the "V<major>.<minor>IEXX" form, e.g.
                    // "0102" into "V1.2IEXX".
                    string fwVersionString = BuildFirmwareVersion(fwVersion);
                    if (_deviceBrick.ParametersManager.GetAttribute(SUPPORTED_FIRMWARE) != null)// if Supported firmware Exist, Ignore the interne firmware
                    {
                        // The supported list is loaded from the reference filter file again on
                        // each call.
                        var firmwareList = GetSupportedFirmwareList();
                        if (firmwareList != null)
                        {
                            // Sorting in place with CompareFirmwareVersions puts the highest
                            // version last, and the fallback below depends on that order.
                            firmwareList.Sort(CompareFirmwareVersions);
                            // Used for Dowload when user reads a firmware that is not in Dtm,and jumps to latest firmware
                            topoloyInfoObj.FWToUpdate = fwVersionString;
                            if (!firmwareList.Contains(fwVersionString) && !firmwareList.Contains(fwVersionString + ShadowSuffix))
                            {
                                // When the firmware read from the drive is not in the supported
                                // list, plain or with the shadow suffix, the highest entry is
                                // used instead. An empty list would make this index -1.
                                fwVersionString = firmwareList[firmwareList.Count - 1];
                            }
                        }
                    }
                    // FirmwareVersion ends up as the version read from the drive when it is
                    // supported or no supported list applies, and otherwise as the highest
                    // supported entry; FWToUpdate keeps the version read from the drive.
                    topoloyInfoObj.FirmwareVersion = fwVersionString;
                }
            }
            /*---------------------------Slot info ------------------*/
            if (slotAResult != null && ((object[])slotAResult).Length == 2 && ((object[])slotAResult)[0] is bool && ((object[])slotAResult)[1] is ReadObjectResult[])
            {
                ReadObjectResult[] results = (ReadObjectResult[])((object[])slotAResult)[1];

                if (results != null && results.Length == 1)
                {
                    ReadObjectResult result = results[0];
                    if (result.value != null && result.value.Length > 0)
                    {
                        // The two slot bytes form a big-endian signed word: 0x00, 0x05 gives "5"
                        // and 0xFF, 0xFF gives "-1". Only the first two bytes are used.
                        short value = BitConverter.ToInt16(new byte[] { result.value[1], result.value[0] }, 0);
                        topoloyInfoObj.SlotA = value.ToString();
                    }
                }
            }
            if (slotBResult != null && ((object[])slotBResult).Length == 2 && ((object[])slotBResult)[0] is bool && ((object[])slotBResult)[1] is ReadObjectResult[])
            {
                ReadObjectResult[] results = (ReadObjectResult[])((object[])slotBResult)[1];

                if (results != null && results.Length == 1)
                {
                    ReadObjectResult result = results[0];
                    if (result.value != null && result.value.Length > 0)
                    {
                        // Same big-endian signed decoding as slot A.
                        short value = BitConverter.ToInt16(new byte[] { result.value[1], result.value[0] }, 0);
                        topoloyInfoObj.SlotB = value.ToString();
                    }
                }
            }
            if (slotCResult != null && ((object[])slotCResult).Length == 2 && ((object[])slotCResult)[0] is bool && ((object[])slotCResult)[1] is ReadObjectResult[])
            {
                ReadObjectResult[] results = (ReadObjectResult[])((object[])slotCResult)[1];

                if (results != null && results.Length == 1)
                {
                    ReadObjectResult result = results[0];
                    if (result.value != null && result.value.Length > 0)
                    {
                        // Same big-endian signed decoding as slots A and B.
                        short value = BitConverter.ToInt16(new byte[] { result.value[1], result.value[0] }, 0);
                        topoloyInfoObj.SlotC = value.ToString();
                    }
                }
            }

            return topoloyInfoObj;
        }

        /// <summary>
        /// Reads parameter 64474 with ReadParamsNonCons and returns its value. It returns 0 when
        /// the reply is not a two-element array whose first element is true, or when the result
        /// count differs from the one requested.
        /// </summary>
        public ushort GetEFW1ValueFromDrive()
        {
            // 0 is also the failure result, so a parameter that really holds 0 cannot be told
            // apart from a failed read.
            ushort eFW1Value = 0;
            object[] nonConscParametersToRead = new object[] { (ushort)64474 };
            object objResponse = _deviceBrick.ProtocolsManager.ExecuteCommunicationService("ReadParamsNonCons", nonConscParametersToRead);
            // Unlike the object reads, the leading bool must be true here; the second element is
            // then cast straight to ReadParamResult[].
            if (objResponse != null && ((object[])objResponse).Length == 2 && ((object[])objResponse)[0] is bool && (bool)((object[])objResponse)[0])
            {
                ReadParamResult[] results = (ReadParamResult[])((object[])objResponse)[1];
                if (results != null && results.Length == nonConscParametersToRead.Length)
                {
                    // Only one parameter is requested, so this loop assigns once; if there were
                    // several results, the last would win.
                    for (int i = 0; i < results.Length; i++)
                    {
                        eFW1Value = (ushort)(results[i].value);
                    }
                }
            }
            return eFW1Value;
        }

        /// <summary>
        /// Builds "V" + first digit pair + "." + second pair + "IEXX" from the first four
        /// characters, dropping a '0' only in the first place of each pair. "0102" gives
        /// "V1.2IEXX", "1203" gives "V12.3IEXX" and "1000" gives "V10.0IEXX". The input needs at
        /// least four characters, and any after the fourth are ignored.
        /// </summary>
        private string BuildFirmwareVersion(string version)
        {
            // Result Version Format is like "V1.0IEXX"
            StringBuilder fwVersionStringBuildder = new StringBuilder("V");
            if (('0' != version[0]))
            {
                fwVersionStringBuildder.Append(version[0]);
            }
            fwVersionStringBuildder.Append(version[1]).Append(".");
            if (('0' != version[2]))
            {
                fwVersionStringBuildder.Append(version[2]);
            }
            fwVersionStringBuildder.Append(version[3]).Append("IEXX");
            return fwVersionStringBuildder.ToString();
        }

        /// <summary>
        /// Decodes the first two bytes of the first result as a big-endian signed word and returns
        /// it as decimal text. It returns an empty string when the result count differs from
        /// expectedResultLength or the first value is empty. isSuccess is only ever set to true
        /// here, so the caller must start it at false to detect a failure.
        /// </summary>
        private string GetSlotInformation(ReadObjectResult[] results, int expectedResultLength, ref bool isSuccess)
        {
            string slotNo = string.Empty;
            if (results != null && results.Length == expectedResultLength)
            {
                if (results[0].value != null && results[0].value.Length > 0)
                {
                    isSuccess = true;
                    short value = BitConverter.ToInt16(new byte[] { results[0].value[1], results[0].value[0] }, 0);
                    slotNo = value.ToString();
                }
            }
            return slotNo;
        }

        /// <summary>
        /// Reads the given parameter numbers in one ReadParamsNonCons call and returns their values
        /// in request order. Any failure, such as a false status flag or a result count that
        /// differs from the request, gives an empty array rather than null, so callers can test
        /// Length.
        /// </summary>
        public ushort[] GetNonConscParametersFromDrive(object[] nonConscParametersToRead)
        {
            const ushort expectedReplyLength = 0x2;
            ushort[] arrayToSend = null;
            object objResponse = _deviceBrick.ProtocolsManager.ExecuteCommunicationService("ReadParamsNonCons", nonConscParametersToRead);
            // expectedReplyLength is the expected element count of the reply: a status bool and a
            // result array.
            if (objResponse != null && ((object[])objResponse).Length == expectedReplyLength && ((object[])objResponse)[0] is bool && (bool)((object[])objResponse)[0])
            {
                // 'as' turns a second element of another type into null, which the next check
                // rejects.
                ReadParamResult[] results = ((object[])objResponse)[1] as ReadParamResult[];
                if (results != null && results.Length == nonConscParametersToRead.Length)
                {
                    arrayToSend = new ushort[nonConscParametersToRead.Length];
                    for (int i = 0; i < nonConscParametersToRead.Length; i++)
                    {
                        arrayToSend[i] = (ushort)(results[i].value);
                    }
                    return arrayToSend;
                }
            }
            return new ushort[0];
        }

        /// <summary>
        /// Looks up the drive's reference in the binary config file and, when it is found, writes
        /// the matching IP, country standard, supply voltage, nominal power and nominal current
        /// into the topology model. If no reference matches, the model is left unchanged.
        /// driveTopologyInfo.Reference must not be null, because CheckForReferenceCompatibility
        /// calls string methods on it.
        /// </summary>
        internal void UpdateDtmInternalTopology(string binaryConfigFilePath, TopologyInfo driveTopologyInfo)
        {
            // The lookup reads binaryConfigFilePath, not the reference filter file used for the
            // firmware list, though both are read as the same collection type.
            var referenceInfo = CheckForReferenceCompatibility(driveTopologyInfo.Reference, binaryConfigFilePath);
            if (referenceInfo != null)
            {
                ParametersManager.Valorizations.Attributes.IAttribute paraObj;
                // IP and country standard are copied from the matching reference entry as they
                // stand.
                paraObj = _deviceBrick.ParametersManager.GetAttribute(DRIVE_IP_PATH_MODEL);
                if (paraObj != null)
                {
                    paraObj.ChangeFrom(this, referenceInfo.IP, true);
                }
                paraObj = _deviceBrick.ParametersManager.GetAttribute(DRIVE_COUNTRY_STANDARD);
                if (paraObj != null)
                {
                    paraObj.ChangeFrom(this, referenceInfo.CountryStandard, true);
                }

                paraObj = _deviceBrick.ParametersManager.GetAttribute(DRIVE_SUPPLY_VOLTAGE_PATH_MODEL);
                if (paraObj != null)
                {
                    // When the drive info carries a ThreePhase value, the single-phase voltage is
                    // written, taken from the drive info if it has one and from the reference
                    // otherwise. When the drive info has no ThreePhase value, the reference's
                    // ThreePhase is written.
                    if (!string.IsNullOrEmpty(driveTopologyInfo.ThreePhase))
                    {
                        if (string.IsNullOrEmpty(driveTopologyInfo.SinglePhase))
                        {
                            paraObj.ChangeFrom(this, referenceInfo.SinglePhase, true);
                        }
                        else
                        {
                            paraObj.ChangeFrom(this, driveTopologyInfo.SinglePhase, true);
                        }
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(driveTopologyInfo.ThreePhase))
                        {
                            paraObj.ChangeFrom(this, referenceInfo.ThreePhase, true);
                        }
                        else
                        {
                            paraObj.ChangeFrom(this, driveTopologyInfo.ThreePhase, true);
                        }
                    }
                }
                paraObj = _deviceBrick.ParametersManager.GetAttribute(DRIVE_NOMINALPOWER_PATH_MODEL);
                if (paraObj != null)
                {
                    // For the three APM families the power text joins Power and HP where both
                    // exist, e.g. Power "75" and HP "100" give "75/100", and an empty side is left
                    // out; other families get Power alone.
                    if (referenceInfo.Family == "APMStandard" || referenceInfo.Family == "APMLowHarmonic" || referenceInfo.Family == APMLSTD)
                    {
                        if (string.IsNullOrEmpty(referenceInfo.HP))
                        {
                            paraObj.ChangeFrom(this, referenceInfo.Power, true);
                        }
                        else if (string.IsNullOrEmpty(referenceInfo.Power))
                        {
                            paraObj.ChangeFrom(this, referenceInfo.HP, true);
                        }
                        else
                        {
                            paraObj.ChangeFrom(this, referenceInfo.Power + "/" + referenceInfo.HP, true);
                        }
                    }
                    else
                    {
                        paraObj.ChangeFrom(this, referenceInfo.Power, true);
                    }
                }
                paraObj = _deviceBrick.ParametersManager.GetAttribute(DRIVE_NOMINALCURRENT_PATH_MODEL);
                if (paraObj != null)
                {
                    paraObj.ChangeFrom(this, referenceInfo.Current, true);
                }
            }
        }

        /// <summary>
        /// Normalises the product reference by removing a known suffix, then returns the first
        /// ReferenceInfo in the file whose Reference equals it exactly, or null. "X1" to "X5" and
        /// "Z " (with a space) remove two characters, so "ABC123X2" becomes "ABC123". A lone
        /// trailing "X" or "Z" is removed only for references that start with one of the two
        /// prefixes tested.
        /// </summary>
        private ReferenceInfo CheckForReferenceCompatibility(string produtReference, string binaryConfigFilePath)
        {
            if (produtReference.EndsWith("X1") || produtReference.EndsWith("X2") || produtReference.EndsWith("X3") || produtReference.EndsWith("X4") || produtReference.EndsWith("X5") || produtReference.EndsWith("Z "))
            {
                // Remove(Length - 2) drops the whole two-character suffix, so a reference ending
                // in "Z " loses both the Z and the space.
                produtReference = produtReference.Remove(produtReference.Length - 2);
            }
            else if (produtReference.EndsWith("X") || produtReference.EndsWith("Z"))
            {
                // For any other reference, a trailing X or Z is kept as part of the reference for
                // the exact match below.
                if (produtReference.StartsWith("ATV660") || produtReference.StartsWith("ATV680"))
                {
                    produtReference = produtReference.Remove(produtReference.Length - 1);
                }
            }

            // The whole file is deserialized on each call, and the search stops at the first match
            // across all families.
            using (Stream stream = File.Open(binaryConfigFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                BinaryFormatter bf = new BinaryFormatter();
                var collection = bf.Deserialize(stream) as FamilyFirmwareReferenceInfoCollection;
                if (collection != null)
                {
                    foreach (var item in collection.FamilyFirmWareReferenceInfoCollObj)
                    {
                        if (item != null)
                        {
                            foreach (var reference in item.ReferenceInfoCollection)
                            {
                                // Matching is exact and case-sensitive after normalisation; a
                                // reference listed under several families returns the entry from
                                // the first family in file order.
                                if (reference != null && reference.Reference == produtReference)
                                {
                                    return reference;
                                }
                            }
                        }
                    }
                }

            }
            return null;
        }

        /// <summary>
        /// Writes a TopologyInfo into the DTM topology model: the reference, the firmware version,
        /// the family with its derived hardware type and OCCT index, the standard-mode flag, and
        /// the three slots with their references.
        /// </summary>
        internal void UpdateDTMTopology(TopologyInfo driveTopologyInfo)
        {
            TopologyInfo topoloyInfoObj = new TopologyInfo();
            ParametersManager.Valorizations.Attributes.IAttribute paraAttribute;
            paraAttribute = _deviceBrick.ParametersManager.GetAttribute(REFERENCE_PATH);
            if (paraAttribute != null)
            {
                paraAttribute.ChangeFrom(this, driveTopologyInfo.Reference, true);
            }

            paraAttribute = _deviceBrick.ParametersManager.GetAttribute(FIRMWARWE_VERSION_PATH);
            if (paraAttribute != null)
            {
                // The suffix is appended to the caller's driveTopologyInfo object itself, so
                // calling again with the same object on a shadow drive appends it a second time.
                if (IsShadowDrive())
                {
                    driveTopologyInfo.FirmwareVersion = driveTopologyInfo.FirmwareVersion + ShadowSuffix;
                }
                paraAttribute.ChangeFrom(this, driveTopologyInfo.FirmwareVersion, true);
            }

            // The family decides the hardware type and OCCT index; with no family, those
            // attributes and the module selection are left as they are.
            if (!string.IsNullOrEmpty(driveTopologyInfo.Family))
            {
                paraAttribute = _deviceBrick.ParametersManager.GetAttribute(DRIVE_FAMILY_SELECTED_ITEM_PATH);
                if (paraAttribute != null)
                {
                    paraAttribute.ChangeFrom(this, driveTopologyInfo.Family, true);
                }

                string occtIndex = string.Empty;
                string hardWareTypeString = string.Empty;
                // Each known family sets an OCCT index, a hardware-type resource text and, except
                // for Standard and IP21, a display name for the module selection. For example,
                // "MCELHD" gives OCCT "1", the Regenerative resource and "MCE Low harmonic drive".
                switch (driveTopologyInfo.Family)
                {
                    #region Select the appropriate values for OCCT and Hardware Type
                    case "Standard":
                        occtIndex = "0";
                        hardWareTypeString = Properties.Resources.Standard;
                        break;
                    case "IP21":
                    case "IP21LHD":
                        occtIndex = "0";
                        hardWareTypeString = Properties.Resources.IP21_LHD;
                        break;
                    case "MCE":
                    case "MCECompact": // MCE Compact
                        occtIndex = "1";
                        paraAttribute = _deviceBrick.ParametersManager.GetAttribute(MCE_SELECTED_ITEM_PATH);
                        if (paraAttribute != null)
                        {
                            paraAttribute.ChangeFrom(this, "MCE Compact Drive", true);
                        }
                        hardWareTypeString = Properties.Resources.HighPerformance;
                        break;
                    case "MCELHD": //MCE LHD
                        occtIndex = "1";
                        paraAttribute = _deviceBrick.ParametersManager.GetAttribute(MCE_SELECTED_ITEM_PATH);
                        if (paraAttribute != null)
                        {
                            paraAttribute.ChangeFrom(this, "MCE Low harmonic drive", true);
                        }
                        hardWareTypeString = Properties.Resources.Regenerative;
                        break;
                    case "APMStandard": //APM SINGLE Drives
                        occtIndex = "0";
                        paraAttribute = _deviceBrick.ParametersManager.GetAttribute(MCE_SELECTED_ITEM_PATH);
                        if (paraAttribute != null)
                        {
                            paraAttribute.ChangeFrom(this, "APM Standard Module", true);
                        }
                        hardWareTypeString = Properties.Resources.APMSingleDrives;
                        break;
                    case "APMLowHarmonic": //APM LHD Drives
                        occtIndex = "0";
                        paraAttribute = _deviceBrick.ParametersManager.GetAttribute(MCE_SELECTED_ITEM_PATH);
                        if (paraAttribute != null)
                        {
                            paraAttribute.ChangeFrom(this, "APM Low Harmonic", true);
                        }
                        hardWareTypeString = Properties.Resources.APMLowHarmonicDrives;
                        break;
                    case "APMLStandard": //APML Standard Drives
                        occtIndex = "1";
                        paraAttribute = _deviceBrick.ParametersManager.GetAttribute(MCE_SELECTED_ITEM_PATH);
                        if (paraAttribute != null)
                        {
                            paraAttribute.ChangeFrom(this, "APM Liquid", true);
                        }
                        hardWareTypeString = Properties.Resources.APMLiquidDrives;
                        break;
                    case "FSP": // FSP
                        occtIndex = "2";
                        paraAttribute = _deviceBrick.ParametersManager.GetAttribute(MCE_SELECTED_ITEM_PATH);
                        if (paraAttribute != null)
                        {
                            paraAttribute.ChangeFrom(this, "Floor Standing Drive", true);
                        }
                        hardWareTypeString = Properties.Resources.FSP;
                        break;
                    case "MultiDrive": // MultiDrive
                        occtIndex = "1";
                        paraAttribute = _deviceBrick.ParametersManager.GetAttribute(MCE_SELECTED_ITEM_PATH);
                        if (paraAttribute != null)
                        {
                            paraAttribute.ChangeFrom(this, "MCE Multi Drive", true);
                        }
                        hardWareTypeString = Properties.Resources.MultiDrive;
                        break;
                    #endregion
                    // An unknown family leaves occtIndex empty, which the checks below use to skip
                    // writing the hardware type and OCCT.
                    default:
                        break;
                }

                paraAttribute = _deviceBrick.ParametersManager.GetAttribute(DRIVE_HARDWARETYPE_PATH);
                // Both writes need a non-empty occtIndex; hardWareTypeString is empty exactly when
                // occtIndex is, since every case sets both.
                if (paraAttribute != null && !string.IsNullOrEmpty(occtIndex))
                {
                    paraAttribute.ChangeFrom(this, hardWareTypeString, true);
                }

                paraAttribute = _deviceBrick.ParametersManager.GetAttribute(DRIVE_OCCT_PATH);
                if (paraAttribute != null && !string.IsNullOrEmpty(occtIndex))
                {
                    paraAttribute.ChangeFrom(this, occtIndex, true);
                }
            }

            // IsStandardMode is nullable here: null leaves the attribute untouched, true writes
            // "YES" and false writes "NO", the text GetProjectTopologyInfo reads back.
            if (driveTopologyInfo.IsStandardMode != null)
            {
                paraAttribute = _deviceBrick.ParametersManager.GetAttribute(STANDARD_MODE_PATH);
                if (paraAttribute != null)
                {
                    if (driveTopologyInfo.IsStandardMode == true)
                    {
                        paraAttribute.ChangeFrom(this, "YES", true);
                    }
                    else
                    {
                        paraAttribute.ChangeFrom(this, "NO", true);
                    }
                }
            }

            // Slots and slot references are written whenever their attribute exists, whatever
            // their value, unlike Family and IsStandardMode, which are skipped when empty or null.
            paraAttribute = _deviceBrick.ParametersManager.GetAttribute(SLOTA_PATH);
            if (paraAttribute != null)
            {
                paraAttribute.ChangeFrom(this, driveTopologyInfo.SlotA, true);
            }

            paraAttribute = _deviceBrick.ParametersManager.GetAttribute(SLOTA_REFERENCE_PATH);
            if (paraAttribute != null)
            {
                paraAttribute.ChangeFrom(this, driveTopologyInfo.SlotAReference, true);
            }

            paraAttribute = _deviceBrick.ParametersManager.GetAttribute(SLOTB_PATH);
            if (paraAttribute != null)
            {
                paraAttribute.ChangeFrom(this, driveTopologyInfo.SlotB, true);
            }

            paraAttribute = _deviceBrick.ParametersManager.GetAttribute(SLOTB_REFERENCE_PATH);
            if (paraAttribute != null)
            {
                paraAttribute.ChangeFrom(this, driveTopologyInfo.SlotBReference, true);
            }

            paraAttribute = _deviceBrick.ParametersManager.GetAttribute(SLOTC_PATH);
            if (paraAttribute != null)
            {
                paraAttribute.ChangeFrom(this, driveTopologyInfo.SlotC, true);
            }

            paraAttribute = _deviceBrick.ParametersManager.GetAttribute(SLOTC_REFERENCE_PATH);
            if (paraAttribute != null)
            {
                paraAttribute.ChangeFrom(this, driveTopologyInfo.SlotCReference, true);
            }
        }

        /// <summary>
        /// Returns the rated voltage stored as text in the model's WCAL attribute. It returns 0
        /// when the attribute is missing or its text is not a whole number from 0 to 65535: "400"
        /// gives 400, while "400V" and "70000" give 0.
        /// </summary>
        public ushort GetDTMRatedVoltage()
        {
            ushort voltage = 0;
            var attribute = _deviceBrick.ParametersManager.GetAttribute(WCAL_PATH);
            if (attribute != null)
            {
                ushort.TryParse(attribute.AsString(), out voltage);
            }
            return voltage;
        }

        /// <summary>
        /// Reads parameter 0xBCD from the drive and returns it as the rated voltage. It returns 0
        /// when the reply is not a bool plus a ReadParamResult array or the result count is wrong.
        /// Unlike GetEFW1ValueFromDrive, the bool is not required to be true.
        /// </summary>
        public ushort GetDriveRatedVoltage()
        {
            ushort voltage = 0;
            ushort[] arrayToReadNonConsc = new ushort[] { 0xbcd };
            // The ushort array is boxed into object[] because ExecuteCommunicationService takes
            // object arguments.
            object[] nonConscParametersToRead = arrayToReadNonConsc.Cast<object>().ToArray();
            object objResponse = _deviceBrick.ProtocolsManager.ExecuteCommunicationService("ReadParamsNonCons", nonConscParametersToRead);
            if (objResponse != null
                && ((object[])objResponse).Length > 0
                && ((object[])objResponse)[0] is bool
                && ((object[])objResponse)[1] is ReadParamResult[])
            {
                var results = (ReadParamResult[])((object[])objResponse)[1];
                if (results != null && results.Length == nonConscParametersToRead.Length)
                {
                    // Convert.ToUInt16 checks the range and throws for values outside 0 to 65535,
                    // where a cast would wrap.
                    voltage = Convert.ToUInt16(results[0].value);
                }
            }
            return voltage;
        }

        /// <summary>
        /// Reads parameter 3401 from the drive and appends ShadowSuffix when it equals either
        /// shadow C1CT value, so "V1.2IEXX" becomes "V1.2IEXX_Shadow". A failed read gives an empty
        /// array, and the version is then returned unchanged.
        /// </summary>
        internal string GetDriveVersionWithSuffixShadow(string driveVersion)
        {
            // 3401 is passed as a ushort inside object[], and GetNonConscParametersFromDrive
            // forwards it unchanged to ReadParamsNonCons.
            var c1ctValues = GetNonConscParametersFromDrive(new object[] { (ushort)3401 });
            if (c1ctValues != null && c1ctValues.Length > 0)
            {
                if (c1ctValues[0] == ShadowC1Ct || c1ctValues[0] == ShadowC1CtInternal)// LoweExtension
                {
                    driveVersion += ShadowSuffix;
                }
            }
            return driveVersion;
        }
        #endregion
        /// <summary>
        /// Model-side counterpart of GetDriveVersionWithSuffixShadow: compares the text of the
        /// current-configuration C1CT attribute with "76" and "26956". A missing brick, manager or
        /// attribute gives a null value and so false.
        /// </summary>
        internal bool IsShadowDrive()
        {
            // The null-conditional chain yields null at the first missing link instead of
            // throwing.
            var value = (_deviceBrick?.ParametersManager?.GetAttribute("MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_C1CT"))?.AsString();
            return (value == ShadowC1Ct.ToString() || value == ShadowC1CtInternal.ToString());
        }
    }
}
