namespace TechnologicalKernel.DtmCore
{
    /// <summary>Whether the DTM's data are saved by the frame (persistent) or changed since (transient).</summary>
    public enum StorageState
    {
        Transient,
        Persistent
    }
}
