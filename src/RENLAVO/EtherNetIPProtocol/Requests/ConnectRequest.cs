/*
 * Encodes the EIPConnectRequest XML from an extended identifier and a timeout. When it decodes the
 * EIPConnectResponse, it records the returned communication reference against that identifier in
 * the owning protocol. The identifier is held in a field between the two calls, so encoding and
 * decoding for one connection must not interleave with another. The native-format methods throw
 * NotImplementedException.
 */
using System.Text;
using System.Xml;
using ArchitectureLayer.Architecture;
using RENLAVO.ProtMgr.Communication;
using Xml = Tools.Xml;

namespace RENLAVO.EtherNetIPProtocol.Requests
{
    internal class ConnectRequest : SimpleRequestForPhysical
    {
        private readonly EtherNetIPProtocol protocol;
        private const string REQUEST_ID = "EIP_CONNECT";

        /// <summary>
        /// Set by EncodeInPS3Format and read by DecodePS3Format. It keeps its previous value when
        /// argument 0 is null.
        /// </summary>
        private string extendedIdentifier;

        public ConnectRequest(IKernel kernel, Protocol protocolOwner)
            : base(REQUEST_ID, kernel, protocolOwner)
        {
            protocol = protocolOwner as EtherNetIPProtocol;
        }

        public override byte[] EncodeInNativeFormat(params object[] arguments) { throw new System.NotImplementedException(); }
        public override object[] DecodeFromNativeFormat(byte[] response) { throw new System.NotImplementedException(); }

        public override string EncodeInPS3Format(object[] arguments)
        {
            StringBuilder writerBuffer = new StringBuilder();
            XmlWriter writer = Xml.Writing.CreateXmlWriter(true, true, writerBuffer);
            Xml.Writing.StartBuffer(writer, "EIPConnectRequest");

            // A null argument only omits its attribute, but the array must still have both
            // indexes.
            if (arguments[0] != null)
            {
                extendedIdentifier = arguments[0].ToString();
                writer.WriteStartAttribute("extendedIdentifier");
                writer.WriteValue(extendedIdentifier);
                writer.WriteEndAttribute();
            }

            if (arguments[1] != null)
            {
                // Converted with the en-US culture, so a numeric string such as "5000" is accepted
                // too.
                int i = Utilities.ConvertIntoInt(arguments[1]);
                writer.WriteStartAttribute("timeOut");
                writer.WriteValue(i);
                writer.WriteEndAttribute();
            }

            Xml.Writing.CloseBuffer(writer);
            return writerBuffer.ToString();
        }

        public override object[] DecodePS3Format(string response)
        {
            object[] result;

            // An empty response yields null, which ConnectDefault treats as failure.
            if (string.IsNullOrEmpty(response))
            {
                result = null;
            }
            else
            {
                XmlReader reader = Xml.Reading.CreateXmlReader(response, true, true, true);
                reader.ReadToFollowing("EIPConnectResponse");

                string communicationReference = reader.GetAttribute("communicationReference");
                result = new object[] { communicationReference };
                reader.Close();


                // Registering the reference here is what lets CanAcceptRequest start accepting
                // requests.
                protocol.AddCommunicationReference(communicationReference, extendedIdentifier);
            }

            return result;
        }
    }
}
