namespace TechnologicalKernel.DtmCore
{
    /// <summary>
    /// States of the DTM's data set, as the FDT parameter buffers report them. The values are
    /// dense from zero: they index the rows of the data set automaton. Null means "no change".
    /// </summary>
    public enum DataSetState
    {
        Null,
        Default,
        ValidModified,
        InvalidModified,
        AllDataLoaded,
        Zombie
    }
}
