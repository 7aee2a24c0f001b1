namespace DriveTransportServices.DriveTransportTypes
{
    /// <summary>A decoded execute service or service status reply.</summary>
    public class ExecuteServiceResult
    {
        public eResponseCode responseCode;
        public eServiceStatusResult serviceStatus;
        /// <summary>The service's own result code; for an asynchronous service, the message tag to poll with.</summary>
        public byte specificServiceResult;
        public byte[] specificDataSection = new byte[0];
    }
}
