using System;
using System.Collections.Generic;

namespace AtsOptimumDtmModel.TopologyDataModel
{
    /// <summary>
    /// Memory structure to hold the serialized data
    /// </summary>
    [Serializable]
    public class FirmwareReferenceInfo
    {
        #region properties
        /// <summary>
        /// Property to hold list of references
        /// </summary>
        public List<ReferenceInfo> ListOfReferences { get; set; }

        /// <summary>
        /// Property to hold list of option card information
        /// </summary>
        public List<ListOfOptionBoards> OptionBoardsInfo { get; set; }

        /// <summary>
        /// Property to hold list of supported firmware versions
        /// </summary>
        public List<string> ListOfFirmwareVersions { get; set; }
        #endregion

        #region constructor
        /// <summary>
        /// Initializes a new instance of the FirmwareReferenceInfo class.
        /// </summary>
        public FirmwareReferenceInfo()
        {
            // Starting with empty lists lets lookups over a catalogue entry iterate without null
            // checks when an entry is built in code.
            ListOfReferences = new List<ReferenceInfo>();
            OptionBoardsInfo = new List<ListOfOptionBoards>();
            ListOfFirmwareVersions = new List<string>();
        }
        #endregion
    }
}
