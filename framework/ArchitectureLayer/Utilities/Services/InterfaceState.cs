namespace ArchitectureLayer.Utilities.Services
{
    /// <summary>
    /// The connection status values (ConnexionStatus) the drive's after-synchronisation services
    /// write: synchronised while they clean up, then timed out, or back to the synchronising
    /// (not connected) state.
    /// </summary>
    public enum InterfaceState : uint
    {
        Synchronizing = 0,
        Synchronized = 3,
        Timeout = 4
    }
}
