using System;
using System.Collections.Generic;

namespace AtsBasicDtmModel
{
    /// <summary>
    /// Holds the product setup being edited. Each of reference, firmware version and max current
    /// has a current value and a previous value kept for undo.
    /// </summary>
    [Serializable]
    public class TopologyModel
    {
        /// <summary>
        /// The available lists start empty rather than null, so callers can enumerate them without
        /// checking.
        /// </summary>
        public TopologyModel()
        {
            AvailableFirmwareVersions = new List<string>();
            AvailableMaxCurrent = new List<string>();
            AvailableReferenceList = new List<string>();
        }

        /// <summary>
        /// available reference list
        /// </summary>
        public List<string> AvailableReferenceList { get; set; }

        /// <summary>
        /// current reference value
        /// </summary>
        public string CurrentReference { get; set; }

        /// <summary>
        /// previous reference value for undo operation
        /// </summary>
        public string PreviousReference { get; set; }

        /// <summary>
        /// List of firmware version available
        /// </summary>
        public List<string> AvailableFirmwareVersions { get; set; }

        /// <summary>
        /// current firmware version
        /// </summary>
        public string CurrentFirmwareVersion { get; set; }

        /// <summary>
        /// previous firmware version for undo operation
        /// </summary>
        public string PreviousFirmwareVersion { get; set; }

        /// <summary>
        ///  Available max current
        /// </summary>
        public List<string> AvailableMaxCurrent { get; set; }

        /// <summary>
        /// Currrent max current value
        /// </summary>
        public string CurrentMaxCurrent { get; set; }

        /// <summary>
        /// previous max current value for undo operation
        /// </summary>
        public string PreviousMaxCurrent { get; set; }

        /// <summary>
        /// Reference search text
        /// </summary>
        public string SearchedText { get; set; }
         
        public string DeviceName { get; set; }
    }
}
