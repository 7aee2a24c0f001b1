/*
 * Gathers the fixed identifiers the ATS basic DTM code refers to: action, operation and session
 * service names, parameter names and numeric addresses, drive identification attribute names, and
 * one list of references. Every member is a compile-time constant except that list, which is a
 * static readonly field.
 */
namespace AtsBasicDtmConstants
{
    using System.Collections.Generic;

    /// <summary>
    /// This class include all the constants exclusively related to the ATS basic DTM
    /// </summary>
    public class CommonConstants
    {
        public const string ReadObjectsActionID = "ReadObjects";

        public const string DeviceParameters = "DeviceParameters";

        public const string RamConfiguration = "RAM";

        public const string C1CTParameter = "C1CT";

        public const string DownloadOperation = "Download";

        public const string UploadOperation = "Upload";

        public const string ConnectOperation = "Connect";

        public const string MlfaAttribute = "Drive_MLFA1";

        public const string CloseSession = "CloseSession";

        public const string OpenSession = "OpenSession";

        public const string GetSessionInfo = "GetSessionInfo";

        public const string ReadParamsNonConsService = "ReadParamsNonCons";

        public const string WriteParamsNonCons = "WriteParamsNonCons";

        public const string MbAddress = "mbAddress";

        public const string Unity = "Unity";

        public const string SecurityTab = "SecurityTab";

        public const string MiniZipExe = "minizip.exe";

        public const string YES = "YES";

        /// <summary>
        /// Parameter addresses are typed ushort, so any new address placed here must lie in the
        /// range 0 to 65535.
        /// </summary>
        public const ushort AddParameterAddres = 6001;

        public const ushort CmiParameterAddress = 8504;

        /// <summary>
        /// Held as a hyphenated upper-case GUID string rather than a Guid, so whether it matches
        /// depends on how callers compare strings.
        /// </summary>
        public const string mbSerialProtocolId = "59629A40-285F-11DB-A98B-0800200C9A66";

        /// <summary>
        /// This value and c1ctValue below are two separate int constants, one written in hex and
        /// one in decimal, and they are not interchangeable.
        /// </summary>
        public const int internalFirmwareC1ctValue = 0x6942;

        public const int c1ctValue = 66;

        public const string SelectedReferencePath = "Drive_Reference";

        /// <summary>
        /// These names contain spaces and must match the attribute names exactly as written.
        /// </summary>
        public const string Drive_Product_SerialNumber = "Drive_Product serial number";

        public const string Drive_Product_FirmwareVersion = "Drive_Display Firmware Version";

        /// <summary>
        /// Card attribute names follow the pattern "Drive_Internal Card N Info." plus a field, for
        /// cards 1, 2, 3 and 8, each with Reference, Version, SerialNumber and Checksum.
        /// </summary>
        public const string Drive_Internal_Card1_Info_Reference = "Drive_Internal Card 1 Info.Reference";

        public const string Drive_Internal_Card1_Info_Version = "Drive_Internal Card 1 Info.Version";

        public const string Drive_Internal_Card1_Info_SerialNumber = "Drive_Internal Card 1 Info.SerialNumber";

        public const string Drive_Internal_Card1_Info_Checksum = "Drive_Internal Card 1 Info.Checksum";

        public const string Drive_Internal_Card2_Info_Reference = "Drive_Internal Card 2 Info.Reference";

        public const string Drive_Internal_Card2_Info_Version = "Drive_Internal Card 2 Info.Version";

        public const string Drive_Internal_Card2_Info_SerialNumber = "Drive_Internal Card 2 Info.SerialNumber";

        public const string Drive_Internal_Card2_Info_Checksum = "Drive_Internal Card 2 Info.Checksum";

        public const string Drive_Internal_Card3_Info_Reference = "Drive_Internal Card 3 Info.Reference";

        public const string Drive_Internal_Card3_Info_Version = "Drive_Internal Card 3 Info.Version";

        public const string Drive_Internal_Card3_Info_SerialNumber = "Drive_Internal Card 3 Info.SerialNumber";

        public const string Drive_Internal_Card3_Info_Checksum = "Drive_Internal Card 3 Info.Checksum";

        public const string Drive_Internal_Card8_Info_Reference = "Drive_Internal Card 8 Info.Reference";

        public const string Drive_Internal_Card8_Info_Version = "Drive_Internal Card 8 Info.Version";

        public const string Drive_Internal_Card8_Info_SerialNumber = "Drive_Internal Card 8 Info.SerialNumber";

        public const string Drive_Internal_Card8_Info_Checksum = "Drive_Internal Card 8 Info.Checksum";

        public const string GetSecureChannelPolicy = "GetSecureChannelPolicy";

        /// <summary>
        /// Only the field reference is readonly; the list contents can still be changed through Add
        /// or Remove, and every reader shares the same instance.
        /// </summary>
        public static readonly List<string> safetyBoardNotSupportedReference = new List<string>() { "ATS430D17S6", "ATS430D32S6", "ATS430D47S6" };
    }
}
