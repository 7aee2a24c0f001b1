namespace FortisDtmKernelPresenters.Helpers
{
    /// <summary>The drive's identification, as the topology model and the project hold it.</summary>
    public class DeviceCharacteristics
    {
        public string Reference { get; set; }
        public string HardwareType { get; set; }
        public string Voltage { get; set; }
        public string Power { get; set; }
        public string Current { get; set; }
        public string DeviceName { get; set; }
    }
}
