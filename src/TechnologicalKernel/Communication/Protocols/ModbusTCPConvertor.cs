using CommonTools.IO;

namespace TechnologicalKernel.Communication.Protocols
{
    /// <summary>The Modbus TCP protocol's conversions (PS3 requests "MB...Request").</summary>
    internal class ModbusTCPConvertor : ProtocolConvertor
    {
        public ModbusTCPConvertor(ModbusTCPProtocol protocol, FilesManager filesManager, string systemTag, CommunicationManager communicationManager)
            : base(protocol.GetProtocolId(), "MB", "x-schema:FDTModbusTCPCommunicationSchema.xml")
        {
        }
    }
}
