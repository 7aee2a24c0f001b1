namespace DriveTransportServices.DriveTransportTypes
{
    /// <summary>The drive's answer codes to a parameter read (158); 0 is success, as in eReadWriteParam.</summary>
    public enum CS301_Errors : ushort
    {
        ERR_NoError = eReadWriteParam.OK
    }
}
