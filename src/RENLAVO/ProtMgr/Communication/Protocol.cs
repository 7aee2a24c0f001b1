namespace RENLAVO.ProtMgr.Communication
{
    using System.Collections.Generic;
    using ArchitectureLayer.Architecture;
    using RENLAVO.ProtMgr.Architecture;
    using RENLAVO.ProtMgr.CommunicationData;

    /// <summary>
    /// A protocol of a protocols chain. It holds its requests by id; its frames go down through its
    /// sub protocols to the physical protocol at the bottom of the chain, and the replies come back
    /// up.
    /// </summary>
    public abstract class Protocol
    {
        protected readonly IKernel kernel;
        protected Protocol subProtocol;
        protected Protocol parentProtocol;
        /// <summary>
        /// Last value given to SetCommunicationFrameSizeReduced.
        /// </summary>
        protected bool communicationFrameSizeReduced;

        private readonly Dictionary<string, Request> requests = new Dictionary<string, Request>();
        private Request connectRequest;
        private Request disconnectRequest;
        private Request abortRequest;

        protected Protocol(string protocolId, IKernel kernel, ProtocolsManagerBrick protocolsManager)
        {
            Id = protocolId;
            this.kernel = kernel;
            ProtocolsManager = protocolsManager;
        }

        public string Id { get; }

        public ProtocolsManagerBrick ProtocolsManager { get; }

        /// <summary>The kernel, module and full id of a protocol that owns services are those of its protocols manager.</summary>
        public IKernel Kernel
        {
            get { return kernel; }
        }

        public string ModuleId
        {
            get { return ProtocolsManager?.ModuleId; }
        }

        public string FullId
        {
            get { return (ProtocolsManager != null ? ProtocolsManager.FullId : string.Empty) + "#" + Id; }
        }

        public Protocol SubProtocol
        {
            get { return subProtocol; }
        }

        public Protocol ParentProtocol
        {
            get { return parentProtocol; }
        }

        /// <summary>
        /// Places this protocol under the given parent (none for the top of a chain); it has no
        /// sub protocol until one is placed under it.
        /// </summary>
        internal void LinkUnder(Protocol parent)
        {
            parentProtocol = parent;
            subProtocol = null;
            if (parent != null)
            {
                parent.subProtocol = this;
            }
        }

        /// <summary>
        /// The protocol at the bottom of the chain below this one, or this one when it has no sub
        /// protocol.
        /// </summary>
        public Protocol GetLastSubProtocol()
        {
            Protocol last = this;
            while (last.subProtocol != null)
            {
                last = last.subProtocol;
            }
            return last;
        }

        protected void RegisterRequest(Request request)
        {
            requests.Add(request.Id, request);
        }

        protected void RegisterConnectRequest(Request request)
        {
            RegisterRequest(request);
            connectRequest = request;
        }

        protected void RegisterDisconnectRequest(Request request)
        {
            RegisterRequest(request);
            disconnectRequest = request;
        }

        protected void RegisterAbortRequest(Request request)
        {
            RegisterRequest(request);
            abortRequest = request;
        }

        /// <summary>
        /// Runs the request registered here under this id; an id this protocol does not know is
        /// handed to its sub protocol. Null when no protocol of the chain knows it.
        /// </summary>
        public virtual object[] ExecuteCommunicationRequest(string requestId, params object[] arguments)
        {
            Request request;
            if (requestId != null && requests.TryGetValue(requestId, out request))
            {
                return request.Execute(arguments);
            }
            return subProtocol?.ExecuteCommunicationRequest(requestId, arguments);
        }

        /// <summary>
        /// Encodes the request, wraps the frame through each sub protocol, has the physical
        /// protocol at the bottom send it, unwraps the reply on the way back up and decodes it.
        /// Null when this protocol accepts no request now, or when no frame or no reply comes.
        /// </summary>
        public virtual object[] SendData(Request request, params object[] arguments)
        {
            if (!CanAcceptRequest())
            {
                return null;
            }
            byte[] frame = request.EncodeInNativeFormat(arguments);
            if (frame == null)
            {
                return null;
            }

            object[] parentConnectionInfo = null;
            Protocol connection = this;
            while (connection.subProtocol != null)
            {
                frame = connection.subProtocol.EncapsulateFrame(parentConnectionInfo, frame, request);
                connection = connection.subProtocol;
                PhysicalProtocol physical = connection as PhysicalProtocol;
                if (physical != null)
                {
                    parentConnectionInfo = physical.GetUserConnectionInfoAsObjects();
                }
            }

            byte[] response = (connection as PhysicalProtocol)?.SendEncapsulatedRequest(frame);
            while (response != null && connection != this)
            {
                response = connection.DecapsulateFrame(response, request);
                connection = connection.parentProtocol;
            }
            return response == null ? null : request.DecodeFromNativeFormat(response);
        }

        /// <summary>
        /// Wraps a frame of the protocol above in this protocol's header. A request that manages
        /// its own header wraps it itself; otherwise the frame passes unchanged.
        /// </summary>
        public virtual byte[] EncapsulateFrame(object[] parentConnectionInfo, byte[] frame, Request request)
        {
            ISpecialHeaderManagement headerManagement = request as ISpecialHeaderManagement;
            return headerManagement != null ? headerManagement.EncapsulateInParentHeaderFrame(frame) : frame;
        }

        public virtual byte[] DecapsulateFrame(byte[] frame, Request request)
        {
            ISpecialHeaderManagement headerManagement = request as ISpecialHeaderManagement;
            return headerManagement != null ? headerManagement.DecapsulateInParentHeaderFrame(frame) : frame;
        }

        /// <summary>
        /// Runs the registered connect request, or, for a protocol without one, connects its sub
        /// protocol.
        /// </summary>
        public virtual object[] Connect(params object[] arguments)
        {
            return connectRequest != null ? connectRequest.Execute(arguments) : subProtocol?.Connect(arguments);
        }

        public virtual object[] Disconnect(params object[] arguments)
        {
            return disconnectRequest != null ? disconnectRequest.Execute(arguments) : subProtocol?.Disconnect(arguments);
        }

        public virtual void Abort(params object[] arguments)
        {
            if (abortRequest != null)
            {
                abortRequest.Execute(arguments);
            }
            else
            {
                subProtocol?.Abort(arguments);
            }
        }

        /// <summary>
        /// Keeps the value and hands it down the chain.
        /// </summary>
        public virtual void SetCommunicationFrameSizeReduced(bool value)
        {
            communicationFrameSizeReduced = value;
            subProtocol?.SetCommunicationFrameSizeReduced(value);
        }

        /// <summary>
        /// Tells this protocol that the connection carrying it has closed; the news goes on down the
        /// chain.
        /// </summary>
        public virtual void NotifyParentConnectionClosed()
        {
            subProtocol?.NotifyParentConnectionClosed();
        }

        public abstract string GetDataToSave();

        public abstract void LoadSavedData(string dataToLoad);

        /// <summary>
        /// Whether this protocol can carry a request now.
        /// </summary>
        protected abstract bool CanAcceptRequest();
    }
}
