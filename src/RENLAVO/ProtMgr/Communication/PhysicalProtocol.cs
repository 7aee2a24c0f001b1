namespace RENLAVO.ProtMgr.Communication
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using ArchitectureLayer.Architecture;
    using RENLAVO.ProtMgr.Architecture;

    /// <summary>
    /// The protocol at the bottom of a chain: the link to the device, carried out by the
    /// technological kernel. It wraps, sends and unwraps the frames of the protocols it carries,
    /// with the callbacks registered for each of them, and opens its default connection when a
    /// frame must go out and no connection is open.
    /// </summary>
    public abstract class PhysicalProtocol : Protocol
    {
        /// <summary>
        /// Service of the technological kernel that runs the communication requests.
        /// </summary>
        private const string ComRequestService = "ComRequest";

        public delegate byte[] SendAndReceiveCallback(byte[] encapsulatedFrame);

        public delegate byte[] DecapsulateCallback(byte[] frameToDecapsulate, Request request);

        public delegate byte[] EncapsulateCallback(object[] connectionInfo, byte[] frameToEncapsulate, Request request);

        private sealed class Encapsulation
        {
            public SendAndReceiveCallback SendAndReceive;
            public DecapsulateCallback Decapsulate;
            public EncapsulateCallback Encapsulate;
        }

        /// <summary>
        /// Keyed by the lower-cased id of the carried protocol.
        /// </summary>
        private readonly Dictionary<string, Encapsulation> encapsulations = new Dictionary<string, Encapsulation>();

        /// <summary>
        /// Open connections and the connection id the device gave each of them.
        /// </summary>
        private readonly Dictionary<ConnectionParams, string> connections = new Dictionary<ConnectionParams, string>();

        private bool defaultConnectionOpen;

        protected PhysicalProtocol(string protocolId, IKernel kernel, ProtocolsManagerBrick protocolsManager)
            : base(protocolId, kernel, protocolsManager)
        {
        }

        protected void RegisterProtocolEncapsulation(string carriedProtocolId, SendAndReceiveCallback sendAndReceive,
            DecapsulateCallback decapsulate, EncapsulateCallback encapsulate)
        {
            encapsulations[carriedProtocolId.ToLower()] = new Encapsulation
            {
                SendAndReceive = sendAndReceive,
                Decapsulate = decapsulate,
                Encapsulate = encapsulate
            };
        }

        /// <summary>
        /// The callbacks registered for the protocol directly above, or null.
        /// </summary>
        private Encapsulation CarriedEncapsulation()
        {
            Encapsulation encapsulation = null;
            if (parentProtocol != null)
            {
                encapsulations.TryGetValue(parentProtocol.Id.ToLower(), out encapsulation);
            }
            return encapsulation;
        }

        public override byte[] EncapsulateFrame(object[] parentConnectionInfo, byte[] frame, Request request)
        {
            Encapsulation encapsulation = CarriedEncapsulation();
            return encapsulation != null ? encapsulation.Encapsulate(parentConnectionInfo, frame, request) : base.EncapsulateFrame(parentConnectionInfo, frame, request);
        }

        public override byte[] DecapsulateFrame(byte[] frame, Request request)
        {
            Encapsulation encapsulation = CarriedEncapsulation();
            return encapsulation != null ? encapsulation.Decapsulate(frame, request) : base.DecapsulateFrame(frame, request);
        }

        /// <summary>
        /// Sends a wrapped frame of the protocol above and returns the reply; opens the default
        /// connection first when no connection can carry it. Null when the protocol above is not
        /// carried, the default connection fails or no reply comes.
        /// </summary>
        public byte[] SendEncapsulatedRequest(byte[] frame)
        {
            Encapsulation encapsulation = CarriedEncapsulation();
            if (encapsulation == null)
            {
                return null;
            }
            if (!CanAcceptRequest())
            {
                if (!ConnectDefault())
                {
                    return null;
                }
                defaultConnectionOpen = true;
            }
            return encapsulation.SendAndReceive(frame);
        }

        /// <summary>
        /// Closes the default connection when it is open.
        /// </summary>
        public void CloseDefaultConnection()
        {
            if (defaultConnectionOpen)
            {
                defaultConnectionOpen = false;
                DisconnectDefault();
            }
        }

        /// <summary>
        /// A connection with the same parameters as an open one is shared: its id is returned and
        /// nothing is sent.
        /// </summary>
        public override object[] Connect(params object[] arguments)
        {
            ConnectionParams connectionParams = CreateConnectionParams(arguments);
            string connectionId;
            if (connections.TryGetValue(connectionParams, out connectionId))
            {
                return new object[] { connectionId };
            }
            object[] result = base.Connect(arguments);
            if (result != null && result.Length != 0 && !string.IsNullOrEmpty(result[0] as string))
            {
                connections[connectionParams] = (string)result[0];
            }
            return result;
        }

        public override object[] Disconnect(params object[] arguments)
        {
            ForgetConnection(GetConnectionIdFromDisconnect(arguments));
            return base.Disconnect(arguments);
        }

        /// <summary>
        /// Without arguments, aborts the default connection when it is open.
        /// </summary>
        public override void Abort(params object[] arguments)
        {
            if (arguments == null || arguments.Length == 0)
            {
                if (defaultConnectionOpen)
                {
                    defaultConnectionOpen = false;
                    AbortDefault();
                }
                return;
            }
            ForgetConnection(GetConnectionIdFromAbort(arguments));
            base.Abort(arguments);
        }

        private void ForgetConnection(string connectionId)
        {
            foreach (ConnectionParams connectionParams in connections.Where(c => c.Value == connectionId).Select(c => c.Key).ToList())
            {
                connections.Remove(connectionParams);
            }
        }

        /// <summary>
        /// The connection carrying this protocol closed: the default connection is no longer open.
        /// </summary>
        public override void NotifyParentConnectionClosed()
        {
            defaultConnectionOpen = false;
            base.NotifyParentConnectionClosed();
        }

        /// <summary>
        /// Hands an XML communication request to the technological kernel, through the frame's
        /// "ComRequest" service, and returns its XML reply (the first result), or null.
        /// </summary>
        protected internal string SendComRequestToTK(string request)
        {
            object[] result = kernel.ServicesManager.ExecuteExternalService(ComRequestService, request);
            return result != null && result.Length != 0 ? result[0] as string : null;
        }

        /// <summary>
        /// True when the reply holds an Error element; its type becomes the protocols manager's
        /// last error.
        /// </summary>
        protected internal bool ResponseIsError(string response)
        {
            if (string.IsNullOrEmpty(response))
            {
                return false;
            }
            using (XmlReader reader = Tools.Xml.Reading.CreateXmlReader(response, true, true, true))
            {
                if (!reader.ReadToFollowing("Error"))
                {
                    return false;
                }
                ProtocolsManager.LastErrorCode = reader.GetAttribute("type");
                ProtocolsManager.LastErrorDescription = reader.GetAttribute("description") ?? string.Empty;
                return true;
            }
        }

        protected abstract bool ConnectDefault();

        protected abstract bool DisconnectDefault();

        protected abstract void AbortDefault();

        protected abstract ConnectionParams CreateConnectionParams(params object[] arguments);

        protected abstract string GetConnectionIdFromDisconnect(params object[] arguments);

        protected abstract string GetConnectionIdFromAbort(params object[] arguments);

        public abstract bool SetUserConnectionInfo(XmlReader inputReader);

        public abstract string GetUserConnectionInfoAsXml();

        public abstract object[] GetUserConnectionInfoAsObjects();
    }
}
