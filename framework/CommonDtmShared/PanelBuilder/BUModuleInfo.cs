using System.Collections.Generic;

namespace CommonDtmShared.PanelBuilder
{
    /// <summary>The braking unit of an APM drive and the serial numbers of its power modules.</summary>
    public class BUModuleInfo
    {
        public string Reference { get; set; }
        public string SerialNo { get; set; }
        public string BuPowerModuleReference { get; set; }
        public List<string> BuPowerModuleSerialNo { get; set; }
    }
}
