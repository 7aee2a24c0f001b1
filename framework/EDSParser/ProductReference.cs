using System.Collections.Generic;

namespace EDSParser
{
    /// <summary>The [DeviceInfo] section of an electronic data sheet: the network services the device supports.</summary>
    public class ProductReference
    {
        public ProductReference()
        {
            this.SupportedBaudrates = new List<uint>();
        }

        public bool LssSupported { get; set; }

        public bool GroupMessaging { get; set; }

        public bool DynamicChannelsSupported { get; set; }

        public bool SimpleBootUpMaster { get; set; }

        public bool SimpleBootUpSlave { get; set; }

        /// <summary>Supported baud rates in kbit/s, from the BaudRate_&lt;rate&gt;=1 entries.</summary>
        public List<uint> SupportedBaudrates { get; private set; }
    }
}
