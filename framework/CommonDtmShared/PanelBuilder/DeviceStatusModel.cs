namespace CommonDtmShared.PanelBuilder
{
    /// <summary>Status of a registration model: LIMP once it has been written to the drive.</summary>
    public enum DeviceStatusModel
    {
        Normal,
        LIMP
    }
}
