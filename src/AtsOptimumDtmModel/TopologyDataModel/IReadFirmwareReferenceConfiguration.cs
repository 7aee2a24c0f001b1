using System.Collections.Generic;
using System.Linq;

namespace AtsOptimumDtmModel.TopologyDataModel
{
    /// <summary>
    /// Interface class that handles reading of FirmwareReferenceConfiguration
    /// </summary>
    public interface IReadFirmwareReferenceConfiguration
    {
        /// <summary>
        /// To load the Firmware Reference Configuration File
        /// </summary>
        FirmwareReferenceInfoCollection LoadFirmwareReferenceConfiguration();

        /// <summary>
        /// To gets the supported firmware versions from the firmware reference
        /// configuration file
        /// </summary>
        List<string> GetSupportedFirmwareVersions();

        /// <summary>
        ///  To read the MaxCurrent for the given reference.
        /// </summary>
        string GetMaxCurrentForReference(string reference);

        /// <summary>
        /// Validate the reference is supported or not 
        /// </summary>
        bool ValidateReference(string productReference);

        /// <summary>
        /// Validate the firmware version is supported or not 
        /// </summary>
        bool ValidateFirmware(string firmwareVersion);

        /// <summary>
        /// Get the matching references based on the combination of NCD and SCAL
        /// </summary>
        Dictionary<string, ReferenceInfo> GetMatchingReference(string ncd, string scal);
    }
}
