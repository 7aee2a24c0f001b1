/*
 * Builds the EIPAbortRequest XML for a communication reference and removes that reference from the
 * owning protocol as soon as the request is encoded. DecodePS3Format returns null and does no
 * bookkeeping, and the native-format methods throw NotImplementedException.
 */
using System.Text;
using System.Xml;
using ArchitectureLayer.Architecture;
using RENLAVO.ProtMgr.Communication;
using Xml = Tools.Xml;

namespace RENLAVO.EtherNetIPProtocol.Requests
{
    internal class AbortRequest : SimpleRequestForPhysical
    {
        private readonly EtherNetIPProtocol protocol;
        private const string REQUEST_ID = "EIP_ABORT";

        public AbortRequest(IKernel kernel, Protocol protocolOwner)
            : base(REQUEST_ID, kernel, protocolOwner)
        {
            // A direct cast, so an owner of any other type makes construction throw
            // InvalidCastException.
            protocol = (EtherNetIPProtocol)protocolOwner;
        }

        public override byte[] EncodeInNativeFormat(params object[] arguments) { throw new System.NotImplementedException(); }
        public override object[] DecodeFromNativeFormat(byte[] response) { throw new System.NotImplementedException(); }

        public override string EncodeInPS3Format(object[] arguments)
        {
            StringBuilder writerBuffer = new StringBuilder();
            XmlWriter writer = Xml.Writing.CreateXmlWriter(true, true, writerBuffer);
            Xml.Writing.StartBuffer(writer, "EIPAbortRequest");

            // A null argument becomes an empty string through Convert.ToString.
            string communicationReference = Utilities.ConvertIntoString(arguments[0]);
            writer.WriteAttributeString("communicationReference", communicationReference);

            Xml.Writing.CloseBuffer(writer);

            // The removal happens at encode time because decoding the reply records nothing.
            protocol.RemoveCommunicationReference(communicationReference);

            return writerBuffer.ToString();
        }

        public override object[] DecodePS3Format(string response) { return null; }
    }
}
