namespace ATS48PlusServicesCommon
{
    /// <summary>
    /// Outcome of a refresh: success, a timeout, or a lost link that needs a reconnect.
    /// </summary>
    public enum RefreshResult
    {
        Success,
        TimeOut,
        NeedReConnect,
        Ok = Success, Regular = Success, // Other names of Success.
        Failed = NeedReConnect, Interrupted = TimeOut // The drive monitoring's names (013): a failed step reconnects.
    }
}
