/*
 * Handles disconnection by two paths. On the encapsulated path, EncodeInNativeFormat sends
 * nothing: it removes the reference, has the protocol notify the parent once no references remain,
 * and returns null. On the XML path, it encodes EIPDisconnectRequest with the reference and
 * timeout and removes the reference named in the decoded response.
 */
using System.Text;
using System.Xml;
using ArchitectureLayer.Architecture;
using RENLAVO.ProtMgr.Communication;
using Xml = Tools.Xml;

namespace RENLAVO.EtherNetIPProtocol.Requests
{
    public class DisconnectRequest : SimpleRequestForPhysical
    {
        private readonly EtherNetIPProtocol protocol;
        private const string REQUEST_ID = "EIP_DISCONNECT";

        /// <summary>
        /// Holds the last id passed to the native path; nothing else in this class reads it.
        /// </summary>
        private string currentConnectionId;

        public DisconnectRequest(IKernel kernel, Protocol protocolOwner)
            : base(REQUEST_ID, kernel, protocolOwner)
        {
            protocol = protocolOwner as EtherNetIPProtocol;
        }

        public override byte[] EncodeInNativeFormat(params object[] arguments)
        {
            currentConnectionId = Utilities.ConvertIntoString(arguments[0]);
            // The removal must come before the notification, which checks whether the table is
            // empty.
            protocol.RemoveCommunicationReference(currentConnectionId);
            protocol.OnDisconnectedWhenEncapsulated();
            return null;
        }

        public override object[] DecodeFromNativeFormat(byte[] response) { throw new System.NotImplementedException(); }

        public override string EncodeInPS3Format(object[] arguments)
        {
            StringBuilder writerBuffer = new StringBuilder();
            XmlWriter writer = Xml.Writing.CreateXmlWriter(true, true, writerBuffer);
            Xml.Writing.StartBuffer(writer, "EIPDisconnectRequest");

            string communicationReference = Utilities.ConvertIntoString(arguments[0]);
            writer.WriteAttributeString("communicationReference", communicationReference);

            // Argument 1 is required here, unlike in ConnectRequest, and is converted with the
            // en-US culture.
            int timeOut = Utilities.ConvertIntoInt(arguments[1]);
            writer.WriteStartAttribute("timeOut");
            writer.WriteValue(timeOut);
            writer.WriteEndAttribute();

            Xml.Writing.CloseBuffer(writer);
            return writerBuffer.ToString();
        }

        public override object[] DecodePS3Format(string response)
        {
            object[] result;

            // A null result here makes DisconnectDefault report success.
            if (string.IsNullOrEmpty(response))
            {
                result = null;
            }
            else
            {
                XmlReader reader = Xml.Reading.CreateXmlReader(response, true, true, true);
                reader.ReadToFollowing("EIPDisconnectResponse");
                string communicationReference = reader.GetAttribute("communicationReference");
                result = new object[] { communicationReference };
                reader.Close();

                // The reference may already be gone from the native path; removing it again is
                // ignored.
                protocol.RemoveCommunicationReference(communicationReference);
            }

            return result;
        }
    }
}
