namespace DriveTransportServices.DriveTransportTypes
{
    /// <summary>
    /// The state of an executed service: done, done with a specific result, or still running
    /// (asynchronous, polled through the service status with its message tag).
    /// </summary>
    public enum eServiceStatusResult : byte
    {
        StatusProcessCompleted = 0,
        StatusAsyncProcessIsExecutedStatusNotAvailable = 1,
        StatusAsyncProcessIsExecutedStatusAvailable = 2,
        StatusWaitingForUserConfirmation = 3,
        SPECIFIC_SERVICE_RESULT = 4
    }
}
