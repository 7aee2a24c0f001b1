namespace ArchitectureLayer.Services
{
    /// <summary>
    /// An asynchronous service whose OnRun does its work once; the name the later parts derive
    /// from.
    /// </summary>
    public abstract class AsynchronousServiceSingle : AsynchronousService
    {
        protected AsynchronousServiceSingle(string serviceId, IServiceOwner serviceOwner)
            : base(serviceId, serviceOwner)
        {
        }
    }
}
