namespace RENLAVO.SysDev.System
{
    /// <summary>
    /// Contains information about the hardware configuration of the drive.
    /// </summary>
    public class CheckTopologyResponse
    {
        /// <summary>
        /// Indicates whether the topology in FDT is same as that of the drive.
        /// </summary>
        public bool TopologyMatch
        {
            // True when the topology known to the tool equals the drive's.
            get;
            set;
        }

        /// <summary>
        /// Indicates whether the topology is supported by the current version 
        /// of FDT
        /// </summary>
        public bool TopologySupported
        {
            // True when this version of the tool can handle the drive's topology.
            get;
            set;
        }

        /// <summary>
        /// Set when the topology has to be updated dynamically.
        /// </summary>
        public bool DynamicTopologyUpdateRequired
        {
            get;
            set;
        }
    }
}
