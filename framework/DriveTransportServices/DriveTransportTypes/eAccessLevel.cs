namespace DriveTransportServices.DriveTransportTypes
{
    public enum eAccessLevel : byte
    {
        ADMIN = 0
    }
}
