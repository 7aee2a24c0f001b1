using System;
using System.Collections.Generic;

namespace AtsOptimumDtmModel
{
    /// <summary>
    /// AtsOptimum Dtm Topology Model
    /// </summary>
    [Serializable]
    public class AtsOptimumDtmTopologyModel
    {
        #region Properties
        /// <summary>
        /// Gets or sets list of available reference
        /// </summary>
        public List<string> AvailableReferenceList { get; set; }

        /// <summary>
        /// Gets or sets Current Reference
        /// </summary>
        public string CurrentReference { get; set; }

        /// <summary>
        /// Gets or sets Previous Reference
        /// </summary>
        public string PreviousReference { get; set; }

        /// <summary>
        /// Gets or sets list of available firmware versions
        /// </summary>
        public List<string> AvailableFirmwareVersions { get; set; }

        /// <summary>
        /// Gets or sets Current Firmware version
        /// </summary>
        public string CurrentFirmwareVersion { get; set; }

        /// <summary>
        /// Gets or sets Previous Firmware version
        /// </summary>
        public string PreviousFirmwareVersion { get; set; }

        /// <summary>
        /// Gets or sets list of available max current
        /// </summary>
        public List<string> AvailableMaxCurrent { get; set; }

        /// <summary>
        /// Gets or sets Current max current rating 
        /// </summary>
        public string CurrentMaxCurrent { get; set; }

        /// <summary>
        /// Gets or sets Previous max current rating
        /// </summary>
        public string PreviousMaxCurrent { get; set; }

        /// <summary>
        /// Gets or sets list of available option cards
        /// </summary>
        public List<string> AvailableOptionCards { get; set; }

        /// <summary>
        /// Gets or sets Current option card
        /// </summary>
        public string CurrentOptionCard { get; set; }

        /// <summary>
        /// Gets or sets Previous option card
        /// </summary>
        public string PreviousOptionCard { get; set; }

        /// <summary>
        /// Gets or sets Searched text
        /// </summary>
        public string SearchedText { get; set; }

        /// <summary>
        /// Gets or sets device name
        /// </summary>
        public string DeviceName { get; set; }

        /// <summary>
        /// Gets or sets the names the available references are displayed under
        /// </summary>
        public List<string> AvailableReferenceDisplayName { get; set; }

        /// <summary>
        /// Gets or sets the reference displayed for the chosen one
        /// </summary>
        public string DisplayedReference { get; set; }
        #endregion

        #region constructor
        /// <summary>
        /// Initializes a new instance of the AtsOptimumDtmTopologyModel class.
        /// </summary>
        public AtsOptimumDtmTopologyModel()
        {
            // All four lists start empty rather than null, so views can bind and add items
            // straight away.
            this.AvailableFirmwareVersions = new List<string>();
            this.AvailableMaxCurrent = new List<string>();
            this.AvailableOptionCards = new List<string>();
            this.AvailableReferenceList = new List<string>();
            this.AvailableReferenceDisplayName = new List<string>();
        }
        #endregion
    }
}
