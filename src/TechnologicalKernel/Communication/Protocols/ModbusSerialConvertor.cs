using CommonTools.IO;

namespace TechnologicalKernel.Communication.Protocols
{
    /// <summary>The Modbus serial line protocol's conversions (PS3 requests "MB...Request").</summary>
    internal class ModbusSerialConvertor : ProtocolConvertor
    {
        public ModbusSerialConvertor(ModbusSerialProtocol protocol, FilesManager filesManager, string systemTag)
            : base(protocol.GetProtocolId(), "MB", "x-schema:FDTModbusSerialCommunicationSchema.xml")
        {
        }
    }
}
