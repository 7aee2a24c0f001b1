/*
 * Groups a list of product reference entries with a list of firmware version strings in one
 * serializable record. The constructor starts both lists empty rather than null.
 */
using System;
using System.Collections.Generic;

namespace AtsBasicDtmModel.TopologyDataModel
{
    [Serializable]
    public class FirmwareReferenceInfo
    {
        public FirmwareReferenceInfo()
        {
            ListOfReferences = new List<ReferenceInfo>();
            ListOfFirmwareVersions = new List<string>();
        }

        public List<ReferenceInfo> ListOfReferences { get; set; }

        public List<string> ListOfFirmwareVersions { get; set; }
    }
}
