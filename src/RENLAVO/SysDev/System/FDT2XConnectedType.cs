namespace RENLAVO.SysDev.System
{
    /// <summary>The values of the connection status the frame is told (ConnexionStatus).</summary>
    public enum FDT2XConnectedType : uint
    {
        OFFLINE = 0,
        ONLINE = 1,
        /// <summary>The link to the device is lost.</summary>
        COMMUNICATION = 2
    }
}
