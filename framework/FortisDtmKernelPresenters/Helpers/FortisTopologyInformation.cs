using System.Collections.Generic;

namespace FortisDtmKernelPresenters.Helpers
{
    /// <summary>
    /// The drive's topology as the My Device screen exports it: its characteristics and the cards it
    /// is built of, either null when the topology could not be read.
    /// </summary>
    public class FortisTopologyInformation
    {
        public DeviceCharacteristics DeviceCharacteristics { get; set; }

        public List<DeviceStructure> DeviceStructure { get; set; }
    }
}
