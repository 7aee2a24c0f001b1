namespace CommonDtmShared.Common
{
    /// <summary>
    /// The parameter set that the drive's switching channels select; its number is the set's digit
    /// in the switching parameters' ids ("S305" is parameter 05 of set 3).
    /// </summary>
    public enum ParameterSet : ushort
    {
        /// <summary>No set applies (offline, or no channel assigned).</summary>
        DoNotApply = 0,
        ParameterSet2 = 2,
        ParameterSet3 = 3,
        ParameterSet4 = 4
    }
}
