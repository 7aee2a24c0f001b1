using System;
using System.Collections.Generic;

namespace ATS48PlusDtmModel.TopologyDataModel {
    /// <summary>
    /// One firmware version's option boards; ListOfSupportedOptionBoards is not initialized and can
    /// be null.
    /// </summary>
    [Serializable()]
    public class ListOfOptionBoards {
        /// <summary>
        /// Property that holds the information of supported firmware
        /// </summary>
        public string SupportedFirmware {
            get;
            set;
        }

        /// <summary>
        /// Property that holds the Information of List of supported option boards
        /// </summary>
        public List<string> ListOfSupportedOptionBoards {
            get;
            set;
        }
    }
}
