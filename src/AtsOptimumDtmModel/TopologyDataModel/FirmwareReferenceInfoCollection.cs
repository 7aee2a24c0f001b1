using System;
using System.Collections.Generic;

namespace AtsOptimumDtmModel.TopologyDataModel
{
    /// <summary>
    /// Memory structure to hold the serialized data
    /// </summary>
    [Serializable]
    public class FirmwareReferenceInfoCollection
    {
        #region properties
        /// <summary>
        /// Property to hold the FirmwareReferenceInfo
        /// </summary>
        public List<FirmwareReferenceInfo> FirmwareReferenceInfoCollObj { get; set; }
        #endregion

        #region constructor
        /// <summary>
        /// Initializes a new instance of the Firmware Reference Information Collection class.
        /// </summary>
        public FirmwareReferenceInfoCollection()
        {
            // An empty collection makes every lookup return its empty or false result instead of
            // throwing.
            FirmwareReferenceInfoCollObj = new List<FirmwareReferenceInfo>();
        }
        #endregion
    }
}
