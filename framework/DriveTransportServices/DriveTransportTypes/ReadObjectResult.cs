namespace DriveTransportServices.DriveTransportTypes
{
    public class ReadObjectResult
    {
        public eReadWriteObj result;
        public byte[] value = new byte[0];
    }
}
