namespace DriveTransportServices.DriveTransportTypes
{
    /// <summary>The ids of the drive's objects that the DTM reads with "ReadObjects".</summary>
    public enum ReadObjects : ushort
    {
        /// <summary>The device name the drive's device manager holds.</summary>
        DeviceName = 6
    }
}
