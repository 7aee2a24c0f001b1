/*
 * Registers the EIP_DataExchange request id with the protocol, but every encode and decode method
 * throws NotImplementedException. Modbus data exchange is built instead by
 * EtherNetIPProtocol.EncodeDataExchangeRequest.
 */
using ArchitectureLayer.Architecture;
using RENLAVO.ProtMgr.Communication;

namespace RENLAVO.EtherNetIPProtocol.Requests
{
    internal class DataExchangeRequest : SimpleRequestForPhysical
    {
        private readonly EtherNetIPProtocol protocol;
        private const string REQUEST_ID = "EIP_DataExchange";

        public DataExchangeRequest(IKernel kernel, Protocol protocolOwner)
            : base(REQUEST_ID, kernel, protocolOwner)
        {
            // as yields null if the owner is another protocol type; this class never reads the
            // field.
            protocol = protocolOwner as EtherNetIPProtocol;
        }

        public override byte[] EncodeInNativeFormat(params object[] arguments) { throw new System.NotImplementedException(); }
        public override object[] DecodeFromNativeFormat(byte[] response) { throw new System.NotImplementedException(); }

        public override string EncodeInPS3Format(object[] arguments) { throw new System.NotImplementedException(); }
        public override object[] DecodePS3Format(string response) { throw new System.NotImplementedException(); }
    }
}
