namespace DriveTransportServices.DriveTransportTypes
{
    public class ReadParamResult
    {
        public eReadWriteParam result;
        public uint value;
        public eType type;
    }
}
