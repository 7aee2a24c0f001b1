namespace CommonDtmShared.Utilities
{
    /// <summary>
    /// The state of a monitoring service as its launcher tracks it.
    /// </summary>
    public enum ServiceState
    {
        Notstarted,
        Started,
        Executing,
        Paused,
        Stopped
    }
}
