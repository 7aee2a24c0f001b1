namespace ArchitectureLayer.Services
{
    /// <summary>
    /// Whoever starts an asynchronous service; the services manager calls it back once the run
    /// ended, with what the service's AfterRun returned.
    /// </summary>
    public interface IAsynchronousServiceLauncher
    {
        void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner serviceOwner, object[] result);
    }
}
