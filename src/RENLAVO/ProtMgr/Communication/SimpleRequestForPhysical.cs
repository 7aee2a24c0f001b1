namespace RENLAVO.ProtMgr.Communication
{
    using ArchitectureLayer.Architecture;

    /// <summary>
    /// A request of a physical protocol that the technological kernel carries out: encoded as an
    /// XML buffer, sent as a communication request, and its XML reply decoded. An error reply
    /// gives null.
    /// </summary>
    public abstract class SimpleRequestForPhysical : Request
    {
        protected SimpleRequestForPhysical(string requestId, IKernel kernel, Protocol owner)
            : base(requestId, owner, kernel)
        {
        }

        public override object[] Execute(params object[] arguments)
        {
            PhysicalProtocol physicalProtocol = (PhysicalProtocol)requestOwner;
            string response = physicalProtocol.SendComRequestToTK(EncodeInPS3Format(arguments));
            return physicalProtocol.ResponseIsError(response) ? null : DecodePS3Format(response);
        }

        public abstract string EncodeInPS3Format(object[] arguments);

        public abstract object[] DecodePS3Format(string response);
    }
}
