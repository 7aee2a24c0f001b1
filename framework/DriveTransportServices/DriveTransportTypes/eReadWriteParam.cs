namespace DriveTransportServices.DriveTransportTypes
{
    /// <summary>What the device answers for each parameter read or written; 0 is success, other values are its error codes.</summary>
    public enum eReadWriteParam : byte
    {
        OK = 0,
        rwpOk = OK, // Another name of OK.
        RW_OK = OK, // Another name of OK.
        eReadWriteParam_ok = OK, // Another name of OK.
        RW_PARAM_OK = OK, // Another name of OK.
        NoError = OK // Another name of OK.
    }
}
