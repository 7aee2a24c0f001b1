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
        NoError = OK, // Another name of OK.
        Success = OK, // Another name of OK (the ATVK2 protocol services read it as ReadCommunicationResult.Success).
        READWRITE_SUCCESSFULL = OK, // Another name of OK (the Fortis services).
        RW_NO_ERROR = OK, // Another name of OK (the Fortis services).
        ALL_OK = OK, // Another name of OK (the Fortis services).
        SUCCESS = OK, // Another name of OK (the ATS48Plus protocol services).
        ok = OK // Another name of OK (the Fortis write service, 158).
    }
}
