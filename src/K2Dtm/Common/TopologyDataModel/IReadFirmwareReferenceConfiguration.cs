/*
 * Reads the drive reference configuration and queries it by reference, firmware version, or NCV
 * and VCAL values.
 */
using System.Collections.Generic;

namespace K2Dtm.Common.TopologyDataModel
{
    public interface IReadFirmwareReferenceConfiguration
    {
        FamilyFirmwareReferenceInfoCollection LoadFirmwareReferenceConfiguration();
        List<string> GetSupportedFirmwareVersions();
        string GetMaxCurrentForReference(string reference);
        bool ValidateReference(string productReference);
        bool ValidateFirmware(string firmwareVersion);
        /// <summary>
        /// ReadFirmwareReferenceConfiguration keys results by Reference and keeps the first
        /// duplicate.
        /// </summary>
        Dictionary<string,ReferenceInfo> GetMatchingReference(string ncv, string vcal);
    }
}
