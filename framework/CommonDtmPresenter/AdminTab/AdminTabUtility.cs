using System.Globalization;
using RENLAVO.ProtMgr.Architecture;

namespace CommonDtmPresenter.AdminTab
{
    /// <summary>What the admin tab's presenters share: the channel the device is connected through.</summary>
    public static class AdminTabUtility
    {
        private const string ModbusSerialProtocolId = "59629A40-285F-11DB-A98B-0800200C9A66";
        private const string ModbusTcpProtocolId = "59629A41-285F-11DB-A98B-0800200C9A66";
        private const string EtherNetIpProtocolId = "6CD80F51-019D-4E60-AEAC-B10144943B4B";

        /// <summary>
        /// "MBSL" when connected through Modbus serial, "MBTCP" through Modbus TCP or EtherNet/IP
        /// (they share the Ethernet channel's security), else an empty string.
        /// </summary>
        public static string GetActiveChannel(IProtocolsManagerPort protocolsManager)
        {
            switch (protocolsManager?.GetWorkingPhysicalProtocol()?.ToUpper(CultureInfo.InvariantCulture))
            {
                case ModbusSerialProtocolId:
                    return "MBSL";
                case ModbusTcpProtocolId:
                case EtherNetIpProtocolId:
                    return "MBTCP";
                default:
                    return string.Empty;
            }
        }
    }
}
