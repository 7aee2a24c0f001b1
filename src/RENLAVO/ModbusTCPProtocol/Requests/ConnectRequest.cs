using System.Globalization;
using System.Text;
using System.Xml;
using ArchitectureLayer.Architecture;
using RENLAVO.ProtMgr.Communication;
using Xml = Tools.Xml;

namespace RENLAVO.ModbusTCPProtocol.Requests
{
    /// <summary>
    /// Builds the connect request (address, TCP port, unit id, time-out) and registers the
    /// communication reference the reply gives.
    /// </summary>
    internal class ConnectRequest : SimpleRequestForPhysical
    {
        private readonly ModbusTCPProtocol protocol;
        private const string REQUEST_ID = "MB_CONNECT";
        private string address;

        public ConnectRequest(IKernel kernel, Protocol protocolOwner)
            : base(REQUEST_ID, kernel, protocolOwner)
        {
            protocol = (ModbusTCPProtocol)protocolOwner;
        }

        public override string EncodeInPS3Format(object[] arguments)
        {
            StringBuilder writerBuffer = new StringBuilder();
            using (XmlWriter writer = Xml.Writing.CreateXmlWriter(true, true, writerBuffer))
            {
                Xml.Writing.StartBuffer(writer, "MBConnectRequest");
                // A null address leaves it out: the frame's channel knows the device.
                if (arguments[0] != null)
                {
                    writer.WriteAttributeString("ipaddress", arguments[0].ToString());
                }
                writer.WriteAttributeString("tcpport", System.Convert.ToString(arguments[1], CultureInfo.InvariantCulture));
                writer.WriteAttributeString("unitid", System.Convert.ToString(arguments[2], CultureInfo.InvariantCulture));
                writer.WriteAttributeString("timeOut", System.Convert.ToString(arguments[3], CultureInfo.InvariantCulture));
                Xml.Writing.CloseBuffer(writer);
            }
            address = string.Join(":", arguments[0], arguments[1], arguments[2]);
            return writerBuffer.ToString();
        }

        /// <summary>
        /// Null when the reply holds no communication reference.
        /// </summary>
        public override object[] DecodePS3Format(string response)
        {
            if (string.IsNullOrEmpty(response))
            {
                return null;
            }
            string communicationReference;
            using (XmlReader reader = Xml.Reading.CreateXmlReader(response, true, true, true))
            {
                reader.ReadToFollowing("MBConnectResponse");
                communicationReference = reader.GetAttribute("communicationReference");
            }
            if (string.IsNullOrEmpty(communicationReference))
            {
                return null;
            }
            protocol.AddCommunicationReference(communicationReference, address);
            return new object[] { communicationReference };
        }
    }
}
