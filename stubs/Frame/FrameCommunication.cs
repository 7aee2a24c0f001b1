// Stand-in for the FDT frame's communication channel (the communication DTM of a Modbus TCP
// gateway): it carries a DTM's Modbus TCP requests to the device at the address the frame was
// given (host:port) and hands the answers back through the DTM's IFdtCommunicationEvents.
//   ConnectRequest opens a TCP connection and answers ConnectResponse communicationReference;
//   DisconnectRequest closes it; a TransactionRequest requestType="X" data="HEX" [unitId="N"]
//   sends the Modbus PDU in data, behind an MBAP header, and answers the reply's PDU as
//   TransactionResponse/XRsp data="HEX" (PrivateModbusRsp for requestType Private).
//   A failed connection or a lost answer is a CommunicationError (noConnection, timeout).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Xml;
using Jigfdt.Fdt100;

namespace Frame
{
    public class FrameCommunication : IFdtCommunication
    {
        public const string ModbusTcpBusCategory = "59629a41-285f-11db-a98b-0800200c9a66";
        private const string CommunicationSchema = "x-schema:FDTModbusTCPCommunicationSchema.xml";
        private const string DataTypesSchema = "x-schema:FDTDataTypesSchema.xml";
        private const int AnswerTimeOut = 5000;

        private readonly string host;
        private readonly int port;
        private readonly Dictionary<string, TcpClient> connections = new Dictionary<string, TcpClient>();
        private ushort transactionId;

        public FrameCommunication(string host, int port)
        {
            this.host = host;
            this.port = port;
        }

        public string GetSupportedProtocols()
        {
            return "<FDT xmlns=\"x-schema:DTMProtocolsSchema.xml\" xmlns:fdt=\"" + DataTypesSchema + "\"><Protocols><BusCategory busCategory=\"" + ModbusTcpBusCategory + "\" /></Protocols></FDT>";
        }

        public bool ConnectRequest(IFdtCommunicationEvents callback, string invokeId, string protocolId, string request)
        {
            string reference = Guid.NewGuid().ToString();
            TcpClient client = new TcpClient();
            try
            {
                client.Connect(host, port);
                client.ReceiveTimeout = AnswerTimeOut;
            }
            catch (SocketException exception)
            {
                client.Close();
                callback.OnConnectResponse(invokeId, Error("noConnection", exception.Message));
                return true;
            }
            lock (connections)
            {
                connections[reference] = client;
            }
            callback.OnConnectResponse(invokeId, Answer("<ConnectResponse communicationReference=\"" + reference + "\" />"));
            return true;
        }

        public bool DisconnectRequest(IFdtCommunicationEvents callback, string invokeId, string request)
        {
            string reference = RequestElement(request).GetAttribute("communicationReference");
            Close(reference);
            callback.OnDisconnectResponse(invokeId, Answer("<DisconnectResponse communicationReference=\"" + SecurityElement.Escape(reference) + "\" />"));
            return true;
        }

        public bool TransactionRequest(IFdtCommunicationEvents callback, string invokeId, string request)
        {
            XmlElement transaction = RequestElement(request);
            string reference = transaction.GetAttribute("communicationReference");
            string requestType = transaction.GetAttribute("requestType");
            TcpClient client;
            lock (connections)
            {
                connections.TryGetValue(reference, out client);
                if (client == null && connections.Count == 1)
                {
                    foreach (TcpClient only in connections.Values)
                    {
                        client = only;
                    }
                }
            }
            if (client == null)
            {
                callback.OnTransactionResponse(invokeId, Error("noConnection", "No connection '" + reference + "'."));
                return true;
            }
            byte unitId = transaction.HasAttribute("unitId") ? byte.Parse(transaction.GetAttribute("unitId"), CultureInfo.InvariantCulture) : (byte)255;
            try
            {
                byte[] answer = Exchange(client, unitId, FromHex(transaction.GetAttribute("data")));
                string answerName = requestType == "Private" ? "PrivateModbusRsp" : requestType + "Rsp";
                callback.OnTransactionResponse(invokeId, Answer("<TransactionResponse communicationReference=\"" + SecurityElement.Escape(reference) + "\"><" + answerName + " data=\"" + ToHex(answer) + "\" /></TransactionResponse>"));
            }
            catch (IOException exception)
            {
                Close(reference);
                callback.OnTransactionResponse(invokeId, Error("timeout", exception.Message));
            }
            return true;
        }

        public bool AbortRequest(string request)
        {
            Close(RequestElement(request).GetAttribute("communicationReference"));
            return true;
        }

        /// <summary>Sends the PDU behind an MBAP header and reads the PDU of the answer of the same transaction.</summary>
        private byte[] Exchange(TcpClient client, byte unitId, byte[] pdu)
        {
            NetworkStream stream = client.GetStream();
            ushort id = ++transactionId;
            byte[] frame = new byte[7 + pdu.Length];
            frame[0] = (byte)(id >> 8);
            frame[1] = (byte)id;
            frame[4] = (byte)((pdu.Length + 1) >> 8);
            frame[5] = (byte)(pdu.Length + 1);
            frame[6] = unitId;
            Array.Copy(pdu, 0, frame, 7, pdu.Length);
            stream.Write(frame, 0, frame.Length);
            while (true)
            {
                byte[] header = ReadExactly(stream, 7);
                byte[] answer = ReadExactly(stream, ((header[4] << 8) | header[5]) - 1);
                if (((header[0] << 8) | header[1]) == id)
                {
                    return answer;
                }
            }
        }

        private static byte[] ReadExactly(NetworkStream stream, int count)
        {
            byte[] buffer = new byte[Math.Max(count, 0)];
            for (int read = 0; read < buffer.Length;)
            {
                int got = stream.Read(buffer, read, buffer.Length - read);
                if (got <= 0)
                {
                    throw new IOException("The device closed the connection.");
                }
                read += got;
            }
            return buffer;
        }

        private void Close(string reference)
        {
            lock (connections)
            {
                TcpClient client;
                if (reference != null && connections.TryGetValue(reference, out client))
                {
                    client.Close();
                    connections.Remove(reference);
                }
            }
        }

        /// <summary>The request element under the FDT root.</summary>
        private static XmlElement RequestElement(string request)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(request);
            return document.DocumentElement.LocalName == "FDT" ? (XmlElement)document.DocumentElement.SelectSingleNode("*") : document.DocumentElement;
        }

        private static string Answer(string content)
        {
            return "<FDT xmlns=\"" + CommunicationSchema + "\" xmlns:fdt=\"" + DataTypesSchema + "\">" + content + "</FDT>";
        }

        private static string Error(string errorType, string description)
        {
            return "<FDT xmlns:fdt=\"" + DataTypesSchema + "\"><fdt:CommunicationError communicationError=\"" + errorType + "\" description=\"" + SecurityElement.Escape(description) + "\" /></FDT>";
        }

        private static byte[] FromHex(string hex)
        {
            hex = hex ?? string.Empty;
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = byte.Parse(hex.Substring(2 * i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }
            return bytes;
        }

        private static string ToHex(byte[] bytes)
        {
            StringBuilder hex = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes)
            {
                hex.Append(b.ToString("X2", CultureInfo.InvariantCulture));
            }
            return hex.ToString();
        }
    }
}
