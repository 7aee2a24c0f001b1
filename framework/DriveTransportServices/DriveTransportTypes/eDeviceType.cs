namespace DriveTransportServices.DriveTransportTypes
{
    public enum eDeviceType : byte
    {
        ALTIVAR = 1
    }
}
