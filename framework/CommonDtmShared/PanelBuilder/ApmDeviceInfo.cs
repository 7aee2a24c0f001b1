using System.Collections.Generic;

namespace CommonDtmShared.PanelBuilder
{
    /// <summary>The drive's own fields in an APM registration.</summary>
    public class ApmDeviceInfo
    {
        public string SerialNo { get; set; }
        public string ParentSerialNo { get; set; }
        public string ParentReference { get; set; }
        public string Range { get; set; }
        public string Brand { get; set; }
        public string Reference { get; set; }
        public string NoOfInverterBricks { get; set; }
        public string FirmwareVersion { get; set; }
        public string ManufacturedDate { get; set; }
        public string DeviceType { get; set; }
        public string Family { get; set; }
        public string IndusSerialNo { get; set; }
        public List<BrickInfo> BrickInfoList { get; set; }
        public bool IsBURequired { get; set; }
        public BUModuleInfo BuModuleInfo { get; set; }
        public DeviceStatusModel DeviceStatus { get; set; }
    }
}
