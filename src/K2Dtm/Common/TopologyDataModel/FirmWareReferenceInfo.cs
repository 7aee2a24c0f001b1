/*
 * One family's firmware versions and drive references, searched by the reference lookups.
 */
using System;
using System.Collections.Generic;
namespace K2Dtm.Common.TopologyDataModel
{

    [Serializable]
    public class FirmWareReferenceInfo
    {
        /// <summary>
        /// Only ReferenceInfoCollection is created; FirmWareVersionInfo and Family start null.
        /// </summary>
        public FirmWareReferenceInfo()
        {
            ReferenceInfoCollection=new List<ReferenceInfo>();
        }

        public List<ReferenceInfo> ReferenceInfoCollection { get; set; }
        public List<string> FirmWareVersionInfo { get; set; }
        public string Family { get; set; }
    }
}
