namespace RENLAVO.ProtMgr.Communication
{
    using System;
    using ArchitectureLayer.Architecture;

    /// <summary>
    /// A request that a protocol registers under its id. By default it is sent through its
    /// owner's chain: encoded in the native frame format, carried by the physical protocol, and
    /// the reply decoded.
    /// </summary>
    public class Request
    {
        protected readonly Protocol requestOwner;
        protected readonly IKernel kernel;

        public Request(string requestId, Protocol owner, IKernel kernel)
        {
            Id = requestId;
            requestOwner = owner;
            this.kernel = kernel;
        }

        public string Id { get; }

        public virtual object[] Execute(params object[] arguments)
        {
            return requestOwner.SendData(this, arguments);
        }

        /// <summary>
        /// Builds the frame sent to the device. A request with no native frame throws.
        /// </summary>
        public virtual byte[] EncodeInNativeFormat(params object[] arguments)
        {
            throw new NotSupportedException("Request '" + Id + "' has no native frame format.");
        }

        public virtual object[] DecodeFromNativeFormat(byte[] response)
        {
            throw new NotSupportedException("Request '" + Id + "' has no native frame format.");
        }
    }
}
