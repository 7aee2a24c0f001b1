namespace DriveTransportServices.DriveTransportTypes
{
    public class WriteParamArgs
    {
        public eType type;
        public uint value;
    }
}
