using System.Globalization;
using System.Text;
using System.Xml;
using ArchitectureLayer.Architecture;
using RENLAVO.ProtMgr.Communication;
using Xml = Tools.Xml;

namespace RENLAVO.ModbusTCPProtocol.Requests
{
    /// <summary>
    /// Builds the disconnect request (communication reference, time-out), or the abort request
    /// (communication reference alone); the reference is dropped from the protocol's table once the
    /// request is built, whatever the reply.
    /// </summary>
    internal class DisconnectRequest : SimpleRequestForPhysical
    {
        private readonly ModbusTCPProtocol protocol;
        private readonly string rootName;

        public DisconnectRequest(IKernel kernel, Protocol protocolOwner, bool abort = false)
            : base(abort ? "MB_ABORT" : "MB_DISCONNECT", kernel, protocolOwner)
        {
            protocol = (ModbusTCPProtocol)protocolOwner;
            rootName = abort ? "MBAbortRequest" : "MBDisconnectRequest";
        }

        public override string EncodeInPS3Format(object[] arguments)
        {
            string communicationReference = System.Convert.ToString(arguments[0], CultureInfo.InvariantCulture);
            StringBuilder writerBuffer = new StringBuilder();
            using (XmlWriter writer = Xml.Writing.CreateXmlWriter(true, true, writerBuffer))
            {
                Xml.Writing.StartBuffer(writer, rootName);
                writer.WriteAttributeString("communicationReference", communicationReference);
                if (arguments.Length > 1)
                {
                    writer.WriteAttributeString("timeOut", System.Convert.ToString(arguments[1], CultureInfo.InvariantCulture));
                }
                Xml.Writing.CloseBuffer(writer);
            }
            protocol.RemoveCommunicationReference(communicationReference);
            return writerBuffer.ToString();
        }

        public override object[] DecodePS3Format(string response)
        {
            string communicationReference = null;
            if (!string.IsNullOrEmpty(response))
            {
                using (XmlReader reader = Xml.Reading.CreateXmlReader(response, true, true, true))
                {
                    reader.ReadToFollowing("MBDisconnectResponse");
                    communicationReference = reader.GetAttribute("communicationReference");
                }
            }
            return new object[] { communicationReference };
        }
    }
}
