namespace CommonDtmShared.MyDevice
{
    /// <summary>A row of the device communication table: a material, its fieldbus and its address on it.</summary>
    public class DeviceInformationCommunicationModel
    {
        public string Material { get; set; }

        public string Fieldbus { get; set; }

        public string Address { get; set; }
    }
}
