namespace DriveTransportServices.DriveTransportTypes
{
    public enum eFamilyType : byte
    {
        Altivar320 = 1
    }
}
