namespace CommonDtmShared.Common
{
    /// <summary>
    /// What the address mismatch warning dialog shows: the address and device name the
    /// communication DTM holds against those of this DTM (the second pair for a drive with two).
    /// </summary>
    public class AddressMismatchInfo
    {
        public string ComAddress { get; set; }

        public string DtmAddress { get; set; }

        public string DtmAddress2 { get; set; }

        public string ComDeviceName { get; set; }

        public string DtmDeviceName { get; set; }

        public string DtmDeviceName2 { get; set; }
    }
}
