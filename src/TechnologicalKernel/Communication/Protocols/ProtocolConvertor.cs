using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Tools.Xml;

namespace TechnologicalKernel.Communication.Protocols
{
    /// <summary>
    /// Conversions shared by the protocols whose requests carry over one to one. A PS3 request
    /// "&lt;prefix&gt;ConnectRequest" becomes the FDT "ConnectRequest" of the protocol's
    /// communication schema with the same attributes (the time-out, which is the kernel's, is left
    /// out); a transaction "&lt;prefix&gt;&lt;Name&gt;Request" becomes a "TransactionRequest"
    /// whose requestType is Name; the answers come back the other way, a transaction's answer
    /// being the element the FDT TransactionResponse holds.
    /// </summary>
    internal abstract class ProtocolConvertor : IProtocolConvertor
    {
        protected const string FDT_ROOT_ELT = "FDT";
        protected const string NS_FDT_PREFIX = "fdt";
        protected const string NS_FDT_DATATYPES_SCHEMA = "x-schema:FDTDataTypesSchema.xml";
        private const string TIME_OUT = "timeOut";
        private const string REQUEST = "Request";

        private readonly string protocolId;
        private readonly string ps3Prefix;
        private readonly string communicationSchema;
        private readonly Dictionary<string, string> processChannels = new Dictionary<string, string>();

        protected ProtocolConvertor(string protocolId, string ps3Prefix, string communicationSchema)
        {
            this.protocolId = protocolId;
            this.ps3Prefix = ps3Prefix;
            this.communicationSchema = communicationSchema;
        }

        public string GetManagedProtocolId()
        {
            return this.protocolId;
        }

        /// <summary>The PS3 device identification's content, under the FDT DeviceIdentifications of the protocol.</summary>
        public string FromPS3DeviceIdentificationToFdt(string ps3DeviceIdentification)
        {
            return this.WriteFdt("x-schema:DTMDeviceTypeIdentSchema.xml", w =>
            {
                w.WriteStartElement("DeviceIdentifications");
                w.WriteAttributeString("busCategory", NS_FDT_DATATYPES_SCHEMA, this.protocolId);
                using (XmlReader reader = Reading.CreateXmlReader(ps3DeviceIdentification, true, true, true))
                {
                    reader.MoveToContent();
                    w.WriteRaw(reader.ReadInnerXml());
                }
                w.WriteEndElement();
            });
        }

        public string ToFdtConnectionRequest(XmlReader ps3ComRequest)
        {
            return this.ToFdtRequest(ps3ComRequest, "ConnectRequest", null);
        }

        public string ToPs3ConnectionResponse(XmlReader fdtComResponse)
        {
            return this.ToPs3Response(fdtComResponse, "ConnectResponse");
        }

        public string ToFdtDisconnectionRequest(XmlReader ps3DisconnectRequest)
        {
            return this.ToFdtRequest(ps3DisconnectRequest, "DisconnectRequest", null);
        }

        public string ToPs3DisconnectionResponse(XmlReader fdtComResponse)
        {
            return this.ToPs3Response(fdtComResponse, "DisconnectResponse");
        }

        public string ToFdtTransactionRequest(XmlReader ps3ComRequest)
        {
            ps3ComRequest.MoveToContent();
            string name = ps3ComRequest.LocalName;
            string requestType = name.StartsWith(this.ps3Prefix) ? name.Substring(this.ps3Prefix.Length) : name;
            if (requestType.EndsWith(REQUEST))
            {
                requestType = requestType.Substring(0, requestType.Length - REQUEST.Length);
            }
            return this.ToFdtRequest(ps3ComRequest, "TransactionRequest", requestType);
        }

        /// <summary>The element the FDT TransactionResponse holds, as the PS3 answer.</summary>
        public string ToPs3TransactionResponse(XmlReader fdtComResponse)
        {
            if (!MoveToElement(fdtComResponse, "TransactionResponse"))
            {
                return string.Empty;
            }
            using (XmlReader content = fdtComResponse.ReadSubtree())
            {
                content.Read();
                while (content.Read())
                {
                    if (content.NodeType == XmlNodeType.Element)
                    {
                        return content.ReadOuterXml();
                    }
                }
            }
            return string.Empty;
        }

        public string ToAbortRequest(XmlReader ps3Request)
        {
            ps3Request.MoveToContent();
            return this.WriteFdt(this.communicationSchema, w =>
            {
                w.WriteStartElement("Abort");
                Writing.CopyAnAttribute(ps3Request, w, "communicationReference", "communicationReference");
                w.WriteEndElement();
            });
        }

        /// <summary>The protocol's BusInformation: its bus category and the PS3 connection information's attributes.</summary>
        public void AppendConnectionInfo(XmlWriter outputWriter, XmlReader ps3Information)
        {
            ps3Information.MoveToContent();
            outputWriter.WriteStartElement("BusInformation");
            outputWriter.WriteAttributeString("busCategory", NS_FDT_DATATYPES_SCHEMA, this.protocolId);
            outputWriter.WriteStartElement("ConnectionInfo", this.communicationSchema);
            CopyAttributes(ps3Information, outputWriter, null);
            outputWriter.WriteEndElement();
            outputWriter.WriteEndElement();
        }

        public string ToPs3ConnectionInfo(XmlReader fdtConnectionInfo)
        {
            StringBuilder buffer = new StringBuilder();
            using (XmlWriter writer = Writing.CreateXmlWriter(true, false, buffer))
            {
                Writing.StartBuffer(writer, this.ps3Prefix + "ConnectionInfo", null);
                writer.WriteAttributeString("protocolId", this.protocolId);
                if (MoveToElement(fdtConnectionInfo, "ConnectionInfo"))
                {
                    CopyAttributes(fdtConnectionInfo, writer, "protocolId");
                }
                Writing.CloseBuffer(writer);
            }
            return buffer.ToString();
        }

        public bool SupportsProcessChannel()
        {
            return this.processChannels.Count > 0;
        }

        public void AppendChannelReference(XmlWriter writer)
        {
            foreach (string channelId in this.processChannels.Keys)
            {
                writer.WriteStartElement("ChannelReference", NS_FDT_DATATYPES_SCHEMA);
                writer.WriteAttributeString("idref", channelId);
                writer.WriteEndElement();
            }
        }

        public Dictionary<string, string> GetChannels()
        {
            return this.processChannels;
        }

        public string GetBasicChannelParameter(string channelId)
        {
            return string.Format(@"<?xml version='1.0'?><FDT xmlns='x-schema:FDTBasicChannelParameterSchema.xml' xmlns:fdt='x-schema:FDTDataTypesSchema.xml'><FDTChannelType><fdt:VersionInformation name='' /></FDTChannelType><FDTBasicChannel fdt:tag='{0}_TAG' fdt:id='{0}' /></FDT>", channelId);
        }

        private string ToFdtRequest(XmlReader ps3Request, string fdtName, string requestType)
        {
            ps3Request.MoveToContent();
            return this.WriteFdt(this.communicationSchema, w =>
            {
                w.WriteStartElement(fdtName);
                if (requestType != null)
                {
                    w.WriteAttributeString("requestType", requestType);
                }
                CopyAttributes(ps3Request, w, TIME_OUT);
                if (!ps3Request.IsEmptyElement)
                {
                    w.WriteRaw(ps3Request.ReadInnerXml());
                }
                w.WriteEndElement();
            });
        }

        private string ToPs3Response(XmlReader fdtResponse, string fdtName)
        {
            if (!MoveToElement(fdtResponse, fdtName))
            {
                return string.Empty;
            }
            StringBuilder buffer = new StringBuilder();
            using (XmlWriter writer = Writing.CreateXmlWriter(true, false, buffer))
            {
                Writing.StartBuffer(writer, this.ps3Prefix + fdtName, null);
                CopyAttributes(fdtResponse, writer, null);
                Writing.CloseBuffer(writer);
            }
            return buffer.ToString();
        }

        private string WriteFdt(string schema, Action<XmlWriter> writeContent)
        {
            StringBuilder buffer = new StringBuilder();
            using (XmlWriter writer = Writing.CreateXmlWriter(true, false, buffer))
            {
                Writing.StartBuffer(writer, FDT_ROOT_ELT, schema, new KeyValuePair<string, string>(NS_FDT_PREFIX, NS_FDT_DATATYPES_SCHEMA));
                writeContent(writer);
                Writing.CloseBuffer(writer);
            }
            return buffer.ToString();
        }

        /// <summary>Moves to the element of this local name (the reader's own included); false when there is none.</summary>
        private static bool MoveToElement(XmlReader reader, string localName)
        {
            if (reader.ReadState == ReadState.Initial)
            {
                reader.MoveToContent();
            }
            do
            {
                if (reader.NodeType == XmlNodeType.Element && reader.LocalName == localName)
                {
                    return true;
                }
            }
            while (reader.Read());
            return false;
        }

        /// <summary>Copies the element's attributes by local name, namespace declarations and the skipped one aside.</summary>
        private static void CopyAttributes(XmlReader reader, XmlWriter writer, string skipped)
        {
            if (reader.MoveToFirstAttribute())
            {
                do
                {
                    if (reader.Prefix != "xmlns" && reader.Name != "xmlns" && reader.LocalName != skipped)
                    {
                        writer.WriteAttributeString(reader.LocalName, reader.Value);
                    }
                }
                while (reader.MoveToNextAttribute());
                reader.MoveToElement();
            }
        }
    }
}
