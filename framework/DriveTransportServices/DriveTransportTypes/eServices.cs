namespace DriveTransportServices.DriveTransportTypes
{
    /// <summary>Services that the execute service runs, by service id.</summary>
    public enum eServices : byte
    {
        /// <summary>The safety module's configuration service.</summary>
        Execute_Service = 0x24
    }
}
