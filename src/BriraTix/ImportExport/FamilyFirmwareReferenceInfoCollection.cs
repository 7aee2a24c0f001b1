/*
 * Serializable containers that group reference information by firmware: the outer collection holds
 * a list of entries, each pairing a firmware version string with its own list of ReferenceInfo.
 * Both constructors start with empty lists, so callers can add items without null checks.
 */
using System;
using System.Collections.Generic;
using FortisDtmKernelPanels.TopologyPanel;

namespace BriraTix.ImportExport
{
    [Serializable]
    public class FamilyFirmwareReferenceInfoCollection
    {
        public FamilyFirmwareReferenceInfoCollection()
        {
            FamilyFirmWareReferenceInfoCollObj = new List<FamilyFirmWareReferenceInfo>();
        }

        /// <summary>
        /// The public setter lets the list be replaced, including with null, so the constructor's
        /// empty list is only a starting value.
        /// </summary>
        public List<FamilyFirmWareReferenceInfo> FamilyFirmWareReferenceInfoCollObj { get; set; }
    }

    [Serializable]
    public class FamilyFirmWareReferenceInfo
    {
        public FamilyFirmWareReferenceInfo()
        {
            ReferenceInfoCollection = new List<ReferenceInfo>();
        }

        public List<ReferenceInfo> ReferenceInfoCollection { get; set; }
        public string FirmWareVersion { get; set; }
    }
}
