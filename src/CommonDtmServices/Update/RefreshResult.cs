namespace CommonDtmServices.Update
{
    /// <summary>
    /// Members take implicit values 0, 1 and 2, so reordering them changes those numbers.
    /// </summary>
    public enum RefreshResult
    {
        Success,
        TimeOut,
        NeedReConnect,
        UpToDate = Success, ConfigurationChangedExternally = NeedReConnect, // Other names of Success and NeedReConnect.
        SUCCEEDED = Success, FAILED = NeedReConnect, // The monitoring grid's names (088): a failed step reconnects.
        ResultOk = Success, Disconnect = NeedReConnect // The drive monitoring's names (059).
    }
}
