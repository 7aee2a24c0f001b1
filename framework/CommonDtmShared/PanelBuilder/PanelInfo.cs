namespace CommonDtmShared.PanelBuilder
{
    /// <summary>The electrical panel an APM drive is mounted in.</summary>
    public class PanelInfo
    {
        public string PanelSerialNo { get; set; }
        public string PanelCommRef { get; set; }
    }
}
