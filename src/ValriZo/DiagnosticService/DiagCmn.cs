/*
 * Holds the shared keys and byte offsets that DiagnosticService uses to decode a diagnostic reply.
 * The string constants name parameters in the DiagBasicNetworkData configuration, and the ushort
 * constants are offsets into the reply payload.
 */
namespace ValriZo.DiagnosticService
{
    /// <summary>
    /// Class containing commons variables
    /// </summary>
    public class DiagCmn
    {
        public const string Ipaddress = "DiagIpAddress";
        public const string Subnetmask = "DiagSubnet";
        public const string Gateway = "DiagGateway";
        public const string Macaddress = "DiagMacAddress";
        public const string EtherRecOk = "DiagEtherRecOk";
        public const string EtherTransOk = "DiagEtherTransOk";
        public const string OpenClientCon = "OpenClientCon";
        public const string MbErrMsgSent = "MbErrMsgSent";
        public const string MbMsgSent = "MbMsgSent";
        public const string MbMsgReceived = "MbMsgReceived";
        /// <summary>
        /// Offsets count from the start of the payload after the first 7 reply bytes are dropped.
        /// The 2-byte open-connection count at 42..43 is why the error counter starts at 44, and
        /// 4-byte counters such as frames received occupy 34..37.
        /// </summary>
        public const ushort IpAddPos = 10;
        public const ushort SubnetMaskPos = 14;
        public const ushort GatewayPos = 18;
        public const ushort MacAddPos = 22;
        public const ushort EtherFramesRecOkPos = 34;
        public const ushort EtherFramesTransOkPos = 38;
        public const ushort MbOpenClientConPos = 42;
        public const ushort MbErrrorMsgSentPs = 44;
        public const ushort MbMsgSentPos = 48;
        public const ushort MbMsgRecPos = 52;
        public const ushort IpModePos = 77;
    }
}
