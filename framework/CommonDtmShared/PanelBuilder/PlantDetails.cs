namespace CommonDtmShared.PanelBuilder
{
    /// <summary>The plant an APM drive is installed in.</summary>
    public class PlantDetails
    {
        public string PlantName { get; set; }
        public string PlantCode { get; set; }
    }
}
