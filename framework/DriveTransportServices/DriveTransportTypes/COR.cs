namespace DriveTransportServices.DriveTransportTypes
{
    /// <summary>The change of requester a heartbeat announces; NONE keeps the session's requester.</summary>
    public enum COR : byte
    {
        NONE = 0
    }
}
