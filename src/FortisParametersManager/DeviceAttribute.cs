namespace FortisParametersManager
{
    /// <summary>
    /// The attributes of the drive's parameters that the handlers read by name: the name of each
    /// member is the attribute's id.
    /// </summary>
    public enum DeviceAttribute
    {
        ShortLabel,
        MutableValue,
        Drive_NCV,
        Drive_VCAL
    }
}
