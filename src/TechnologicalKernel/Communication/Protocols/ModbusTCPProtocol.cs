/*
 * Adapts the base protocol to Modbus TCP requests written as XML. The constructor maps request
 * element names to handler methods and loads default retry settings from a transfer config file.
 * ExecuteComRequest reads the root element name of an incoming request and passes the whole string
 * to the mapped handler. Connect, disconnect and abort each have their own handler, while every
 * read, write, private and diagnostic request shares DoTransaction. Timeout getters parse a
 * timeOut attribute from the argument's root element, but retry counts come only from the loaded
 * config.
 */
using System;
using System.Collections.Generic;
using KernelInterfaces.Architecture;
using System.Xml;
using System.IO.Ports;
using TechnologicalKernel.Shared;

namespace TechnologicalKernel.Communication.Protocols
{
    class ModbusTCPProtocol : Protocol
    {
        /// <summary>
        /// Fixed identifier handed to the base class through ProtocolId.
        /// </summary>
        private const string PROTOCOL_ID = "59629a41-285f-11db-a98b-0800200c9a66";
        /// <summary>
        /// Filled once in the constructor; the three retry getters read their counts from here.
        /// </summary>
        private Protocol.TransferConfigParams ModbusConfigParams;

        private delegate string ComRequestExecutor(string argument);
        /// <summary>
        /// Keys are root element names of request XML; ExecuteComRequest looks up the handler by
        /// that name.
        /// </summary>
        private readonly Dictionary<string, ComRequestExecutor> executors;

        private const string MODBUS_CONNECTION_INFO_FILE = "ModbusTransferConfig.xml";

        /// <summary>
        /// The request constants double as dispatch keys, so an incoming root element must match
        /// one of them exactly, case included.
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
        public const string READ_HOLDING_REGISTERS_RESPONSE = "ReadHoldingRegistersRsp";
        public const string DEVICE_IDENTIFICATION_RESPONSE = "ReadDeviceIdentificationRsp";
        public const string DIAGNOSTIC_REQUEST = "MBDiagnosticsRequest";
        public const string DIAGNOSTIC_RESPONSE = "DiagnosticsRsp";
        public const string MODBUS_ERROR = "ModbusExceptionRsp";

        public ModbusTCPProtocol(CommunicationDataConvertor convertor, KernelInterfaces.Architecture.IMessageExecutor akMessenger, string systemTag, CommunicationManager communicationManager)
            :base(convertor, akMessenger, systemTag, communicationManager)
        {
            this.executors = new Dictionary<string, ComRequestExecutor>();
            executors.Add(CONNECT_ID_REQUEST, DoConnect);
            executors.Add(DISCONNECT_ID_REQUEST, DoDisconnect);
            // Six transaction kinds share DoTransaction. Dictionary.Add throws on a duplicate key,
            // so each request name can be registered only once.
            executors.Add(READ_HOLDING_REGISTERS_REQUEST, DoTransaction);
            executors.Add(PRIVATE_REQUEST_REQUEST, DoTransaction);
            executors.Add(DEVICE_IDENTIFICATION_REQUEST, DoTransaction);
            executors.Add(WRITE_SINGLE_REGISTER_REQUEST, DoTransaction);
            executors.Add(WRITE_MULTIPLE_REGISTER_REQUEST, DoTransaction);
            executors.Add(ABORT_REQUEST, DoAbort);
            executors.Add(DIAGNOSTIC_REQUEST, DoTransaction);

            // Runs after the dispatch table is built; the defaults apply to every request,
            // whatever its type.
            ModbusConfigParams = base.ReadDefaultTransferConfig(ModbusTCPProtocol.MODBUS_CONNECTION_INFO_FILE);
        }

        public override int GetRetryNumber(string transactionRequest)
        {
            // The request argument is ignored, so every transaction gets the same retry count from
            // the config.
            return ModbusConfigParams.defaultRetryNumber;
        }

        public override int GetConnectRetryNumber(string transactionRequest)
        {
            return ModbusConfigParams.defaultConnectRetryNumber;
        }

        public override int GetDisonnectRetryNumber(string transactionRequest)
        {
            return ModbusConfigParams.defaultDisconnectRetryNumber;
        }

        protected override string ProtocolId
        {
            get { return PROTOCOL_ID; }
        }

        public override int GetConnectTimeOut(string connectArgs)
        {
            string timeOutAttribute = "timeOut";
            string timeOutValue;
            using (XmlReader connectArgReader = Shared.CommonTools.CreateXmlReader(communicationManager.FilesManager, connectArgs, true, true, true))
            {
                // The first Read lands on the first node. If that is an XML declaration, a second
                // Read moves on so that GetAttribute reads the root element.
                connectArgReader.Read();
                if (connectArgReader.NodeType == XmlNodeType.XmlDeclaration)
                {
                    connectArgReader.Read();
                }
                timeOutValue = connectArgReader.GetAttribute(timeOutAttribute);
            }
            // For timeOut="5000" this returns 5000. A missing attribute gives null, and
            // Int32.Parse then throws rather than falling back to a default.
            return Int32.Parse(timeOutValue);
        }

        public override int GetDisconnectTimeOut(string disconnectArgs)
        {
            string timeOutAttribute = "timeOut";
            string timeOutValue;
            using (XmlReader disconnectArgReader = Shared.CommonTools.CreateXmlReader(communicationManager.FilesManager, disconnectArgs, true, true, true))
            {
                disconnectArgReader.Read();
                if (disconnectArgReader.NodeType == XmlNodeType.XmlDeclaration)
                {
                    disconnectArgReader.Read();
                }
                timeOutValue = disconnectArgReader.GetAttribute(timeOutAttribute);
            }
            // As with connect, a missing or non-numeric timeOut makes Int32.Parse throw.
            return Int32.Parse(timeOutValue);
        }

        public override int GetTransactionTimeOut(string transactionRequest)
        {
            string timeOutAttribute = "timeOut";
            string timeOutValue;
            using (XmlReader transactionRequestReader = Shared.CommonTools.CreateXmlReader(communicationManager.FilesManager, transactionRequest, true, true, true))
            {
                transactionRequestReader.Read();
                if (transactionRequestReader.NodeType == XmlNodeType.XmlDeclaration)
                {
                    transactionRequestReader.Read();
                }
                timeOutValue = transactionRequestReader.GetAttribute(timeOutAttribute);
            }
            // Unlike the connect and disconnect getters, a transaction without a timeOut attribute
            // yields 0 instead of an exception.
            if (timeOutValue == null) return 0;
            return Int32.Parse(timeOutValue);
        }

        public override string ExecuteComRequest(string argument)
        {
            string requestName;
            using (XmlReader requestReader = Shared.CommonTools.CreateXmlReader(communicationManager.FilesManager, argument, true, true, true))
            {
                requestReader.Read();
                if (requestReader.NodeType == XmlNodeType.XmlDeclaration)
                {
                    requestReader.Read();
                }
                // For a request such as <MBConnectRequest timeOut="3000"/>, this yields
                // "MBConnectRequest", which the table maps to DoConnect.
                requestName = requestReader.Name;
            }
            // A root name missing from the table throws KeyNotFoundException. The handler receives
            // the original string and must parse it again.
            return executors[requestName](argument);
        }

        protected override IProtocolConvertor InstanciateConvertor()
        {
            // Passes this protocol and the shared files manager so the convertor works against the
            // same communication context.
            return new ModbusTCPConvertor(this, communicationManager.FilesManager, systemTag, communicationManager);
        }

        /// <summary>
        /// Topology changes are ignored by this protocol.
        /// </summary>
        public override void OnTopologyChanged(string eventsArgs, string absolutDataPath)
        {
        }
    }
}
