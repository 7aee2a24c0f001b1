using System;

namespace ATS48PlusDtmModel.TopologyDataModel {
    [Serializable]
    public class ReferenceInfo {
        /// <summary>
        /// Property that holds the Reference
        /// </summary>
        public string Reference {
            get;
            set;
        }
        /// <summary>
        /// Property that holds the Max current
        /// Note : For Devices with more than one range of nominal current we will have multiple max currents
        /// </summary>
        public string MaxCurrent {
            get;
            set;
        }

        /// <summary>
        /// Property that holds the NCD
        /// </summary>
        public string NCD {
            get;
            set;
        }

        /// <summary>
        /// Property that holds the SCAL
        /// </summary>
        public string SCAL {
            get;
            set;
        }
    }
}
