namespace CommonDtmShared.PanelBuilder
{
    /// <summary>The active front end module paired with a power brick.</summary>
    public class AfeModuleInfo
    {
        public string Reference { get; set; }
        public string SerialNo { get; set; }
    }
}
