namespace RENLAVO.SysDev.Architecture
{
    /// <summary>
    /// The values the connect services give the connection status (ConnexionStatus): as the
    /// ATS48Plus connect service writes it, 0 when the connection failed or is closed, 1 when it
    /// succeeded, 2 while it is being set up; CommunicationError when the link to the drive was
    /// lost.
    /// </summary>
    public enum EConnectionStatus : uint
    {
        NotConnected = 0,
        Connected = 1,
        Connecting = 2,
        CommunicationError = 3
    }
}
