namespace CommonDtmShared.PanelBuilder
{
    /// <summary>Registration status written as the "DeviceStatus" line of Registration.txt.</summary>
    public enum DeviceStatusDrive
    {
        Deactivated,
        Normal,
        DanCommunication,
        StNoReference,
        StConfigured,
        StArchived,
        StReference,
        StToApply,
        StNotApplied,
        ST_NONCONNECTED // No drive connected: the status the information screen shows while not synchronized (115).
    }
}
