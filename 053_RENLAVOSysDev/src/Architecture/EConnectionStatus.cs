using RENLAVO.SysDev.System;

namespace RENLAVO.SysDev.Architecture
{
    /// <summary>
    /// The values the connect services give the connection status (ConnexionStatus); the first
    /// three are those the frame is told (FDT2XConnectedType), Connecting stands while the
    /// connection is being set up.
    /// </summary>
    public enum EConnectionStatus : uint
    {
        NotConnected = FDT2XConnectedType.OFFLINE,
        Connected = FDT2XConnectedType.ONLINE,
        CommunicationError = FDT2XConnectedType.COMMUNICATION,
        Connecting = 3
    }
}
