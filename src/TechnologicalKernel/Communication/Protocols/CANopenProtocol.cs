/*
 * Routes XML communication requests for a CANopen device to connect, disconnect and SDO
 * transaction handlers, and reads timeout and retry settings for those requests. The constructor
 * fills the request-name-to-handler table, and ExecuteComRequest dispatches on the root element
 * name of each incoming request. Retry counts come from a transfer configuration file read once at
 * construction, while timeouts are read per call from a "timeOut" attribute on the request's root
 * element. The parsed EDS description is cached and parsed again only after a topology change, and
 * GetParametersValues sends a list of index and subIndex pairs to an internal service.
 */
using System;
using System.Xml;
using System.Text;
using System.Collections;

using TechnologicalKernel.Shared;
using KernelInterfaces.Architecture;

using EDSParser;
using EDSParser.EDS;
using Tools;
using Tools.Xml;

namespace TechnologicalKernel.Communication.Protocols
{
    /* mmi request  structure and call associated*/
    /*a comm request looks like this <Protocol commRequest=”COMRequestName” tokenParam1=”TokenP1” TokenParam2=”TokenP2”/>
    ** all params come from the EDS file, xml string returned by the getEds message provider 
    ** fields optional
    ** CANConnectRequest	: <Protocol commRequest=”CANConnectRequest” busId="pci:1"/>       CanGateway.pci in NodeId
    ** CANDisconnectRequest	: <Protocol commRequest=”CANDisconnectRequest”/>
    ** CANSDODownloadRequest  : <Protocol commRequest=”CANSDODownloadRequest” index = "0x2000" subIndex = "03" value="uintValue"/>
    ** CANSDOUploadRequest getExpedited : <Protocol commRequest=”CANSDOUploadRequest” index = "0x2000" subIndex = "03" type="Boolean"/>	
	** CANSDOUploadRequest getSegmented : <Protocol commRequest=”CANSDOUploadRequest” index = "0x2000" subIndex = "03" type="Boolean"> <filter mask="0xFF" value="0"/> <filter mask="0xFFFFFFFF" value="EA0037"/> </Protocol>
    ** response to upload : <Protocol ErrorCode="DeviceNotRespondingSDO"/> // with associated errorCodeValue "604";
    ** response to upload : <Protocol ErrorCode="InformationNotAvailable" Value="121348"/> //returns if access to an non initialized parameter

    ** CANSDODownloadRequest   confirmation event MmiNotification="0"
	** CANSDOUploadRequest		confirmation event MmiNotification="0" Value="15"
	** canopen OsiP event       confirmation event OsiP timetampLo="0" timestampHi="0" value="0x1234abcd"

	** exemple download byte Array to 18F115 :
	** request <Protocol commRequest="CANSDODownloadRequest" index="18F1" subIndex="15" Value="01"/>
	** result  <Protocol MmiNotification="0"/>
	*/

    internal class CANopenProtocol : Protocol
    {

        #region Request constants
        // COM Request
        public  const string PROTOCOL_ID               = "5acf9421-8950-4d76-845d-0dba019a4944";
        /// <summary>
        /// Keys of the executors table; a request's root element must carry one of these names to
        /// be dispatched.
        /// </summary>
        public  const string CONNECT_ID_REQUEST        = "CANConnectRequest";
        public  const string DISCONNECT_ID_REQUEST     = "CANDisconnectRequest";
        public  const string SDO_DOWNLOAD_REQUEST      = "CANSDODownloadRequest";
        public  const string SDO_DOWNLOAD_RES          = "SDODownloadResponse";
        public  const string SDO_UPLOAD_RES            = "SDOUploadResponse";
        public  const string SDO_UPLOAD_REQUEST        = "CANSDOUploadRequest";

        #endregion Request constants

        #region Protocol Config data
        /// <summary>
        /// Cache filled by GetCurrentEds; stays null until an EDS provider call returns usable
        /// content.
        /// </summary>
        private EDSParser.EDSFile currentEDSFile = null;

        // file containing the default connection parameters
        private const string CAN_OPEN_CONNECTION_INFO_FILE = "CanOpenTransferConfig.xml";

        /// <summary>
        /// Loaded once in the constructor, so a change to the configuration file is not seen until
        /// a new instance is built.
        /// </summary>
        private TransferConfigParams CanOpenConfigParams;
        #endregion Protocol Config data


        private CommunicationManager communicationManager;

        /// <summary>
        /// Set by OnTopologyChanged and cleared only after a successful parse, so a failed reload
        /// is retried on the next GetCurrentEds call.
        /// </summary>
        private bool edsChanged;

        public CANopenProtocol(CommunicationDataConvertor convertor, 
                               IMessageExecutor akMessenger, 
                               string systemTag,
                               CommunicationManager communicationManager)
            : base(convertor, akMessenger, systemTag, communicationManager)
        {
            // Both SDO request names share DoTransaction, so upload and download differ only in
            // the XML argument passed through unchanged.
            executors = new System.Collections.Generic.Dictionary<string, ComRequestExecutor>();
            executors.Add(CONNECT_ID_REQUEST, new ComRequestExecutor(DoConnect));
            executors.Add(DISCONNECT_ID_REQUEST, new ComRequestExecutor(DoDisconnect));
            executors.Add(SDO_DOWNLOAD_REQUEST, new ComRequestExecutor(DoTransaction));
            executors.Add(SDO_UPLOAD_REQUEST, new ComRequestExecutor(DoTransaction));
            edsChanged = false;
            this.communicationManager = communicationManager;
            // Read after the executors are registered; the retry getters below depend on this
            // object being set.
            this.CanOpenConfigParams = this.ReadDefaultTransferConfig(CAN_OPEN_CONNECTION_INFO_FILE);
        }

        #region Abstract Protocol members implementation

        /// <summary>
        /// The request argument is ignored, so every transaction gets the same configured retry
        /// count.
        /// </summary>
        public override int GetRetryNumber(string transactionRequest)
        {
            return this.CanOpenConfigParams.defaultRetryNumber;
        }

        public override int GetConnectRetryNumber(string transactionRequest)
        {
            return this.CanOpenConfigParams.defaultConnectRetryNumber;
        }

        public override int GetDisonnectRetryNumber(string transactionRequest)
        {
            return this.CanOpenConfigParams.defaultDisconnectRetryNumber;
        }

        protected override string ProtocolId
        {
            get { return PROTOCOL_ID; }
        }

        /// <summary>
        /// Adds 5000 ms to the request's own value, e.g. timeOut="3000" gives 8000; a missing
        /// attribute passes null to Int32.Parse, which throws.
        /// </summary>
        public override int GetConnectTimeOut(string connectArgs)
        {
            System.Xml.XmlReader reader = null;
            string timeOutString = null;

            try
            {
                // get connect parameters
                string timeOutAttributeName = "timeOut";

                reader = Shared.CommonTools.CreateXmlReader(communicationManager.FilesManager, connectArgs);
                // The first Read may land on an XML declaration, so a second Read moves to the
                // root element whose attributes are needed.
                reader.Read();
                if (reader.NodeType == XmlNodeType.XmlDeclaration)
                    reader.Read();

                timeOutString = reader.GetAttribute(timeOutAttributeName);
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }

            return Int32.Parse(timeOutString) + 5000; // add 5000 ms for Tech.Core. Manager + Canoe + CanGateway.
        }
        /// <summary>
        /// Returns the attribute unchanged, with none of the extra margin that the connect timeout
        /// gets.
        /// </summary>
        public override int GetDisconnectTimeOut(string disconnectArgs)
        {
            System.Xml.XmlReader reader = null;
            string timeOutString = null;

            try
            {
                // get disconnect parameters
                string timeOutAttributeName = "timeOut";

                reader = Shared.CommonTools.CreateXmlReader(communicationManager.FilesManager, disconnectArgs);
                reader.Read();
                if (reader.NodeType == XmlNodeType.XmlDeclaration)
                    reader.Read();

                timeOutString = reader.GetAttribute(timeOutAttributeName);
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }

            return Int32.Parse(timeOutString);
        }
        /// <summary>
        /// Unlike the connect and disconnect timeouts, a missing attribute yields 0 instead of an
        /// exception, though a non-numeric value still fails in Int32.Parse.
        /// </summary>
        public override int GetTransactionTimeOut(string transactionRequest)
        {
            System.Xml.XmlReader reader = null;
            string timeOutString = null;
            int intTimeOutReal = 0;
            try
            {
                // get connect parameters
                string timeOutAttributeName = "timeOut";

                reader = Shared.CommonTools.CreateXmlReader(communicationManager.FilesManager, transactionRequest);
                reader.Read();
                if (reader.NodeType == XmlNodeType.XmlDeclaration)
                    reader.Read();

                timeOutString = reader.GetAttribute(timeOutAttributeName);
                if(timeOutString == null)
                {
                    intTimeOutReal = 0;
                }
                else
                {
                    intTimeOutReal = Int32.Parse(timeOutString);
                }
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }

            return  intTimeOutReal;
        }

        /// <summary>
        /// The reader is closed before dispatch, and the handler receives the original argument
        /// string and parses it again itself.
        /// </summary>
        public override string ExecuteComRequest(string argument)
        {
            // what's the request name ?
            System.Xml.XmlReader reader = null;
            string comRequest;
            try
            {
                reader = Shared.CommonTools.CreateXmlReader(communicationManager.FilesManager, argument);
                reader.Read();
                if (reader.NodeType == XmlNodeType.XmlDeclaration)
                    reader.Read();

                // The dispatch key is the root element name, e.g. an argument whose root element
                // is CANSDOUploadRequest selects DoTransaction.
                comRequest = reader.Name;
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }

            // A name missing from the table makes the dictionary indexer throw
            // KeyNotFoundException.
            return executors[comRequest].Invoke(argument);
        }

        delegate string ComRequestExecutor(string argument);

        /// <summary>
        /// Passes this protocol, the files manager and the system tag, so the convertor can call
        /// back into this instance.
        /// </summary>
        protected override IProtocolConvertor InstanciateConvertor()
        {
            return new CANopenConvertor(this, communicationManager.FilesManager, systemTag);
        }

        #endregion Abstract Protocol members implementation

        #region Protocol delegates

        /// <summary>
        /// Called by communication manager when topology changed
        /// </summary>
        /// <param name="eventArgs"></param>
        public override void OnTopologyChanged(string eventArgs, string absolutDataPath)
        {
            // Only marks the cache stale; the EDS is fetched again lazily on the next
            // GetCurrentEds call.
            edsChanged = true;
        }

        #endregion Protocol delegates

        #region Protocol specific

        /// <summary>
        /// Readonly but assigned in the constructor, so no handler can be added or replaced after
        /// construction.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<string, ComRequestExecutor> executors;

        public EDSParser.EDSFile GetCurrentEds()
        {
            if (currentEDSFile == null || edsChanged)
            {
                // An empty argument string is passed to the provider service, and its XML text
                // result is parsed below.
                string edsContent = communicationManager.servicesProvider.ExecuteInternalService("SystemEDSFileProvider", "");

                // Empty content or text containing "<Error " leaves the previous cached file in
                // place, which may still be null.
                if (!string.IsNullOrEmpty(edsContent) && !edsContent.Contains("<Error "))
                {
                    EDSParser.EDSParser edsParser = new EDSParser.EDSParser();
                    currentEDSFile = edsParser.Parse(edsContent, communicationManager.FilesManager);
                    edsChanged = false;
                }
            }

            // Can return null when no EDS has ever been parsed successfully.
            return currentEDSFile;
        }

        /// <summary>
        /// Builds and send a get parameters request to the server
        /// </summary>
        /// <param name="parametersToGet">List of CANobjects that should be requested from the server</param>
        /// <returns>Server answer</returns>
        public string GetParametersValues(System.Collections.Generic.IEnumerable<CANobject> parametersToGet)
        {
            StringBuilder request = new StringBuilder();
            // The request is built into the StringBuilder, so it is read only after CloseBuffer
            // has finished the document.
            System.Xml.XmlWriter writer = Writing.CreateXmlWriter(true, true, request);
            Writing.StartBuffer(writer, "GetParameters");
            // An empty sequence still produces a GetParameters request, just with no Param
            // entries.
            foreach (CANobject parameterToGet in parametersToGet)
            {
                writer.WriteStartElement("Param");
                // Index and SubIndex are written with their default ToString formatting, so the
                // service sees them in that form.
                writer.WriteAttributeString("index", parameterToGet.Index.ToString());
                writer.WriteAttributeString("subIndex", parameterToGet.SubIndex.ToString());
                writer.WriteEndElement();
            }
            Writing.CloseBuffer(writer);

            // The service's reply string is returned as is, with no parsing or error check here.
            return communicationManager.servicesProvider.ExecuteInternalService("SystemGetParameters", request.ToString());
        }
        #endregion Protocol specific

    }


}
