using System;
using System.Collections.Generic;

namespace ATS48PlusDtmModel.TopologyDataModel {
    /// <summary>
    /// Serializable so it can be read from the binary reference catalogue; its type must stay in
    /// the binder's allowed list.
    /// </summary>
    [Serializable]
    public class FirmwareReferenceInfo {
        /// <summary>
        /// Constructor to initialize the instance reference 
        /// </summary>
        public FirmwareReferenceInfo() {
            // Empty lists are the default; a deserialized object keeps whatever the catalogue file
            // stored.
            ListOfReferences = new List<ReferenceInfo>();
            OptionBoardsInfo = new List<ListOfOptionBoards>();
            ListOfFirmwareVersions = new List<string>();
        }

        /// <summary>
        /// Product references valid for the firmware versions listed in the same entry.
        /// </summary>
        public List<ReferenceInfo> ListOfReferences {
            get;
            set;
        }
        /// <summary>
        /// Property that holds the Information of Option boards
        /// </summary>
        public List<ListOfOptionBoards> OptionBoardsInfo {
            get;
            set;
        }

        /// <summary>
        /// Property that holds the list of Firmware Versions
        /// </summary>
        public List<string> ListOfFirmwareVersions {
            get;
            set;
        }
    }
}
