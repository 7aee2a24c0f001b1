namespace UIMessagesLibrary.CommonObjects
{
    /// <summary>How a device service runs, as a panel asks it of its business side ("GetServiceType").</summary>
    public enum ServiceType
    {
        UNDEFINED,
        SYNCHRONOUS,
        ASYNCHRONOUS,
        NOT_AVAILABLE,
        TOOGLE_IDLE,
        TOGGLE_LOCKED
    }
}
