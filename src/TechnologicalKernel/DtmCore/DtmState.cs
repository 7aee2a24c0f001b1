namespace TechnologicalKernel.DtmCore
{
    /// <summary>
    /// States of the DTM automaton. The values are dense from zero: they index the rows of the
    /// automaton's tables. Null marks a call that is not allowed.
    /// </summary>
    public enum DtmState
    {
        Null,
        Up,
        NewCreated,
        NewEnabled,
        ExistingCreated,
        Running,
        Configured,
        CommunicationSet,
        GoingOnline,
        Online,
        GoingOffline,
        Zombie,
        Destroyed
    }
}
