/*
 * Handles EtherNetIP requests given as XML strings. ExecuteComRequest reads the root element name
 * and passes the whole string to the handler registered under that name in the constructor. The
 * timeout getters read a timeOut attribute from that same root element. The retry getters return
 * counts read once from a transfer config file at construction. IsTimeout adds CommunicationError
 * errorCode 3A to the base timeout check.
 */
using System.Collections.Generic;
using System.Xml;
using System.Diagnostics;

using TechnologicalKernel.Communication;
using KernelInterfaces.Architecture;

namespace TechnologicalKernel.Communication.Protocols
{
	class EtherNetIPProtocol : Protocol
	{
		#region EtherNetIPProtocol Members
		private const string PROTOCOL_ID = "6cd80f51-019d-4e60-aeac-b10144943b4b";

		/// <summary>
		/// These names must match the root element name of the request XML, because
		/// ExecuteComRequest uses reader.Name as the lookup key.
		/// </summary>
		public const string CONNECT_ID_REQUEST = "EIPConnectRequest";
		public const string DISCONNECT_ID_REQUEST = "EIPDisconnectRequest";
		public const string ABORT_REQUEST= "EIPAbortRequest";
		public const string DATA_EXCHANGE_REQUEST = "EIPDataExchangeRequest";

		private const string CONNECTION_INFO_FILE = "EtherNetIPTransferConfig.xml";

		/// <summary>
		/// Maps a request element name to its handler. The map is filled once in the constructor
		/// and never changed afterwards.
		/// </summary>
		private readonly Dictionary<string, ComRequestExecutor> executors;
		//Different configparams
		private Protocol.TransferConfigParams EtherNetIPConfigParams;

		public EtherNetIPProtocol(CommunicationDataConvertor convertor, IMessageExecutor akMessenger, 
			string systemTag, CommunicationManager communicationManager) 
			: base(convertor, akMessenger, systemTag, communicationManager)
		{
			// A request whose root name is not in this map makes ExecuteComRequest throw
			// KeyNotFoundException.
			executors = new Dictionary<string, ComRequestExecutor>()
			                 {
								{CONNECT_ID_REQUEST, DoConnect},
								{DISCONNECT_ID_REQUEST, DoDisconnect},
								{DATA_EXCHANGE_REQUEST, DoTransaction},
			                 	{ABORT_REQUEST, DoAbort},
			                 };
			// Retry counts are read only here, so later edits to the config file are not seen by
			// this instance.
			EtherNetIPConfigParams = ReadDefaultTransferConfig(CONNECTION_INFO_FILE);
		}
		#endregion

		#region Protocol Overrides
		protected override string ProtocolId
		{
			get 
			{
				return PROTOCOL_ID;
			}
		}

		public override int GetConnectTimeOut(string connectArgs)
		{
		    const string attTimeOutName = "timeOut";
			using (XmlReader request = Shared.CommonTools.CreateXmlReader(fileAccess.FilesManager, connectArgs, true, true, true))
			{
				// The first Read lands on either the XML declaration or the root element. The
				// conditional second Read skips the declaration so GetAttribute reads the root.
				request.Read();
			    if (request.NodeType == XmlNodeType.XmlDeclaration)
			    {
				    //Visits xml declaration, if exists
				    request.Read();
			    }
			    // int.Parse throws if timeOut is absent or not a number. A connect request
			    // therefore has to carry this attribute.
			    return int.Parse(request.GetAttribute(attTimeOutName));
			}
		}

		public override int GetDisconnectTimeOut(string disconnectArgs)
		{
            const string attTimeOutName = "timeOut";
			using (XmlReader request = Shared.CommonTools.CreateXmlReader(fileAccess.FilesManager, disconnectArgs, true, true, true))
			{
				request.Read();
			    if (request.NodeType == XmlNodeType.XmlDeclaration)
			    {
				    //Visits xml declaration, if exists
				    request.Read();
			    }
			    // Like connect, this throws when timeOut is absent or not a number.
			    return int.Parse(request.GetAttribute(attTimeOutName));
			}
		}

		public override int GetTransactionTimeOut(string transactionRequest)
		{
            const string attTimeOutName = "timeOut";
			int timeout;
			using (XmlReader request = Shared.CommonTools.CreateXmlReader(fileAccess.FilesManager, transactionRequest, true, true, true))
			{
				request.Read();
			    if (request.NodeType == XmlNodeType.XmlDeclaration)
			    {
				    //Visits xml declaration, if exists
				    request.Read();
			    }
			    string attTimeOutValue = request.GetAttribute(attTimeOutName);
			    // Unlike connect and disconnect, a missing attribute is allowed here:
			    // <EIPDataExchangeRequest/> yields a timeout of 0.
			    if (attTimeOutValue == null)
			    {
				    timeout = 0; // default                   
			    }
			    else
			    {
				    timeout = int.Parse(attTimeOutValue);
			    }
			}
			return timeout;
		}

		public override int GetRetryNumber(string transactionRequest)
		{
			// The three retry getters ignore their argument and return the configured defaults.
			return EtherNetIPConfigParams.defaultRetryNumber;
		}

		public override int GetConnectRetryNumber(string transactionRequest)
		{
			return EtherNetIPConfigParams.defaultConnectRetryNumber;
		}

		public override int GetDisonnectRetryNumber(string transactionRequest)
		{
			return EtherNetIPConfigParams.defaultDisconnectRetryNumber;
		}

		public override string ExecuteComRequest(string argument)
		{
			string requestName;
			using (XmlReader reader = Shared.CommonTools.CreateXmlReader(fileAccess.FilesManager, argument, true, true, true))
			{
				reader.Read();
			    if (reader.NodeType == XmlNodeType.XmlDeclaration)
			    {
				    // Visits xml declaration, if exists
				    reader.Read();
			    }
			    requestName = reader.Name;
			}
		    // For example, <EIPConnectRequest timeOut="5000"/> selects DoConnect, which receives
		    // the full original string, not the parsed reader.
		    ComRequestExecutor exec = executors[requestName];
			return exec(argument);
		}
		protected override IProtocolConvertor InstanciateConvertor()
		{
			return new EtherNetIPConvertor(this, fileAccess, systemTag);
		}

		/// <summary>
		/// Intentionally empty: a topology change needs no action from this protocol.
		/// </summary>
		public override void OnTopologyChanged(string eventsArgs, string absolutDataPath)
		{
			//Deletion of file no more necessary
        }

		#endregion

		#region Private

        /// <summary>
        /// Retreive ProtoXml timeOut exception ErrorCode=3A
        /// </summary>
		protected override bool IsTimeout(string fdtError)
		{
            bool retVal = false;
            // The base check runs first. The XML is parsed only when the base does not already
            // report a timeout.
            retVal = base.IsTimeout(fdtError);
            if (!retVal && !string.IsNullOrEmpty(fdtError))
            {
                // <CommunicationError:3A:0:ModbusError:false:1:0130> -> Timeout
                using (XmlReader xml = Tools.Xml.Reading.CreateXmlReader(fdtError, true, true, true))
                {
                    // ReadToFollowing finds the first CommunicationError element anywhere in the
                    // document, not only at the root.
                    if (xml.ReadToFollowing("CommunicationError"))
                    {
                        string errorCode = xml.GetAttribute("errorCode");
                        if (errorCode == "3A")
                        {
                            retVal = true;
                        }
                        // Every non-null error code is traced, including 3A.
                        if (errorCode != null)
                        {
                            Trace.WriteLine("TK::EtherNetIP::IsTimeout() errorType:" + errorCode);
                        }
                    }
                }
            }
            return retVal;
		}
		#endregion

		/// <summary>
		/// A handler takes the complete request XML and returns the response string.
		/// </summary>
		private delegate string ComRequestExecutor(string argument);
	}
}
