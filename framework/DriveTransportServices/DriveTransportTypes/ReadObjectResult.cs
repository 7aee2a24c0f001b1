namespace DriveTransportServices.DriveTransportTypes
{
    public class ReadObjectResult
    {
        public eReadWriteObj result;
        public byte[] value = new byte[0];

        /// <summary>The number of bytes read.</summary>
        public int length => value?.Length ?? 0;
    }
}
