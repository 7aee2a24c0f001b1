using System;
using System.Collections.Generic;

namespace AtsOptimumDtmModel.TopologyDataModel
{
    /// <summary>
    /// Memory Structure to hold Support Firmware Version and corresponding Option board
    /// </summary>
    [Serializable]
    public class ListOfOptionBoards
    {
        /// <summary>
        /// Property to hold the FirmwareVersion as string
        /// </summary>
        public string SupportedFirmware { get; set; }

        /// <summary>
        /// Property to hold list of option boards as string
        /// </summary>
        public List<string> ListOfSupportedOptionBoards { get; set; }
    }
}
