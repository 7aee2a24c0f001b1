/*
 * Translates messages between the FDT-side formats and the PS3-side XML used by the internal
 * services, and holds the per-protocol converters that do the protocol-specific part. The
 * constructor fills two base-class tables that map each CommunicationFormatId to one conversion
 * method taking a list of strings and returning a string. Protocol converters are registered by id
 * with AddProtocolConvertor, and SetCurrentProtocol then picks the one that the connection,
 * disconnection, transaction and abort conversions delegate to, so it must run before any of
 * those. The instance also keeps the tag written into connection info.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using CommonTools.IO;
using TechnologicalKernel.Communication.Protocols;

namespace TechnologicalKernel.Communication
{
    /// <summary>
    /// Keeps two pieces of state between calls, the selected protocol converter and the current
    /// tag; the table-driven conversion methods themselves hold nothing else.
    /// </summary>
    internal class CommunicationDataConvertor : FdtDtmDataConvertor
    {
        #region Private Members

        /// <summary>
        /// Protocol converters keyed by the id each reports from GetManagedProtocolId; lookups here
        /// use the id text as given, so keys must match it exactly, case included.
        /// </summary>
        private readonly Dictionary<string, IProtocolConvertor> protocolConvertors;
        /// <summary>
        /// Converter used by the connection, disconnection, transaction and abort conversions; null
        /// until SetCurrentProtocol runs.
        /// </summary>
        private IProtocolConvertor currentConvertor;
        /// <summary>
        /// Tag written on DtmDevice; null until SetNewTag is called or AppendNeededConnectionInfo
        /// falls back to the DTM name.
        /// </summary>
        private string currentTag;

        #endregion

        #region Constructors & Destructor

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CommunicationDataConvertor"/> class.
        /// </summary>
        /// <param name="filesManager">The files manager.</param>
        public CommunicationDataConvertor(FilesManager filesManager, string systemTag)
            : base(filesManager, systemTag)
        {
            // Filled only through AddProtocolConvertor after construction.
            protocolConvertors = new Dictionary<string, IProtocolConvertor>();

            // FDT - PS3
            fdtFormatsToDelegates.Add(CommunicationFormatId.GetSupportedDevicesArgs, ToGetSupportedDevicesArgs);
            // Like every registration here, Dictionary.Add throws ArgumentException on a repeated
            // id, so a format id maps to exactly one method per table.
            fdtFormatsToDelegates.Add(CommunicationFormatId.SetSupportedProtocolsArgs, ToPS3ActiveProtocol);
            fdtFormatsToDelegates.Add(CommunicationFormatId.ReleaseCurrentProtocolArgs, ToCommunicationDtmReleasedArg);
            fdtFormatsToDelegates.Add(CommunicationFormatId.PrepareToReleaseCurrentProtocolArgs,
                                      ToPrepareToReleaseComArg);
            fdtFormatsToDelegates.Add(CommunicationFormatId.ConnectResponse, ConvertConnectionResponse);
            fdtFormatsToDelegates.Add(CommunicationFormatId.DisconnectResponse, ConvertDisconnectionResponse);
            fdtFormatsToDelegates.Add(CommunicationFormatId.TransactionResponse, ConvertTransactionResponse);
            fdtFormatsToDelegates.Add(CommunicationFormatId.UploadRequest, ConvertUploadArgs);
            fdtFormatsToDelegates.Add(CommunicationFormatId.DownloadRequest, ConvertDownloadArgs);

            // PS3 - FDT
            fdtFormatsToDelegates.Add(CommunicationFormatId.OnAbortedConnection, ToOnAbortEventArg);

            // Second table; CommunicationManager asks for SupportedDevices and CompareOnline
            // through FromPS3ToFdtDtm.
            ps3FormatsToDelegates.Add(CommunicationFormatId.SupportedDevices, SupportedDevicesToPS3Format);

            ps3FormatsToDelegates.Add(CommunicationFormatId.ConnectRequest, ConvertConnectionRequest);
            ps3FormatsToDelegates.Add(CommunicationFormatId.DisconnectRequest, ConvertDisconnectionRequest);
            ps3FormatsToDelegates.Add(CommunicationFormatId.TransactionRequest, ConvertTransactionRequest);
            ps3FormatsToDelegates.Add(CommunicationFormatId.AbortRequest, ConvertAbortRequest);
            ps3FormatsToDelegates.Add(CommunicationFormatId.CompareOnline, ConvertOnlineCompareRes);
        }

        #endregion

        #endregion

        /// <summary>
        /// Registers a converter under its own managed id; a second converter with the same id
        /// throws ArgumentException.
        /// </summary>
        public void AddProtocolConvertor(IProtocolConvertor convertor)
        {
            protocolConvertors.Add(convertor.GetManagedProtocolId(), convertor);
        }

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for an id never registered, and the
        /// previous selection then stays in place.
        /// </summary>
        public void SetCurrentProtocol(string protocolId)
        {
            currentConvertor = protocolConvertors[protocolId];
        }

        #region FDT - PS3

        /// <summary>
        /// Puts the first list entry into the protocolId attribute of a GetSupportedDevicesArgs
        /// element, so ["x"] gives protocolId="x"; an empty list throws ArgumentException and
        /// entries after the first are ignored.
        /// </summary>
        private string ToGetSupportedDevicesArgs(IList<string> inputData)
        {
            IEnumerator<string> e = inputData.GetEnumerator();
            if (!e.MoveNext())
            {
                throw new ArgumentException("Input must contain only one element.");
            }
            StringBuilder sb = new StringBuilder();
            using (XmlWriter w = Shared.CommonTools.CreateXmlWriter(true, sb))
            {
                w.WriteStartElement("GetSupportedDevicesArgs");
                w.WriteAttributeString("protocolId", e.Current);

                w.WriteEndElement();
                w.Flush();
                w.Close();
            }

            return sb.ToString();
        }

        /// <summary>
        /// Expects exactly [protocolId, PS3 supported-devices reply] and hands the reply to that
        /// protocol's converter; a wrong count or an unregistered id throws ArgumentException
        /// before any conversion.
        /// </summary>
        private string SupportedDevicesToPS3Format(IList<string> inputData)
        {
            if (inputData.Count != 2)
            {
                throw new ArgumentException("Input data must contain 2 elements.");
            }
            if (!protocolConvertors.ContainsKey(inputData[0]))
            {
                throw new ArgumentException("The protocolId given in the first element of input data is not managed.");
            }
            return protocolConvertors[inputData[0]].FromPS3DeviceIdentificationToFdt(inputData[1]);
        }

        /// <summary>
        /// Sets the new factory tag.
        /// </summary>
        /// <param name="newTag">The new tag.</param>
        /// <returns>Indicates whether there has been a change.</returns>
        public bool SetNewTag(string newTag)
        {
            // Compared before overwriting, so the result says whether the tag changed: null then
            // "A" returns true, "A" then "A" returns false.
            bool raiseEvent = (currentTag != newTag);
            currentTag = newTag;
            return raiseEvent;
        }

        /// <summary>
        /// Writes a DtmDevice element with the tag, then a ChannelReferences block only if some
        /// listed protocol supports process channels, then each protocol's connection info.
        /// XmlReader is forward-only, so each stage opens a new reader over the same string; the
        /// first pass exists because the wrapper decision must be made before any child is written.
        /// </summary>
        public void AppendNeededConnectionInfo(XmlWriter outputWriter, string dtmName, string ps3ConnectionInfo)
        {
            // Add the mandatory DtmDevice element
            outputWriter.WriteStartElement("DtmDevice");
            // The DTM name is stored, not just used, so later calls keep it until SetNewTag
            // replaces it.
            if (currentTag == null)
            {
                currentTag = dtmName;
            }
            outputWriter.WriteAttributeString("tag", _NS_FDT_DATATYPES_SCHEMA, this.currentTag);
            outputWriter.WriteAttributeString("readAccess", _NS_FDT_DATATYPES_SCHEMA, "1");
            outputWriter.WriteAttributeString("writeAccess", _NS_FDT_DATATYPES_SCHEMA, "1");

            string protocolId;
            // OR-accumulated: one protocol supporting process channels is enough.
            bool needsChannelReferences = false;

            using (XmlReader ps3ConnectionReader = Tools.Xml.Reading.CreateXmlReader(ps3ConnectionInfo, true, true, true))
            {
                while (ps3ConnectionReader.ReadToFollowing("Protocol"))
                {
                    protocolId = ps3ConnectionReader.GetAttribute("id");

                    // Go after the ProtocolId element
                    ps3ConnectionReader.Read();

                    // Skips whitespace and other non-element nodes so the reader rests on the
                    // first child element of Protocol, or at end of input.
                    while (!ps3ConnectionReader.IsStartElement() && (!ps3ConnectionReader.EOF))
                    {
                        ps3ConnectionReader.Read();
                    }

                    // Protocols with no registered converter are skipped in all three passes.
                    if (protocolConvertors.ContainsKey(protocolId))
                    {
                        needsChannelReferences |= protocolConvertors[protocolId].SupportsProcessChannel();
                    }
                }
            }

            if (needsChannelReferences)
            {
                // Opened once; each managed protocol appends its own references inside it.
                outputWriter.WriteStartElement("ChannelReferences", _NS_FDT_DATATYPES_SCHEMA);

                using (XmlReader ps3ConnectionReader = Tools.Xml.Reading.CreateXmlReader(ps3ConnectionInfo, true, true, true))
                {
                    while (ps3ConnectionReader.ReadToFollowing("Protocol"))
                    {
                        protocolId = ps3ConnectionReader.GetAttribute("id");

                        // Go after the ProtocolId element
                        ps3ConnectionReader.Read();

                        while (!ps3ConnectionReader.IsStartElement() && (!ps3ConnectionReader.EOF))
                        {
                            ps3ConnectionReader.Read();
                        }

                        if (protocolConvertors.ContainsKey(protocolId))
                        {
                            protocolConvertors[protocolId].AppendChannelReference(outputWriter);
                        }
                    }
                }

                outputWriter.WriteEndElement();
            }

            using (XmlReader ps3ConnectionReader = Tools.Xml.Reading.CreateXmlReader(ps3ConnectionInfo, true, true, true))
            {
                while (ps3ConnectionReader.ReadToFollowing("Protocol"))
                {
                    protocolId = ps3ConnectionReader.GetAttribute("id");

                    // Go after the ProtocolId element
                    ps3ConnectionReader.Read();

                    while (!ps3ConnectionReader.IsStartElement() && (!ps3ConnectionReader.EOF))
                    {
                        ps3ConnectionReader.Read();
                    }

                    if (protocolConvertors.ContainsKey(protocolId))
                    {
                        // ReadSubtree hands the converter only the element the reader now sits on,
                        // the first child of this Protocol.
                        protocolConvertors[protocolId].AppendConnectionInfo(outputWriter, ps3ConnectionReader.ReadSubtree());
                    }
                }
            }

            // Closes the DtmDevice element opened at the start, so all output stays inside it.
            outputWriter.WriteEndElement();
        }

        /// <summary>
        /// Reads the first argument through the files manager and lets the selected converter build
        /// the FDT connection request. The disconnection and abort conversions follow the same
        /// pattern with another converter method.
        /// </summary>
        private string ConvertConnectionRequest(IList<string> arguments)
        {
            string retNode;
            using (XmlReader ps3Reader = Shared.CommonTools.CreateXmlReader(this.filesManager, arguments[0]))
            {
                retNode = currentConvertor.ToFdtConnectionRequest(ps3Reader);
                ps3Reader.Close();
            }

            return retNode;
        }

        private string ConvertConnectionResponse(IList<string> arguments)
        {
            string retNode;
            using (XmlReader ps3Reader = Shared.CommonTools.CreateXmlReader(this.filesManager, arguments[0]))
            {
                retNode = currentConvertor.ToPs3ConnectionResponse(ps3Reader);
                ps3Reader.Close();
            }

            return retNode;
        }

        private string ConvertDisconnectionRequest(IList<string> arguments)
        {
            string retNode;
            using (XmlReader ps3Reader = Shared.CommonTools.CreateXmlReader(this.filesManager, arguments[0]))
            {
                retNode = currentConvertor.ToFdtDisconnectionRequest(ps3Reader);
                ps3Reader.Close();
            }

            return retNode;
        }

        private string ConvertDisconnectionResponse(IList<string> arguments)
        {
            string retNode;
            using (XmlReader ps3Reader = Shared.CommonTools.CreateXmlReader(this.filesManager, arguments[0]))
            {
                retNode = currentConvertor.ToPs3DisconnectionResponse(ps3Reader);
                ps3Reader.Close();
            }

            return retNode;
        }

        private string ConvertTransactionRequest(IList<string> arguments)
        {
            string retNode;
            using (XmlReader ps3Reader = Shared.CommonTools.CreateXmlReader(this.filesManager, arguments[0]))
            {
                // Advances one node before handing over, unlike the connection and abort
                // conversions, so the transaction converter gets a reader already on the first
                // node.
                ps3Reader.Read();
                retNode = currentConvertor.ToFdtTransactionRequest(ps3Reader);
                ps3Reader.Close();
            }

            return retNode;
        }

        private string ConvertTransactionResponse(IList<string> arguments)
        {
            string retNode;
            using (XmlReader ps3Reader = Shared.CommonTools.CreateXmlReader(this.filesManager, arguments[0]))
            {
                // Same single-node advance as for the transaction request.
                ps3Reader.Read();
                retNode = currentConvertor.ToPs3TransactionResponse(ps3Reader);
                ps3Reader.Close();
            }

            return retNode;
        }

        private string ConvertAbortRequest(IList<string> arguments)
        {
            string retNode;
            using (XmlReader ps3Reader = Shared.CommonTools.CreateXmlReader(this.filesManager, arguments[0]))
            {
                retNode = currentConvertor.ToAbortRequest(ps3Reader);
                ps3Reader.Close();
            }

            return retNode;
        }

        /// <summary>
        /// Builds an FDT online-compare document from the PS3 result; without an
        /// OnlineCompareResult element the result is an empty string.
        /// </summary>
        private string ConvertOnlineCompareRes(IList<string> arguments)
        {
            StringBuilder sb;
            using (XmlReader ps3Reader = Shared.CommonTools.CreateXmlReader(this.filesManager, arguments[0]))
            {
                sb = new StringBuilder();
                if (ps3Reader.ReadToFollowing("OnlineCompareResult"))
                {
                    // Steps past the OnlineCompareResult start tag so Name is that of its first
                    // child, which the switch examines.
                    ps3Reader.ReadStartElement();
                    XmlWriter w = Tools.Xml.Writing.CreateXmlWriter(true, true, sb);
                    KeyValuePair<string, string> namespaceFdt
                        = new KeyValuePair<string, string>(_NS_FDT_PREFIX, _NS_FDT_DATATYPES_SCHEMA);
                    // Opens an FDT root that declares the fdt prefix and references the
                    // DTMOnlineCompareSchema.xml schema.
                    Tools.Xml.Writing.StartBuffer(w, "FDT", "x-schema:DTMOnlineCompareSchema.xml", namespaceFdt);

                    // A child other than CompareResult or CommunicationError yields the root with
                    // no child.
                    switch (ps3Reader.Name)
                    {
                        case "CompareResult":
                            // Written without a namespace, whereas CommunicationError is written
                            // in the FDT data-types namespace.
                            w.WriteStartElement("CompareResult");
                            Tools.Xml.Writing.CopyAnAttribute(ps3Reader, w, "result", "statusFlag");
                            w.WriteEndElement();
                            break;
                        case "CommunicationError":
                            w.WriteStartElement("CommunicationError", _NS_FDT_DATATYPES_SCHEMA);
                            Tools.Xml.Writing.CopyAnAttribute(ps3Reader, w, "errorType", "communicationError");
                            w.WriteEndElement();
                            break;
                    }

                    Tools.Xml.Writing.CloseBuffer(w);
                }
            }

            return sb.ToString();
        }

        #endregion

        #region PS3 - FDT

        /// <summary>
        /// Builds SetCurrentProtocolArgs with the first argument as protocolId;
        /// CommunicationManager sends this to the SetCurrentProtocol service.
        /// </summary>
        private string ToPS3ActiveProtocol(IList<string> arguments)
        {
            StringBuilder sb = new StringBuilder();

            using (XmlWriter w = Shared.CommonTools.CreateXmlWriter(true, sb))
            {
                string protocolId = arguments[0];

                w.WriteStartElement("SetCurrentProtocolArgs");
                w.WriteAttributeString("protocolId", protocolId);
                w.WriteEndElement();

                w.WriteEndDocument();

                w.Flush();
                w.Close();
            }

            return sb.ToString();
        }

        /// <summary>
        /// Arguments are ignored; the release request carries no data.
        /// </summary>
        private string ToCommunicationDtmReleasedArg(IList<string> arguments)
        {
            return @"<ReleaseCurrentProtocolArgs />";
        }

        /// <summary>
        /// Fixed text, arguments ignored.
        /// </summary>
        private string ToPrepareToReleaseComArg(IList<string> arguments)
        {
            return @"<PrepareToReleaseCurrentProtocol />";
        }

        /// <summary>
        /// Built by concatenation with the invoke id inserted verbatim: "7" yields &lt;UploadArgs
        /// invokeId="7"/&gt;.
        /// </summary>
        private string ConvertUploadArgs(IList<string> arguments)
        {
            const string invokeIdName = "invokeId";

            StringBuilder sb = new StringBuilder();
            sb.Append(@"<UploadArgs ");
            sb.Append(invokeIdName);
            sb.Append(@"=""");
            sb.Append(arguments[0]);
            sb.Append(@"""/>");
            return sb.ToString();
        }

        /// <summary>
        /// Same construction as ConvertUploadArgs with the DownloadArgs element name.
        /// </summary>
        private string ConvertDownloadArgs(IList<string> arguments)
        {
            const string invokeIdName = "invokeId";

            StringBuilder sb = new StringBuilder();
            sb.Append(@"<DownloadArgs ");
            sb.Append(invokeIdName);
            sb.Append(@"=""");
            sb.Append(arguments[0]);
            sb.Append(@"""/>");
            return sb.ToString();
        }

        /// <summary>
        /// Puts the first argument into the connectionId attribute of an OnConnectionAbortedArgs
        /// root; StartBuffer gets no namespace.
        /// </summary>
        private string ToOnAbortEventArg(IList<string> arguments)
        {
            string connectionId = arguments[0];

            StringBuilder sb = new StringBuilder(100);
            using (XmlWriter w = Tools.Xml.Writing.CreateXmlWriter(true, true, sb))
            {
                Tools.Xml.Writing.StartBuffer(w, "OnConnectionAbortedArgs", null);

                w.WriteAttributeString("connectionId", connectionId);

                Tools.Xml.Writing.CloseBuffer(w);
            }

            return sb.ToString();
        }

        #endregion
    }
}
