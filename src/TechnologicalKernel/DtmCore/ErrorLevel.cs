namespace TechnologicalKernel.DtmCore
{
    /// <summary>Level of an error the DTM reports to its frame; the value is written in the error event's arguments.</summary>
    public enum ErrorLevel
    {
        Mild = 1,
        FatalError = 3
    }
}
