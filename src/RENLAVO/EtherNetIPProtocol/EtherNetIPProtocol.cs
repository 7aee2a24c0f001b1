/*
 * A physical protocol that carries Modbus frames over an EtherNet/IP link by wrapping each frame
 * in an XML data exchange request. The constructor registers Modbus as an encapsulated protocol,
 * with pass-through encapsulate and decapsulate delegates and SendAndReceiveModBus as the
 * transport. It then registers the connect, disconnect, abort and data exchange requests and loads
 * the saved default extended identifier. The request classes add and remove entries in
 * connectionReferences as connections open and close, and CanAcceptRequest depends on that table
 * being non-empty. The communication reference obtained by ConnectDefault is shared state, read by
 * SendAndReceiveModBus, DisconnectDefault and AbortDefault.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;
using ArchitectureLayer.Architecture;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.ProtMgr.Communication;
using RENLAVO.EtherNetIPProtocol.Requests;
using Xml = Tools.Xml;

namespace RENLAVO.EtherNetIPProtocol
{
    public class EtherNetIPProtocol : PhysicalProtocol
    {
        /// <summary>
        /// Identifier under which this protocol registers with the base class and under which
        /// ReadDefault looks up the saved default.
        /// </summary>
        const string ETHERNETIP_ID = "6cd80f51-019d-4e60-aeac-b10144943b4b";
        /// <summary>
        /// Identifier of the sub-protocol whose frames this protocol carries, passed to
        /// RegisterProtocolEncapsulation.
        /// </summary>
        const string MODBUS_SL_ID = "59629a40-285f-11db-a98b-0800200c9a66";

        /// <summary>
        /// Maps each communication reference returned in a connect response to the extended
        /// identifier used to open it. ConnectRequest adds entries; the disconnect and abort
        /// requests remove them.
        /// </summary>
        readonly Dictionary<string, string> connectionReferences;
        readonly int defaultTimeOut;
        string defaultExtendedId;
        /// <summary>
        /// Communication reference of the default connection. It is null until ConnectDefault
        /// succeeds and is reset to null after a successful disconnect or any abort.
        /// </summary>
        string defaultConnectionId;

        /// <summary>
        /// Serializes SendAndReceiveModBus, so only one request/response round trip runs at a time.
        /// </summary>
        readonly Object newActionLocker = new object();

        public EtherNetIPProtocol(IKernel kernel, ProtocolsManagerBrick protocolManager)
            : base(ETHERNETIP_ID, kernel, protocolManager)
        {
            // Used for connect and disconnect and reported by GetUserConnectionInfoAsObjects;
            // Modbus data exchange uses its own 30000 instead.
            defaultTimeOut = 10000;
            // Overwritten by ReadDefault at the end of the constructor.
            defaultExtendedId = "0.0.0.0";

            RegisterProtocolEncapsulation(MODBUS_SL_ID, SendAndReceiveModBus, DecapsulateFrameModbus, EncapsulateFrameModbus);

            Request connectRequest = new ConnectRequest(kernel, this);
            Request disconnectRequest = new DisconnectRequest(kernel, this);
            Request abortRequest = new AbortRequest(kernel, this);
            Request dataExchangeRequest = new DataExchangeRequest(kernel, this);

            RegisterRequest(dataExchangeRequest);
            RegisterConnectRequest(connectRequest);
            RegisterDisconnectRequest(disconnectRequest);
            RegisterAbortRequest(abortRequest);

            connectionReferences = new Dictionary<string, string>();
            ReadDefault();
        }
		
        public void AddCommunicationReference(string comRef, string extendedIdentifier)
        {
            // A reference that is already present makes Dictionary.Add throw ArgumentException.
            connectionReferences.Add(comRef, extendedIdentifier);
        }

        public void RemoveCommunicationReference(string comRef)
        {
            // Unknown references are ignored, so the abort and disconnect paths can both remove
            // the same reference.
            if (connectionReferences.ContainsKey(comRef))
                connectionReferences.Remove(comRef);
        }

        /// <summary>
        /// Requests are refused until at least one connection reference has been recorded.
        /// </summary>
        protected override bool CanAcceptRequest() { return connectionReferences.Count > 0; }

        /// <summary>
        /// Only the default extended identifier is persisted; the timeout and the connection id are
        /// not saved.
        /// </summary>
        public override string GetDataToSave() { return defaultExtendedId; }
        public override void LoadSavedData(string dataToLoad) { defaultExtendedId = dataToLoad; }

        protected override bool ConnectDefault()
        {
            bool result = false;
            // Connect returns the decoded connect response, and ConnectRequest.DecodePS3Format
            // puts the communication reference at index 0.
            object[] args = Connect(defaultExtendedId, defaultTimeOut);
            if (args != null && args.Length != 0)
            {
                defaultConnectionId = (string)args[0];
                // A null or empty reference counts as failure, but the field still keeps that
                // value.
                if (defaultConnectionId != null && defaultConnectionId != string.Empty) { result = true; }
            }
            return result;
        }

        protected override bool DisconnectDefault()
        {
            bool result = false;

            object[] args = Disconnect(defaultConnectionId, defaultTimeOut);

            // A null or empty result from Disconnect counts as success. A non-empty result
            // succeeds only when it carries a reference, and only then is the default id cleared.
            if (args != null && args.Length != 0)
            {
                if (!string.IsNullOrEmpty((string)args[0]))
                {
                    result = true;
                    defaultConnectionId = null;
                }
            }
            else
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// The id is cleared without checking how Abort turned out.
        /// </summary>
        protected override void AbortDefault() { Abort(defaultConnectionId); defaultConnectionId = null; }

        protected override ConnectionParams CreateConnectionParams(params object[] arguments)
        {
            // The first argument is converted with the en-US culture and becomes the equality key
            // of the parameters.
            return new EIPConnectionParams(Utilities.ConvertIntoString(arguments[0]));
        }
        protected override string GetConnectionIdFromDisconnect(params object[] arguments)
        {
            // The disconnect encoder also reads the connection id from argument 0.
            return Utilities.ConvertIntoString(arguments[0]);
        }
        protected override string GetConnectionIdFromAbort(params object[] arguments)
        {
            // AbortRequest also reads the communication reference from argument 0.
            return Utilities.ConvertIntoString(arguments[0]);
        }

	    public override bool SetUserConnectionInfo(XmlReader inputReader)
	    {
	        bool result = false;
	        // If the reader is not already on EIPConnectionInfo, it moves forward to the next such
	        // element. If none is found, GetAttribute below returns null.
	        if (inputReader.Name != "EIPConnectionInfo") 
                { inputReader.ReadToFollowing("EIPConnectionInfo"); }
            
            string s_extendedId = inputReader.GetAttribute("ExtendedId");
            // Returns true only when the identifier actually changes; an attribute equal to the
            // stored value returns false and leaves it untouched.
            if (defaultExtendedId != s_extendedId) 
            { 
                defaultExtendedId = s_extendedId;
                result = true; 
            }

            return result;
        }

        /// <summary>
        /// Builds an EIPConnectionInfo XML fragment with the default extended identifier. When the
        /// supported-devices service returns a string, it adds a CIPDeviceIdentity element holding
        /// the match patterns read from that string.
        /// </summary>
        public override string GetUserConnectionInfoAsXml()
        {
            StringBuilder writerBuffer = new StringBuilder();
            using (XmlWriter xmlWriter = Xml.Writing.CreateXmlWriter(true, true, writerBuffer))
            {
                Xml.Writing.StartBuffer(xmlWriter, "EIPConnectionInfo");

                xmlWriter.WriteAttributeString("ExtendedId", defaultExtendedId);

	            // The protocolId in the argument is the same string as ETHERNETIP_ID.
	            object[] result = kernel.ServicesManager.ExecuteInternalService("GetSupporteddevices", "<GetSupportedDevicesArgs protocolId=\"6cd80f51-019d-4e60-aeac-b10144943b4b\" />");
	            if (result != null && result.Length != 0 && result[0] is string)
	            {
		            string str = result[0] as string;

		            string vendorId, deviceType, productCode, majorRevision, minorRevision, productName, serialNumber;
		            // Each field is the match attribute of the first RegExpr that follows its
		            // named element, so the elements must appear in this order. Once an element is
		            // not found, the reader is at the end and later reads return null.
		            using (XmlReader reader = Xml.Reading.CreateXmlReader(str, true, true, true))
		            {
			            reader.ReadToFollowing("VendorId");
			            reader.ReadToFollowing("RegExpr");
			            vendorId = reader.GetAttribute("match");

			            reader.ReadToFollowing("DeviceType");
			            reader.ReadToFollowing("RegExpr");
			            deviceType = reader.GetAttribute("match");

			            reader.ReadToFollowing("ProductCode");
			            reader.ReadToFollowing("RegExpr");
			            productCode = reader.GetAttribute("match");

			            reader.ReadToFollowing("MajorRevision");
			            reader.ReadToFollowing("RegExpr");
			            majorRevision = reader.GetAttribute("match");

			            reader.ReadToFollowing("MinorRevision");
			            reader.ReadToFollowing("RegExpr");
			            minorRevision = reader.GetAttribute("match");

			            reader.ReadToFollowing("ProductName");
			            reader.ReadToFollowing("RegExpr");
			            productName = reader.GetAttribute("match");

			            reader.ReadToFollowing("SerialNumber");
			            reader.ReadToFollowing("RegExpr");
			            serialNumber = reader.GetAttribute("match");
		            }

		            xmlWriter.WriteStartElement("CIPDeviceIdentity");
		            xmlWriter.WriteAttributeString("vendorId", vendorId);
		            xmlWriter.WriteAttributeString("deviceType", deviceType);
		            xmlWriter.WriteAttributeString("productCode", productCode);
		            xmlWriter.WriteAttributeString("majorRevision", majorRevision);
		            xmlWriter.WriteAttributeString("minorRevision", minorRevision);
		            xmlWriter.WriteAttributeString("productName", productName);
		            xmlWriter.WriteAttributeString("serialNumber", serialNumber);
		            xmlWriter.WriteEndElement();
	            }

				Xml.Writing.CloseBuffer(xmlWriter);
            }
            return writerBuffer.ToString();
        }
	    
        /// <summary>
        /// The order is extended id, then timeout, matching the argument positions 0 and 1 that
        /// ConnectDefault passes to Connect and that ConnectRequest reads.
        /// </summary>
        public override object[] GetUserConnectionInfoAsObjects() { return new object[] { defaultExtendedId, defaultTimeOut }; }

        /// <summary>
        /// Sends the Modbus frame unchanged inside a data exchange request on the default
        /// connection, with a fixed timeout of 30000. It returns null for an error response or a
        /// non-zero status, and an empty array for an empty response.
        /// </summary>
        protected byte[] SendAndReceiveModBus(byte[] encapsulatedFrame)
        {
            lock (newActionLocker)
            {
                string request = EncodeDataExchangeRequest(defaultConnectionId, encapsulatedFrame, 30000);
                string response = SendComRequestToTK(request);
                byte[] result = null;
                if (!ResponseIsError(response)) { result = DecodeDataExchangeRequest(response); }
                return result;
            }
        }

        void SetCurrentError(int errorCode)
        {
            // Only the low seven bits are kept, for example 0x88 becomes 8.
            errorCode = (errorCode & 0x7F);
            string errorMessage = string.Empty;
            // A code of zero leaves the message empty and still records "0" as the last error
            // code.
            if (errorCode != 0)
            {
                switch (errorCode)
                {
                    // Only code 8 has its own message; any other non-zero code is reported as
                    // unknown.
                    case 8:
                        errorMessage = "MODBUS ILLEGAL FUNCTION"; break;
                    default:
                        errorMessage = "MODBUS UNKNOWN ERROR."; break;
                }
            }
            ProtocolsManager.LastErrorDescription = errorMessage;
            ProtocolsManager.LastErrorCode = errorCode.ToString();
        }

        /// <summary>
        /// Frames pass through unchanged in both directions; the wrapping happens in
        /// EncodeDataExchangeRequest.
        /// </summary>
        protected byte[] EncapsulateFrameModbus(object[] connectionInfo, byte[] frameToEncapsulate, Request request)
        {
            return frameToEncapsulate;
        }

        protected byte[] DecapsulateFrameModbus(byte[] frameToDecapsulate, Request request)
        {
            return frameToDecapsulate;
        }
        
        /// <summary>
        /// The frame is written as uppercase hex with two digits per byte, for example {0x01, 0x03}
        /// becomes "0103". The service, class and instance attributes are fixed values.
        /// </summary>
        static string EncodeDataExchangeRequest(string connectionId, byte[] modbusFrame, int timeOut)
        {
            StringBuilder writerBuffer = new StringBuilder();
            using (XmlWriter xmlWriter = Xml.Writing.CreateXmlWriter(true, true, writerBuffer))
            {
                Xml.Writing.StartBuffer(xmlWriter, "EIPDataExchangeRequest");
                string byteArrays = Utilities.ConvertBytesTabToStringHex(modbusFrame);

                xmlWriter.WriteAttributeString("communicationReference", connectionId);
                xmlWriter.WriteAttributeString("serviceCode", "81");
                xmlWriter.WriteAttributeString("classId", "68");
                xmlWriter.WriteAttributeString("instanceId", "1");
                xmlWriter.WriteAttributeString("byteArray", byteArrays);
                xmlWriter.WriteAttributeString("timeOut", timeOut.ToString(CultureInfo.InvariantCulture));

                Xml.Writing.CloseBuffer(xmlWriter);
            }
            return writerBuffer.ToString();
        }

        byte[] DecodeDataExchangeRequest(string response)
        {
            byte[] result = null;
            // An empty response decodes to an empty array rather than null, so callers can tell it
            // apart from a status error.
            if (string.IsNullOrEmpty(response))
            {
                result = new byte[0];
            }
            else
            {
                using (XmlReader reader = Xml.Reading.CreateXmlReader(response, true, true, true))
                {
                    reader.ReadToFollowing("EIPDataExchangeResponse");

                    string status = reader.GetAttribute("statusCode");
                    int i;

                    // A missing or non-numeric statusCode is treated as success and the byteArray
                    // is decoded. A non-zero status records the error and leaves the result null.
                    if (!string.IsNullOrEmpty(status) && int.TryParse(status, out i) && i != 0)
                    {
                        SetCurrentError(i);
                    }
                    else
                    {
                        result = Utilities.GetBytes(reader.GetAttribute("byteArray"));
                    }
                }
            }

            return result;
        }

		private void ReadDefault()
		{
			// Whatever this read returns replaces the constructor's initial value.
			String savedDefaultExtendedId = kernel.ReadPS3DBValue(@"Protocols\Configuration\" + ETHERNETIP_ID + @"\defaultExtendedId");
			defaultExtendedId = savedDefaultExtendedId;
		}

        /// <summary>
        /// Called by DisconnectRequest after it removes a reference. The parent is notified only
        /// once no references remain.
        /// </summary>
        public void OnDisconnectedWhenEncapsulated() 
        { 
            if (connectionReferences.Count == 0) { subProtocol.NotifyParentConnectionClosed(); } 
        }

	}
}
