using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;
using ArchitectureLayer.Architecture;
using RENLAVO.ModbusTCPProtocol.Requests;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.ProtMgr.Communication;
using RENLAVO.ProtMgr.CommunicationData;
using Utilities = RENLAVO.EtherNetIPProtocol.Utilities;
using Xml = Tools.Xml;

namespace RENLAVO.ModbusTCPProtocol
{
    /// <summary>
    /// The physical protocol of Modbus TCP. It carries the DTS frames in Modbus PDUs (function code
    /// DTS_FUNCTION_CODE, then the frame; a secure frame brings its own function code) to the
    /// technological kernel's Modbus TCP protocol, as "MB...Request" communication requests.
    /// </summary>
    public class ModbusTCPProtocol : PhysicalProtocol
    {
        const string MODBUS_TCP_ID = "59629a41-285f-11db-a98b-0800200c9a66";
        const string DTS_ID = "DTS";

        /// <summary>
        /// Modbus function code (of the user-defined range) of the DTS requests and their replies.
        /// </summary>
        public const byte DTS_FUNCTION_CODE = 0x64;

        /// <summary>
        /// Maps each open communication reference to the address it was opened with; requests are
        /// accepted only while it is non-empty.
        /// </summary>
        readonly Dictionary<string, string> connectionReferences = new Dictionary<string, string>();
        readonly int defaultTimeOut = 10000;
        string ipAddress;
        ushort tcpPort = 502;
        byte unitId = 248;
        string defaultConnectionId;

        /// <summary>
        /// Serializes the exchanges: one request is in flight at a time.
        /// </summary>
        readonly object newActionLocker = new object();

        public ModbusTCPProtocol(IKernel kernel, ProtocolsManagerBrick protocolManager)
            : base(MODBUS_TCP_ID, kernel, protocolManager)
        {
            RegisterProtocolEncapsulation(DTS_ID, SendAndReceiveModbus, DecapsulateFrameModbus, EncapsulateFrameModbus);

            RegisterConnectRequest(new ConnectRequest(kernel, this));
            RegisterDisconnectRequest(new DisconnectRequest(kernel, this));
            RegisterAbortRequest(new DisconnectRequest(kernel, this, true));

            ipAddress = kernel.ReadPS3DBValue(@"Protocols\Configuration\" + MODBUS_TCP_ID + @"\defaultIpAddress");
        }

        public void AddCommunicationReference(string comRef, string address) { connectionReferences[comRef] = address; }

        public void RemoveCommunicationReference(string comRef) { connectionReferences.Remove(comRef); }

        protected override bool CanAcceptRequest() { return connectionReferences.Count > 0; }

        public override string GetDataToSave() { return GetUserConnectionInfoAsXml(); }

        public override void LoadSavedData(string dataToLoad)
        {
            if (!string.IsNullOrEmpty(dataToLoad))
            {
                using (XmlReader reader = Xml.Reading.CreateXmlReader(dataToLoad, true, true, true))
                {
                    SetUserConnectionInfo(reader);
                }
            }
        }

        protected override bool ConnectDefault()
        {
            object[] args = Connect(GetUserConnectionInfoAsObjects());
            defaultConnectionId = args != null && args.Length != 0 ? args[0] as string : null;
            return !string.IsNullOrEmpty(defaultConnectionId);
        }

        protected override bool DisconnectDefault()
        {
            object[] args = Disconnect(defaultConnectionId, defaultTimeOut);
            defaultConnectionId = null;
            return args != null;
        }

        protected override void AbortDefault() { Abort(defaultConnectionId); defaultConnectionId = null; }

        /// <summary>
        /// Arguments: address, TCP port, unit id, time-out; two connects to the same address, port
        /// and unit share one connection.
        /// </summary>
        protected override ConnectionParams CreateConnectionParams(params object[] arguments)
        {
            return new MBConnectionParams(string.Join(":", arguments[0], arguments[1], arguments[2]));
        }

        protected override string GetConnectionIdFromDisconnect(params object[] arguments)
        {
            return Utilities.ConvertIntoString(arguments[0]);
        }

        protected override string GetConnectionIdFromAbort(params object[] arguments)
        {
            return Utilities.ConvertIntoString(arguments[0]);
        }

        /// <summary>
        /// Reads the address, TCP port and unit id of the connection info element (ipaddress,
        /// tcpport, unitid); an attribute left out keeps its value. True when one changed.
        /// </summary>
        public override bool SetUserConnectionInfo(XmlReader inputReader)
        {
            inputReader.MoveToContent();
            string address = inputReader.GetAttribute("ipaddress") ?? ipAddress;
            string port = inputReader.GetAttribute("tcpport");
            string unit = inputReader.GetAttribute("unitid");
            ushort newPort = port != null ? Utilities.ConvertIntoUShort(port) : tcpPort;
            byte newUnit = unit != null ? Utilities.ConvertIntoByte(unit) : unitId;
            bool changed = address != ipAddress || newPort != tcpPort || newUnit != unitId;
            ipAddress = address;
            tcpPort = newPort;
            unitId = newUnit;
            return changed;
        }

        public override string GetUserConnectionInfoAsXml()
        {
            StringBuilder writerBuffer = new StringBuilder();
            using (XmlWriter xmlWriter = Xml.Writing.CreateXmlWriter(true, true, writerBuffer))
            {
                Xml.Writing.StartBuffer(xmlWriter, "MBConnectionInfo");
                if (ipAddress != null)
                {
                    xmlWriter.WriteAttributeString("ipaddress", ipAddress);
                }
                xmlWriter.WriteAttributeString("tcpport", tcpPort.ToString(CultureInfo.InvariantCulture));
                xmlWriter.WriteAttributeString("unitid", unitId.ToString(CultureInfo.InvariantCulture));
                Xml.Writing.CloseBuffer(xmlWriter);
            }
            return writerBuffer.ToString();
        }

        /// <summary>
        /// Order is address, TCP port, unit id, then time-out in milliseconds.
        /// </summary>
        public override object[] GetUserConnectionInfoAsObjects() { return new object[] { ipAddress, tcpPort, unitId, defaultTimeOut }; }

        /// <summary>
        /// Sends a Modbus PDU on the open connection and returns the reply PDU; null when the
        /// kernel answers an error or the device answers a Modbus exception.
        /// </summary>
        protected byte[] SendAndReceiveModbus(byte[] pdu)
        {
            lock (newActionLocker)
            {
                string connectionId = defaultConnectionId;
                foreach (string reference in connectionReferences.Keys)
                {
                    connectionId = connectionId ?? reference;
                }
                StringBuilder writerBuffer = new StringBuilder();
                using (XmlWriter xmlWriter = Xml.Writing.CreateXmlWriter(true, true, writerBuffer))
                {
                    Xml.Writing.StartBuffer(xmlWriter, "MBPrivateRequest");
                    xmlWriter.WriteAttributeString("communicationReference", connectionId);
                    xmlWriter.WriteAttributeString("unitId", unitId.ToString(CultureInfo.InvariantCulture));
                    xmlWriter.WriteAttributeString("data", Utilities.ConvertBytesTabToStringHex(pdu));
                    xmlWriter.WriteAttributeString("timeOut", "30000");
                    Xml.Writing.CloseBuffer(xmlWriter);
                }
                string response = SendComRequestToTK(writerBuffer.ToString());
                if (string.IsNullOrEmpty(response) || ResponseIsError(response))
                {
                    return null;
                }
                byte[] reply;
                using (XmlReader reader = Xml.Reading.CreateXmlReader(response, true, true, true))
                {
                    reader.MoveToContent();
                    reply = Utilities.GetBytes(reader.GetAttribute("data"));
                }
                if (reply.Length >= 2 && (reply[0] & 0x80) != 0)
                {
                    SetCurrentError(reply[1]);
                    return null;
                }
                SetCurrentError(0);
                return reply;
            }
        }

        /// <summary>
        /// The Modbus exception code as the protocols manager's last error; zero clears it.
        /// </summary>
        void SetCurrentError(int errorCode)
        {
            string errorMessage = string.Empty;
            switch (errorCode)
            {
                case 0: break;
                case 1: errorMessage = "MODBUS ILLEGAL FUNCTION"; break;
                case 2: errorMessage = "MODBUS ILLEGAL DATA ADDRESS"; break;
                case 3: errorMessage = "MODBUS ILLEGAL DATA VALUE"; break;
                default: errorMessage = "MODBUS UNKNOWN ERROR."; break;
            }
            ProtocolsManager.LastErrorDescription = errorMessage;
            ProtocolsManager.LastErrorCode = errorCode.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A request that manages its own header (a secure frame) puts its function code itself;
        /// a DTS frame goes after the DTS function code.
        /// </summary>
        protected byte[] EncapsulateFrameModbus(object[] connectionInfo, byte[] frameToEncapsulate, Request request)
        {
            ISpecialHeaderManagement header = request as ISpecialHeaderManagement;
            if (header != null)
            {
                return header.EncapsulateInParentHeaderFrame(frameToEncapsulate);
            }
            byte[] pdu = new byte[frameToEncapsulate.Length + 1];
            pdu[0] = DTS_FUNCTION_CODE;
            frameToEncapsulate.CopyTo(pdu, 1);
            return pdu;
        }

        /// <summary>
        /// The reply without its function code.
        /// </summary>
        protected byte[] DecapsulateFrameModbus(byte[] frameToDecapsulate, Request request)
        {
            ISpecialHeaderManagement header = request as ISpecialHeaderManagement;
            if (header != null)
            {
                return header.DecapsulateInParentHeaderFrame(frameToDecapsulate);
            }
            if (frameToDecapsulate.Length == 0)
            {
                return null;
            }
            byte[] frame = new byte[frameToDecapsulate.Length - 1];
            Array.Copy(frameToDecapsulate, 1, frame, 0, frame.Length);
            return frame;
        }

        /// <summary>
        /// Connections of this protocol are identified by address, TCP port and unit id.
        /// </summary>
        private sealed class MBConnectionParams : ConnectionParams
        {
            readonly string address;

            public MBConnectionParams(string address) { this.address = address; }

            public override bool Equals(object obj) { return obj is MBConnectionParams && ((MBConnectionParams)obj).address == address; }

            public override int GetHashCode() { return address.GetHashCode(); }
        }
    }
}
