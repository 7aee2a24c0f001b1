namespace FortisDtmKernelPresenters.Helpers
{
    /// <summary>One card of the drive (a board or an option board), one row of the exported structure.</summary>
    public class DeviceStructure
    {
        public string Card { get; set; }
        public string Reference { get; set; }
        public string SerialNumber { get; set; }
        public string FieldBus { get; set; }
        public string Address { get; set; }
        public string Version { get; set; }
    }
}
