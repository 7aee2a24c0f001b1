namespace ArchitectureLayer.Services
{
    /// <summary>
    /// A synchronous service whose work is split in three: the arguments are decoded, the decoded
    /// values are processed, and the outcome is encoded as the result.
    /// </summary>
    public abstract class InputService : SynchronousService
    {
        protected InputService(string serviceId, IServiceOwner serviceOwner)
            : base(serviceId, serviceOwner)
        {
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            return EncodeResult(ExecuteService(DecodeParameters(arguments)));
        }

        protected abstract object[] DecodeParameters(object[] parameters);

        protected abstract object[] ExecuteService(object[] parameters);

        protected abstract object[] EncodeResult(object[] parameters);
    }
}
