namespace CommonDtmShared.PanelBuilder
{
    /// <summary>One power brick of an APM drive, with its AFE module on low-harmonic drives.</summary>
    public class BrickInfo
    {
        public string BrickReference { get; set; }
        public string BrickSerialNo { get; set; }
        public AfeModuleInfo AfeModule { get; set; }
    }
}
