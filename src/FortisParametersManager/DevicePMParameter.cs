namespace FortisParametersManager
{
    /// <summary>
    /// The drive parameters and identification attributes that the parameter handler reads by
    /// name: the name of each member is the parameter's or attribute's id.
    /// </summary>
    public enum DevicePMParameter
    {
        NCV,
        VCAL,
        Drive_SIZE,
        Drive_PWVU
    }
}
