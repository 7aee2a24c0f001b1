namespace DriveTransportServices.DriveTransportTypes
{
    /// <summary>The second byte of every DTS reply: whether the device served the request.</summary>
    public enum eResponseCode : byte
    {
        OK = 0,
        ResponseCodeOk = OK,
        INVALIDSESSION = 1,
        /// <summary>The reply is too short or answers another service.</summary>
        INVALIDRESPONSE = 0xFF
    }
}
