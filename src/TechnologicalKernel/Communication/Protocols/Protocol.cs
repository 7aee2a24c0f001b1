using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml;
using Jigfdt.Fdt100;
using KernelInterfaces.Architecture;

namespace TechnologicalKernel.Communication.Protocols
{
    /// <summary>
    /// A protocol of the DTM's communication: it runs the architecture layer's communication
    /// requests (connect, disconnect, transactions, abort) on the frame's channel. Each request is
    /// converted to the FDT format, sent with the protocol's time-out and retries, and its FDT
    /// answer, received through IFdtCommunicationEvents, is converted back. The connection steps
    /// move the DTM's online state through the communication manager.
    /// </summary>
    internal abstract class Protocol : IFdtCommunicationEvents
    {
        /// <summary>The protocol's retry numbers, read from its transfer configuration file.</summary>
        public struct TransferConfigParams
        {
            public int defaultRetryNumber;
            public int defaultConnectRetryNumber;
            public int defaultDisconnectRetryNumber;
        }

        private const string TRANSFER_CONFIG_FOLDER = "./data/Config/TechnoKernel/";
        private const string COMMUNICATION_ERROR = "CommunicationError";

        protected readonly CommunicationDataConvertor convertor;
        protected IMessageExecutor akMessenger;
        protected string systemTag;
        protected CommunicationManager communicationManager;
        /// <summary>The communication manager, which gives the protocol the DTM's files.</summary>
        protected CommunicationManager fileAccess;

        private readonly Dictionary<string, PendingRequest> pendingRequests = new Dictionary<string, PendingRequest>();
        private IFdtCommunication comDtm;
        private IProtocolConvertor protocolConvertor;
        private string lastConnectionInfo;

        protected Protocol(CommunicationDataConvertor convertor, IMessageExecutor akMessenger, string systemTag,
            CommunicationManager communicationManager)
        {
            this.convertor = convertor;
            this.akMessenger = akMessenger;
            this.systemTag = systemTag;
            this.communicationManager = communicationManager;
            this.fileAccess = communicationManager;
        }

        protected abstract string ProtocolId { get; }

        public abstract int GetRetryNumber(string transactionRequest);

        public abstract int GetConnectRetryNumber(string transactionRequest);

        public abstract int GetDisonnectRetryNumber(string transactionRequest);

        /// <summary>Milliseconds to wait for the answer; zero or less waits until it comes.</summary>
        public abstract int GetConnectTimeOut(string connectArgs);

        public abstract int GetDisconnectTimeOut(string disconnectArgs);

        public abstract int GetTransactionTimeOut(string transactionRequest);

        /// <summary>Runs the PS3 communication request named by its root element.</summary>
        public abstract string ExecuteComRequest(string argument);

        public abstract void OnTopologyChanged(string eventsArgs, string absolutDataPath);

        protected abstract IProtocolConvertor InstanciateConvertor();

        public string GetProtocolId()
        {
            return this.ProtocolId;
        }

        public IProtocolConvertor GetConvertor()
        {
            if (this.protocolConvertor == null)
            {
                this.protocolConvertor = this.InstanciateConvertor();
            }
            return this.protocolConvertor;
        }

        /// <summary>The frame's channel the requests go through; null once the communication is released.</summary>
        public void SetComDtm(IFdtCommunication communication)
        {
            this.comDtm = communication;
        }

        /// <summary>The protocol's process channels by path; null when it has generated none.</summary>
        public IDictionary<string, IFdtChannel> GetChannels()
        {
            IProtocolConvertor protocolConvertor = this.GetConvertor();
            Dictionary<string, string> channelIds = protocolConvertor.GetChannels();
            if (channelIds == null)
            {
                return null;
            }
            Dictionary<string, IFdtChannel> channels = new Dictionary<string, IFdtChannel>();
            foreach (string channelId in channelIds.Keys)
            {
                channels.Add(channelId, new ProcessChannel(channelId, protocolConvertor));
            }
            return channels;
        }

        /// <summary>
        /// Hands the protocol's BusInformation the frame set to the architecture layer
        /// (SetUserConnectionInfo); true when it differs from the last one set.
        /// </summary>
        public bool SetParameters(XmlReader busInformation)
        {
            busInformation.MoveToContent();
            string fdtConnectionInfo = busInformation.ReadOuterXml();
            string ps3ConnectionInfo;
            using (XmlReader reader = Tools.Xml.Reading.CreateXmlReader(fdtConnectionInfo, true, true, true))
            {
                ps3ConnectionInfo = this.GetConvertor().ToPs3ConnectionInfo(reader);
            }
            bool changed = ps3ConnectionInfo != this.lastConnectionInfo;
            this.lastConnectionInfo = ps3ConnectionInfo;
            this.communicationManager.SendInternalService("SetUserConnectionInfo", ps3ConnectionInfo);
            return changed;
        }

        /// <summary>
        /// Reads the protocol's retry numbers from its transfer configuration file in the data
        /// folder (&lt;TransferConfig defaultRetryNumber=".." defaultConnectRetryNumber=".."
        /// defaultDisconnectRetryNumber=".."/&gt;); a missing file or attribute means no retry.
        /// </summary>
        protected TransferConfigParams ReadDefaultTransferConfig(string fileName)
        {
            TransferConfigParams configParams = new TransferConfigParams();
            string relativePath = TRANSFER_CONFIG_FOLDER + fileName;
            if (this.fileAccess.FilesManager == null || !this.fileAccess.FilesManager.IsFileExistEx(relativePath))
            {
                return configParams;
            }
            using (StreamReader stream = this.fileAccess.FilesManager.BuildStreamReader(relativePath))
            using (XmlReader reader = XmlReader.Create(stream))
            {
                if (reader.ReadToFollowing("TransferConfig"))
                {
                    configParams.defaultRetryNumber = ReadCount(reader, "defaultRetryNumber");
                    configParams.defaultConnectRetryNumber = ReadCount(reader, "defaultConnectRetryNumber");
                    configParams.defaultDisconnectRetryNumber = ReadCount(reader, "defaultDisconnectRetryNumber");
                }
            }
            return configParams;
        }

        private static int ReadCount(XmlReader reader, string attributeName)
        {
            int count;
            return int.TryParse(reader.GetAttribute(attributeName), out count) && count > 0 ? count : 0;
        }

        #region Requests

        protected string DoConnect(string argument)
        {
            this.communicationManager.OnConnecting();
            string fdtRequest = this.convertor.FromPS3ToFdtDtm(CommunicationFormatId.ConnectRequest, argument);
            string fdtResponse = this.Send(fdtRequest, this.GetConnectRetryNumber(argument), this.GetConnectTimeOut(argument),
                (invokeId, request) => this.comDtm.ConnectRequest(this, invokeId, this.ProtocolId, request));
            if (IsCommunicationError(fdtResponse))
            {
                this.communicationManager.OnConnectFailed(fdtResponse);
                return ToPs3Error(fdtResponse);
            }
            this.communicationManager.OnConnectSucceed();
            return this.convertor.FromFdtDtmToPS3(CommunicationFormatId.ConnectResponse, fdtResponse);
        }

        protected string DoDisconnect(string argument)
        {
            this.communicationManager.OnDisconnecting();
            string fdtRequest = this.convertor.FromPS3ToFdtDtm(CommunicationFormatId.DisconnectRequest, argument);
            string fdtResponse = this.Send(fdtRequest, this.GetDisonnectRetryNumber(argument), this.GetDisconnectTimeOut(argument),
                (invokeId, request) => this.comDtm.DisconnectRequest(this, invokeId, request));
            if (IsCommunicationError(fdtResponse))
            {
                this.communicationManager.OnDisconnectFailed(fdtResponse);
                return ToPs3Error(fdtResponse);
            }
            this.communicationManager.OnDisconnectSucceed();
            return this.convertor.FromFdtDtmToPS3(CommunicationFormatId.DisconnectResponse, fdtResponse);
        }

        protected string DoTransaction(string argument)
        {
            string fdtRequest = this.convertor.FromPS3ToFdtDtm(CommunicationFormatId.TransactionRequest, argument);
            string fdtResponse = this.Send(fdtRequest, this.GetRetryNumber(argument), this.GetTransactionTimeOut(argument),
                (invokeId, request) => this.comDtm.TransactionRequest(this, invokeId, request));
            if (IsCommunicationError(fdtResponse))
            {
                return ToPs3Error(fdtResponse);
            }
            return this.convertor.FromFdtDtmToPS3(CommunicationFormatId.TransactionResponse, fdtResponse);
        }

        /// <summary>Aborts the connection the PS3 request names; answers &lt;AbortRet accepted=".."/&gt;.</summary>
        protected string DoAbort(string argument)
        {
            string fdtRequest = this.convertor.FromPS3ToFdtDtm(CommunicationFormatId.AbortRequest, argument);
            bool accepted = this.comDtm != null && this.comDtm.AbortRequest(fdtRequest);
            return "<AbortRet accepted=\"" + (accepted ? "true" : "false") + "\"/>";
        }

        /// <summary>True when no answer came (null) or the channel reports a time-out.</summary>
        protected virtual bool IsTimeout(string fdtError)
        {
            if (fdtError == null)
            {
                return true;
            }
            using (XmlReader reader = Tools.Xml.Reading.CreateXmlReader(fdtError, true, true, true))
            {
                return MoveToCommunicationError(reader) && string.Equals(ReadErrorType(reader), "timeout", StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Sends the request until an answer that is no time-out comes or the retries are used;
        /// the last answer is returned, null when none came.
        /// </summary>
        private string Send(string fdtRequest, int retryNumber, int timeOut, Func<string, string, bool> request)
        {
            if (this.comDtm == null)
            {
                throw new InvalidOperationException("No communication channel is set for the protocol '" + this.ProtocolId + "'.");
            }
            string fdtResponse = null;
            for (int attempt = 0; attempt <= retryNumber; attempt++)
            {
                string invokeId = Guid.NewGuid().ToString();
                PendingRequest pending = new PendingRequest();
                lock (this.pendingRequests)
                {
                    this.pendingRequests.Add(invokeId, pending);
                }
                try
                {
                    if (!request(invokeId, fdtRequest))
                    {
                        return null;
                    }
                    fdtResponse = pending.Answered.WaitOne(timeOut > 0 ? timeOut : Timeout.Infinite) ? pending.Response : null;
                }
                finally
                {
                    lock (this.pendingRequests)
                    {
                        this.pendingRequests.Remove(invokeId);
                    }
                }
                if (!this.IsTimeout(fdtResponse))
                {
                    break;
                }
            }
            return fdtResponse;
        }

        private static bool IsCommunicationError(string fdtResponse)
        {
            if (fdtResponse == null)
            {
                return true;
            }
            using (XmlReader reader = Tools.Xml.Reading.CreateXmlReader(fdtResponse, true, true, true))
            {
                return MoveToCommunicationError(reader);
            }
        }

        /// <summary>Moves to the CommunicationError element, whatever its prefix; false when there is none.</summary>
        private static bool MoveToCommunicationError(XmlReader reader)
        {
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.LocalName == COMMUNICATION_ERROR)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>The PS3 error of a failed request: &lt;Error type="timeout"/&gt; when no answer came, else the channel's error type.</summary>
        private static string ToPs3Error(string fdtResponse)
        {
            string errorType = "timeout";
            if (fdtResponse != null)
            {
                using (XmlReader reader = Tools.Xml.Reading.CreateXmlReader(fdtResponse, true, true, true))
                {
                    errorType = (MoveToCommunicationError(reader) ? ReadErrorType(reader) : null) ?? "communication";
                }
            }
            return "<Error type=\"" + System.Security.SecurityElement.Escape(errorType) + "\"/>";
        }

        private static string ReadErrorType(XmlReader reader)
        {
            return reader.GetAttribute("communicationError") ?? reader.GetAttribute("communicationError", FdtDtmDataConvertor._NS_FDT_DATATYPES_SCHEMA);
        }

        #endregion

        #region IFdtCommunicationEvents Members

        public void OnAbort(string communicationReference)
        {
            this.communicationManager.OnAbortCalled();
            string ps3Abort = this.convertor.FromFdtDtmToPS3(CommunicationFormatId.OnAbortedConnection, communicationReference);
            this.communicationManager.SendInternalService("OnConnectionAborted", ps3Abort);
        }

        public void OnConnectResponse(string invokeId, string response)
        {
            this.Answer(invokeId, response);
        }

        public void OnDisconnectResponse(string invokeId, string response)
        {
            this.Answer(invokeId, response);
        }

        public void OnTransactionResponse(string invokeId, string response)
        {
            this.Answer(invokeId, response);
        }

        private void Answer(string invokeId, string response)
        {
            PendingRequest pending;
            lock (this.pendingRequests)
            {
                if (!this.pendingRequests.TryGetValue(invokeId, out pending))
                {
                    return;
                }
            }
            pending.Response = response;
            pending.Answered.Set();
        }

        #endregion

        /// <summary>A request sent and waiting for its answer.</summary>
        private class PendingRequest
        {
            public readonly ManualResetEvent Answered = new ManualResetEvent(false);
            public string Response;
        }
    }
}
