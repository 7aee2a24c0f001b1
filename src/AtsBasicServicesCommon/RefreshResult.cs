namespace AtsBasicServicesCommon
{
    /// <summary>
    /// Indicates the exit status of refreshing action:Success, TimeOut, NeedReconnect;
    /// </summary>
    public enum RefreshResult
    {
        /// <summary>
        /// Refresh successful
        /// </summary>
        Success,
        /// <summary>
        /// Refresh timeout;
        /// </summary>
        TimeOut,
        /// <summary>
        /// Need reconnect to refresh;
        /// </summary>
        NeedReConnect,
        None = Success, CommunicationLost = NeedReConnect // The monitoring grid's names (135): a lost link reconnects.
    }
}
