namespace FortisDtmKernelPresenters.Helpers
{
    /// <summary>
    /// The drive chosen in the topology screen, as the screen hands it to its business presenter
    /// ("updateValueToModel") and as the presenter reads it back from the topology model
    /// ("GET_PREVIOUS_SELECTION"): every value is the text the screen shows or the model stores.
    /// </summary>
    public class SelectedReferenceData
    {
        public string Family { get; set; }
        public string Reference { get; set; }
        public string Version { get; set; }
        public string Voltage { get; set; }
        public string Power { get; set; }
        public string Current { get; set; }
        public string IP { get; set; }
        public string DeviceName { get; set; }
        public string HardwareType { get; set; }
        public string OptionBoard1 { get; set; }
        public string OptionBoard2 { get; set; }
        public string OptionBoard3 { get; set; }
    }
}
