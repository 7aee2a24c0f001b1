namespace CommonDtmShared.PanelBuilder
{
    /// <summary>Device, customer, panel and plant sections of an APM registration.</summary>
    public class ApmRegistrationInfo
    {
        public ApmDeviceInfo DeviceInfo { get; set; } = new ApmDeviceInfo();
        public OemIntegratorInfo OemIntegratorInfo { get; set; } = new OemIntegratorInfo();
        public PanelInfo PanelInfo { get; set; } = new PanelInfo();
        public PlantDetails PlantDetails { get; set; } = new PlantDetails();
        public bool WarantyExtended { get; set; }
        public string ApplicationType { get; set; }
        public string MarketSegment { get; set; }
    }
}
