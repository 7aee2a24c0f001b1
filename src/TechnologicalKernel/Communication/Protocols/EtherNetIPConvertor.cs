namespace TechnologicalKernel.Communication.Protocols
{
    /// <summary>The EtherNet/IP protocol's conversions (PS3 requests "EIP...Request").</summary>
    internal class EtherNetIPConvertor : ProtocolConvertor
    {
        public EtherNetIPConvertor(EtherNetIPProtocol protocol, CommunicationManager fileAccess, string systemTag)
            : base(protocol.GetProtocolId(), "EIP", "x-schema:FDTEtherNetIPCommunicationSchema.xml")
        {
        }
    }
}
