namespace CommonDtmShared.MyDevice
{
    /// <summary>A row of the device structure table: a material of the device and what it is.</summary>
    public class DeviceInformationStructureModel
    {
        public enum Alignment
        {
            LEFT,
            Right
        }

        public string Material { get; set; }

        /// <summary>The slot an option board is fitted in.</summary>
        public string Slot { get; set; }

        public string SerialNumber { get; set; }

        public string Checksum { get; set; }

        public string Reference { get; set; }

        public string Version { get; set; }

        public Alignment DataAlignment { get; set; }

        /// <summary>Whether the user may hide the row.</summary>
        public bool CanBeHidden { get; set; }

        /// <summary>The icon of the row's link that opens its help manual.</summary>
        public System.Drawing.Image HelpLinkOpen { get; set; }

        /// <summary>The icon of the row's link that locates (uploads) its help manual.</summary>
        public System.Drawing.Image HelpLinkUpload { get; set; }
    }
}
