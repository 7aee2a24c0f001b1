/*
 * Dispatches XML communication requests for a serial Modbus link to connect, disconnect, abort and
 * transaction handlers, and supplies their timeouts and retry counts. The constructor fills a
 * request-name-to-handler table, and ExecuteComRequest picks the handler from the root element
 * name of each request. Retry counts come from a transfer configuration file read once at
 * construction; timeouts are read per call from a "timeOut" attribute on the request's root
 * element. Topology changes are accepted but have no effect on this protocol.
 */
using System;
using System.Xml;

using TechnologicalKernel.Shared;
using KernelInterfaces.Architecture;

namespace TechnologicalKernel.Communication.Protocols
{
    /*
     * COM request description conventions : 
     * request from mmi to kernel
     * each request is id'ed by a unique request ID 
     * mmi calls screenEngine.localCommRequest() with de request ID and key value pair list as parameters
     * the request calls the InformationServices.communicationRequest() call assiciated with the protocol handler 
     * 
     * kernel contains the route to the communication handlr and forward request after encoding in a way understood by the handler
     * 
     * comm request looks like this <Protocol commRequest=”COMRequestName” tokenParam1=”TokenP1” TokenParam2=”TokenP2”/>
     * all request contains the name of the token to replace in the request written by the initial call to screenEngine.localCommRequest().
     * params will be replaced by the value passed in key value pairs.
     * 
     * 
     * doConnect, ok reply is <Protocol MmiNotification="0"/>
     * 
     * doDisconnect, ok reply is <Protocol MmiNotification="0"/>
     * 
     * doGetHoldingRegister,
     *  reply is <Protocol MmiNotification="0"/>
     *  and event is send, a subsceriotion to the eventProvider is made <Protocol value="212"/>
     *  
    */

    internal class ModbusSerialProtocol : Protocol
    {

        #region Request constants
        // COM Request
        private const string PROTOCOL_ID = "59629a40-285f-11db-a98b-0800200c9a66";
        /// <summary>
        /// Request names used as executors keys; the response names further down are not registered
        /// in the table.
        /// </summary>
        public const string CONNECT_ID_REQUEST = "MBConnectRequest";
        public const string DISCONNECT_ID_REQUEST = "MBDisconnectRequest";
        public const string READ_HOLDING_REGISTERS_REQUEST = "MBReadHoldingRegistersRequest";
        public const string ABORT_REQUEST = "MBAbortRequest";
        public const string PRIVATE_REQUEST_REQUEST = "MBPrivateRequest";
        public const string PRIVATE_REQUEST_RESPONSE = "PrivateModbusRsp";
        public const string DEVICE_IDENTIFICATION_REQUEST = "MBReadDeviceIdentificationRequest";
        public const string WRITE_SINGLE_REGISTER_REQUEST = "MBWriteSingleRegisterRequest";
        public const string WRITE_SINGLE_REGISTER_RESPONSE = "WriteSingleRegisterRsp";
        public const string WRITE_MULTIPLE_REGISTER_REQUEST = "MBWriteMultipleRegistersRequest";
        public const string WRITE_MULTIPLE_REGISTER_RESPONSE = "WriteMultipleRegistersRsp";

        // ModbusREsponses
        public const string READ_HOLDING_REGISTERS_RESPONSE = "ReadHoldingRegistersRsp";
        public const string DEVICE_IDENTIFICATION_RESPONSE = "ReadDeviceIdentificationRsp";
        public const string DIAGNOSTIC_REQUEST = "MBDiagnosticsRequest";
        public const string DIAGNOSTIC_RESPONSE = "DiagnosticsRsp";
        public const string MODBUS_ERROR = "ModbusExceptionRsp";
        #endregion Request constants

        #region Protocol Config data

        // file containing the default connection parameters
        private const string MODBUS_CONNECTION_INFO_FILE = "ModbusTransferConfig.xml";

        /// <summary>
        /// Read once in the constructor; the three retry getters return its fields regardless of
        /// the request passed in.
        /// </summary>
        private TransferConfigParams ModbusConfigParams;

        #endregion Protocol Config data


        private CommunicationManager communicationManager;

        public ModbusSerialProtocol(CommunicationDataConvertor convertor, 
                                    IMessageExecutor akMessenger, 
                                    string systemTag,
                                    CommunicationManager communicationManager)
            : base(convertor, akMessenger, systemTag, communicationManager)
        {
            // Every read, write, private, identification and diagnostic request shares
            // DoTransaction, so only the XML argument tells them apart.
            executors = new System.Collections.Generic.Dictionary<string, ComRequestExecutor>();
            executors.Add(CONNECT_ID_REQUEST, new ComRequestExecutor(DoConnect));
            executors.Add(DISCONNECT_ID_REQUEST, new ComRequestExecutor(DoDisconnect));
            executors.Add(READ_HOLDING_REGISTERS_REQUEST, new ComRequestExecutor(DoTransaction));
            executors.Add(PRIVATE_REQUEST_REQUEST, new ComRequestExecutor(DoTransaction));
            executors.Add(DEVICE_IDENTIFICATION_REQUEST, new ComRequestExecutor(DoTransaction));
            executors.Add(WRITE_SINGLE_REGISTER_REQUEST, new ComRequestExecutor(DoTransaction));
            executors.Add(WRITE_MULTIPLE_REGISTER_REQUEST, new ComRequestExecutor(DoTransaction));
            // Abort is the only request routed to DoAbort instead of one of the connect,
            // disconnect or transaction handlers.
            executors.Add(ABORT_REQUEST, new ComRequestExecutor(DoAbort));
            executors.Add(DIAGNOSTIC_REQUEST, new ComRequestExecutor(DoTransaction));

            this.communicationManager = communicationManager;

            // Must follow the base constructor and the executors setup, since the retry getters
            // read this field later.
            this.ModbusConfigParams = this.ReadDefaultTransferConfig(MODBUS_CONNECTION_INFO_FILE);
        }

        #region Abstract Protocol members implementation

        public override int GetRetryNumber(string transactionRequest)
        {
            return this.ModbusConfigParams.defaultRetryNumber;
        }

        public override int GetConnectRetryNumber(string transactionRequest)
        {
            return this.ModbusConfigParams.defaultConnectRetryNumber;
        }

        public override int GetDisonnectRetryNumber(string transactionRequest)
        {
            return this.ModbusConfigParams.defaultDisconnectRetryNumber;
        }

        protected override string ProtocolId
        {
            get
            {
                return PROTOCOL_ID;
            }
        }

        /// <summary>
        /// Uses TryParse, so a missing or non-numeric timeOut attribute gives 0 rather than an
        /// exception.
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
                // Skips an optional XML declaration so that GetAttribute reads the root element of
                // the connect arguments.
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

            int timeOut;
            if (!Int32.TryParse(timeOutString, out timeOut))
                timeOut = 0;

            return timeOut;
        }
        /// <summary>
        /// Unlike the connect timeout, a missing attribute makes Int32.Parse throw instead of
        /// falling back to 0.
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
            // Parsed after the reader is closed, since only the attribute string is kept from the
            // try block.
            return Int32.Parse(timeOutString);
        }
        /// <summary>
        /// A missing timeOut gives 0, but a present non-numeric value still makes Int32.Parse
        /// throw, e.g. timeOut="abc".
        /// </summary>
        public override int GetTransactionTimeOut(string transactionRequest)
        {
            System.Xml.XmlReader reader = null;
            string timeOutString = null;
            int intTimeOutReal = 0;
            
            try
            {
                // get timeout for transaction 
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
        /// Opens the argument only to read its root element name, then passes the untouched string
        /// to the handler.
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

                // e.g. a root element named MBWriteSingleRegisterRequest selects DoTransaction,
                // and one named MBAbortRequest selects DoAbort.
                comRequest = reader.Name;
            }
           finally
            {
                if (reader != null)
                    reader.Close();
            }

            // An unregistered name, including a response name such as DiagnosticsRsp, makes the
            // dictionary indexer throw KeyNotFoundException.
            return executors[comRequest].Invoke(argument);
        }

        /// <summary>
        /// Every handler takes the full request XML and returns its reply as a string.
        /// </summary>
        delegate string ComRequestExecutor(string argument);

        protected override IProtocolConvertor InstanciateConvertor()
        {
            // The convertor receives this instance along with the files manager and system tag,
            // matching the CANopen pattern.
            return new ModbusSerialConvertor(this, communicationManager.FilesManager, systemTag);
        }

        #endregion Abstract Protocol members implementation

        #region Protocol delegates

        /// <summary>
        /// Called by communication manager when topology changed
        /// </summary>
        /// <param name="eventsArgs"></param>
        public override void OnTopologyChanged(string eventsArgs, string absolutDataPath)
        {
            // Do nothing at this time
        }

        #endregion Protocol delegates

        #region Protocol specific
        /// <summary>
        /// Readonly and filled only in the constructor, so the set of dispatchable requests is
        /// fixed for the instance's lifetime.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<string, ComRequestExecutor> executors;
        #endregion Protocol specific
    }
}
