namespace CommonDtmShared.CommonEnums
{
    /// <summary>The APM drive families, valued as the drive's PWT (power type) parameter holds them.</summary>
    public enum APMFamily
    {
        APMStandard = 27,
        APMLowHarmonic = 28,
        APMLStandard = 29
    }
}
