/*
 * Serializable holder that pairs a family and firmware-version string with a list of ReferenceInfo
 * items. The constructor creates the list empty, so it starts non-null.
 */
using K2Dtm.Common.TopologyDataModel;
using System.Collections.Generic;

namespace FortisDtmKernelPanels.TopologyPanel
{

    [System.SerializableAttribute()]
    public class FamilyFirmWareReferenceInfo
    {
        public FamilyFirmWareReferenceInfo()
        {
            ReferenceInfoCollection = new List<ReferenceInfo>();
        }
        
        public List<ReferenceInfo> ReferenceInfoCollection { get; set; }
        public string FirmWareVersion { get; set; }
        public string Family { get; set; }
    }
}
