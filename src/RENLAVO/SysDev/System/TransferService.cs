namespace RENLAVO.SysDev.System
{
    using ArchitectureLayer.Services;

    /// <summary>
    /// What the system device's transfer services (upload, download, refresh) share: the level at
    /// which a transfer's diagnostic warnings are notified to the frame.
    /// </summary>
    public abstract class TransferService
    {
        public const ErrorLevel DIAGNOSTIC_WARNING_LEVEL = ErrorLevel.Warning;
    }
}
