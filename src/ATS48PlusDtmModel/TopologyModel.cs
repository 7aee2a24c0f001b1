using System;
using System.Collections.Generic;
using System.Linq;

namespace ATS48PlusDtmModel {
    /// <summary>
    /// Topology model class contains the collection of topology properties required for topology cataloging.
    /// </summary>
    [Serializable]
    public class TopologyModel {
        /// <summary>
        /// Lists start empty so callers can add without null checks; the string selections stay
        /// null until set.
        /// </summary>
        public TopologyModel() {
            AvailableFirmwareVersions = new List<string>();
            AvailableMaxCurrent = new List<string>();
            AvailableOptionCards = new List<string>();
            AvailableReferenceList = new List<string>();
        }

        /// <summary>
        /// Stores the reference of all the variants that matches with the configuration given in the Composition creation wizard
        /// </summary>
        public List<string> AvailableReferenceList {
            get;
            set;
        }

        /// <summary>
        /// Stores the Current reference of a variant that matches with the configuration given in the Composition creation wizard
        /// </summary>
        public string CurrentReference {
            get;
            set;
        }

        /// <summary>
        /// Stores the Previous reference of a variant before user set a new reference in the Composition creation wizard dialogue
        /// </summary>
        public string PreviousReference {
            get;
            set;
        }

        /// <summary>
        /// Stores the firmware version range
        /// </summary>
        public List<string> AvailableFirmwareVersions {
            get;
            set;
        }

        /// <summary>
        /// Stores the current firmware version of a variant that matches with the configuration given in the Composition creation wizard
        /// </summary>
        public string CurrentFirmwareVersion {
            get;
            set;
        }

        /// <summary>
        /// Stores the Previous firmware version of a variant before user set a new firmware version in the Composition creation wizard dialogue
        /// </summary>
        public string PreviousFirmwareVersion {
            get;
            set;
        }

        /// <summary>
        /// Stores the Max current details
        /// </summary>
        public List<string> AvailableMaxCurrent {
            get;
            set;
        }

        /// <summary>
        /// Stores the Max Current outcome based on the current reference list
        /// </summary>
        public string CurrentMaxCurrent {
            get;
            set;
        }

        /// <summary>
        /// Stores the Previous Max Current outcome based on the reference of a variant before user set a new reference in the Composition creation wizard dialogue
        /// </summary>
        public string PreviousMaxCurrent {
            get;
            set;
        }

        /// <summary>
        /// Stores the list of available option cards in the option board slot 1
        /// </summary>
        public List<string> AvailableOptionCards {
            get;
            set;
        }

        /// <summary>
        /// Stores the current option card value  in the option board slot 1
        /// </summary>
        public string CurrentOptionCard {
            get;
            set;
        }

        /// <summary>
        /// Stores the previous option card value in the option board slot 1
        /// </summary>
        public string PreviousOptionCard {
            get;
            set;
        }

        /// <summary>
        /// Stores the searched text from the UI
        /// </summary>
        public string SearchedText {
            get;
            set;
        }

        /// <summary>
        /// Stores the Device Name
        /// </summary>
        public string DeviceName {
            get;
            set;
        }        
    }
}
