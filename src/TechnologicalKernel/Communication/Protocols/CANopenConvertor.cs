using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Text;
using EDSParser;
using Tools.Xml;
using TechnologicalKernel.Shared;
using CommonTools.IO;
using EDS = EDSParser.EDS;

namespace TechnologicalKernel.Communication.Protocols
{
	/// <summary>
	/// Converts messages between the PS3 format and the FDT CANopen format.
	/// </summary>
	/// <exclude/>
    internal class CANopenConvertor:IProtocolConvertor
    {
		private delegate string TransactionConvertor(XmlReader argument);

		/// <summary>
		/// The keys mix PS3 request names and FDT response names, so one table serves both
		/// conversion directions.
		/// </summary>
		private Dictionary<string, TransactionConvertor> transactionConvertors;
		
		private const string protocolId = "5acf9421-8950-4d76-845d-0dba019a4944";

		private const string FDT_ROOT_ELT = "FDT";

		private const string _NS_FDT_PREFIX = "fdt";
		private const string _NS_FDT_DATATYPES_SCHEMA = "x-schema:FDTDataTypesSchema.xml";
		private readonly KeyValuePair<string,string> dataTypeSchemaNS = new KeyValuePair<string,string>(_NS_FDT_PREFIX,_NS_FDT_DATATYPES_SCHEMA);

		private const string O_CODEVICE_SCHEMA = "x-schema:FDTCANopenIdentSchema.xml";
		private const string O_DEVICE_TYPE_IDENT_NS = "x-schema:DTMDeviceTypeIdentSchema.xml";
		private const string O_CODEVICE_PREFIX = "canopenident";
		private const string O_COCOM_SCHEMA = "x-schema:FDTCANopenCommunicationSchema.xml";
		private const string O_COIDENT_PREFIX = "canopenident";
		private const string XMLNS_ATT = "xmlns";
		private const string O_CANOPEN_PARAM_PREFIX = "cop";
		private const string O_CANOPEN_PARAM_SCHEMA = "x-schema:FDTCANopenParameterSchema.xml";
        
		/// <summary>
		/// The file manager used to open files in read mode
		/// </summary>
		private readonly FilesManager filesManager;

		private readonly string systemTag;
        
		private CANopenProtocol protocol;

		/// <summary>
		/// Node Id of the connected slave
		/// </summary>
		private uint lastNodeId = 1;

		/// <summary>
		/// Channel extracted from EDS. Key are channel id and value are channel classtype (Parameter or PDO)
		/// </summary>
		private Dictionary<string,string> processChannels;

		/// <summary>
		/// Set by SupportsProcessChannel and consumed by the next AppendChannelReference.
		/// </summary>
		private bool parsed;

        /// <summary>
        /// Initialize the converter
        /// </summary>
		/// <param name="filesManager">Used to open files in read mode</param>
		/// <param name="systemTag">A tag used to discriminate between archives with same guid names</param>
        public CANopenConvertor(CANopenProtocol protocol, FilesManager filesManager, string systemTag)
        {
            this.filesManager = filesManager;
			this.systemTag = systemTag;
            this.protocol = protocol;

			transactionConvertors = new Dictionary<string, TransactionConvertor>();
			transactionConvertors.Add("CANSDODownloadRequest",new TransactionConvertor(this.ToSdoDownloadReq));
			transactionConvertors.Add("SDODownloadResponse",new TransactionConvertor(this.ToSdoDownloadRes));
			transactionConvertors.Add("CANSDOUploadRequest",new TransactionConvertor(this.ToSdoUploadReq));
			transactionConvertors.Add("SDOUploadResponse",new TransactionConvertor(this.ToSdoUploadRes));
        }

        /// <summary>
        /// Convert CAN identification to FDT identification.
        /// </summary>
        /// <param name="fromPS3DeviceIdentificationToFdt">File with CAN identification</param>
        /// <returns>A string that represents the FDT identification</returns>
        public string FromPS3DeviceIdentificationToFdt(string fromPS3DeviceIdentificationToFdt)
        {
            //CANopen identification namespace with prefix
            KeyValuePair<string, string> coIdentNS = new KeyValuePair<string, string>(O_COIDENT_PREFIX, O_CODEVICE_SCHEMA);
            //DeviceType namespace with prefix DeviceType
            KeyValuePair<string, string> fdtDevIdentNS = new KeyValuePair<string, string>("DeviceType", "x-schema:FDTCANopenDeviceTypeIdentSchema.xml");

            StringBuilder sBuilder = new StringBuilder();

			//Parsing CAN device identification values in order to construct FDT device identification 
			string sDeviceType, sDeviceName, sHardwareVersion, sSoftwareVersion, sManufacturer, sProductCode, sRevision;
			using (XmlReader inputReader = TechnologicalKernel.Shared.CommonTools.CreateXmlReader(filesManager, fromPS3DeviceIdentificationToFdt,true, true,true))
			{
				// The lookups only read forward, so the sections must appear in this order. A
				// missing section makes every later lookup run to the end and return null.
				inputReader.ReadToFollowing("DeviceType");
				inputReader.ReadToFollowing("RegExpr");
				sDeviceType = inputReader.GetAttribute("match");

				inputReader.ReadToFollowing("DeviceName");
				inputReader.ReadToFollowing("RegExpr");
				sDeviceName = inputReader.GetAttribute("match");

				inputReader.ReadToFollowing("HardwareVersion");
				inputReader.ReadToFollowing("RegExpr");
				sHardwareVersion = inputReader.GetAttribute("match");

				inputReader.ReadToFollowing("SoftwareVersion");
				inputReader.ReadToFollowing("RegExpr");
				sSoftwareVersion = inputReader.GetAttribute("match");

				inputReader.ReadToFollowing("Manufacturer");
				inputReader.ReadToFollowing("RegExpr");
				sManufacturer = inputReader.GetAttribute("match");

				inputReader.ReadToFollowing("ProductCode");
				inputReader.ReadToFollowing("RegExpr");
				sProductCode = inputReader.GetAttribute("match");

				inputReader.ReadToFollowing("RevisionNumber");
				inputReader.ReadToFollowing("RegExpr");
				sRevision = inputReader.GetAttribute("match");
			}

            //Opening FDT element
            using (XmlWriter fdtWriter = TechnologicalKernel.Shared.CommonTools.CreateXmlWriter(true, sBuilder))
            {
				TechnologicalKernel.Shared.CommonTools.StartBuffer(fdtWriter, FDT_ROOT_ELT, null, dataTypeSchemaNS, coIdentNS, fdtDevIdentNS);
	            fdtWriter.WriteStartElement("DeviceIdentifications", "x-schema:FDTCANopenDeviceTypeIdentSchema.xml");
	            // The bus category attribute lives in the FDT data types namespace and carries the
	            // CANopen protocol id.
	            fdtWriter.WriteAttributeString("busCategory", _NS_FDT_DATATYPES_SCHEMA, protocolId);
	            fdtWriter.WriteStartElement("DeviceIdentification", "x-schema:FDTCANopenDeviceTypeIdentSchema.xml");
	            // This declares the identification as specific support for the device.
	            fdtWriter.WriteAttributeString("idDTMSupportLevel", O_CODEVICE_SCHEMA, "specificSupport");

	            //Write BusProtocol elt
	            fdtWriter.WriteStartElement("IdBusProtocol", "x-schema:FDTCANopenDeviceTypeIdentSchema.xml");
	            fdtWriter.WriteAttributeString("busProtocol", O_CODEVICE_SCHEMA, "protocol_CANopen");
	            fdtWriter.WriteEndElement();

	            //Write TypeId elt
	            fdtWriter.WriteStartElement("IdTypeID", "x-schema:FDTCANopenDeviceTypeIdentSchema.xml");
	            fdtWriter.WriteAttributeString("deviceTypeId", _NS_FDT_DATATYPES_SCHEMA, sDeviceType);
	            fdtWriter.WriteEndElement();

	            //Write Device name
	            fdtWriter.WriteStartElement("IdDeviceName", "x-schema:FDTCANopenDeviceTypeIdentSchema.xml");
	            WriteRegExprElement(fdtWriter, sDeviceName);
	            fdtWriter.WriteEndElement();

	            //Write Hardware version
	            fdtWriter.WriteStartElement("IdHardwareVersion", "x-schema:FDTCANopenDeviceTypeIdentSchema.xml");
	            WriteRegExprElement(fdtWriter, sHardwareVersion);
	            fdtWriter.WriteEndElement();

	            //Write Software version
	            fdtWriter.WriteStartElement("IdSoftwareVersion", "x-schema:FDTCANopenDeviceTypeIdentSchema.xml");
	            WriteRegExprElement(fdtWriter, sSoftwareVersion);
	            fdtWriter.WriteEndElement();

	            //Write Manufacturer code
	            fdtWriter.WriteStartElement("IdManufacturer", "x-schema:FDTCANopenDeviceTypeIdentSchema.xml");
	            WriteRegExprElement(fdtWriter, sManufacturer);
	            fdtWriter.WriteEndElement();

	            //Write product code
	            fdtWriter.WriteStartElement("IdProductCode", "x-schema:FDTCANopenDeviceTypeIdentSchema.xml");
	            WriteRegExprElement(fdtWriter, sProductCode);
	            fdtWriter.WriteEndElement();

	            //Write revision
	            fdtWriter.WriteStartElement("IdRevision", "x-schema:FDTCANopenDeviceTypeIdentSchema.xml");
	            WriteRegExprElement(fdtWriter, sRevision);
	            fdtWriter.WriteEndElement();

	            fdtWriter.WriteEndElement();
	            fdtWriter.WriteEndElement();
				TechnologicalKernel.Shared.CommonTools.CloseBuffer(fdtWriter);
            }
            return sBuilder.ToString();
        }

        /// <summary>
        /// Format a match string in a regexpr element
        /// </summary>
        /// <param name="outputWriter">The xml output writer</param>
        /// <param name="regExprValue">The match value</param>
        private void WriteRegExprElement(XmlWriter outputWriter, string regExprValue)
        {            
            outputWriter.WriteStartElement("RegExpr", O_CODEVICE_SCHEMA);
            outputWriter.WriteAttributeString("match", regExprValue);
            outputWriter.WriteEndElement();            
        }

        /// <summary>
        /// Get the protocol ID
        /// </summary>
        public string GetManagedProtocolId()
        {
            return protocolId;
        }

        /// <summary>
        /// Convert PS3 communication request to FDT communication request
        /// </summary>
		/// <param name="ps3ComRequest">XML file reader on the PS3 connect request</param>
        /// <returns>A string that represents the FDT communication request</returns>
        public string ToFdtConnectionRequest(XmlReader ps3ComRequest)
        {
            string schemaPath = Path.Combine(filesManager.DataFolderAbsolutePath, @"./data/Schemas/DtmFmk/Interface_DD_TL/DDTechnoInt/Services/External/Comm/5acf9421-8950-4d76-845d-0dba019a4944/CANConnectRequest.xsd");
			// The schema is attached only when the data folder sits on disk, because the path
			// cannot be opened inside a zipped folder.
			if (!filesManager.DataFolderZipped && ps3ComRequest.Settings != null)
            {
                ps3ComRequest.Settings.Schemas.Add(null, schemaPath);
            }
            // If the reader is already on the request element, it is used as is. Otherwise it
            // moves forward to the first one.
            if (ps3ComRequest.Name != "CANConnectRequest")
            {
                ps3ComRequest.ReadToFollowing("CANConnectRequest");
            }

            //Serialize result
            StringBuilder sBuilder = new StringBuilder();
            using (XmlWriter fdtWriter = Writing.CreateXmlWriter(true, true, sBuilder))
            {
                //Setting root element for com request file
                Writing.StartBuffer(fdtWriter, FDT_ROOT_ELT, O_COCOM_SCHEMA, dataTypeSchemaNS);
                fdtWriter.WriteStartElement("ConnectRequest");
                // nodeID is required. The SDO and emergency identifiers are copied only when
                // present.
                Writing.CopyAnAttribute(ps3ComRequest, fdtWriter, "nodeID", "nodeID");
                Writing.CopyAnAttributeIfExists(ps3ComRequest, fdtWriter, "sdoTransmitId", "sdoTransmitId");
                Writing.CopyAnAttributeIfExists(ps3ComRequest, fdtWriter, "sdoReceiveId", "sdoReceiveId");
                Writing.CopyAnAttributeIfExists(ps3ComRequest, fdtWriter, "emcyCANId", "emcyCANId");
                //End of root element
                Writing.CloseBuffer(fdtWriter);
            }
            return sBuilder.ToString();
        }

        /// <summary>
        /// Convert FDT communication request to PS3 communication request
        /// </summary>
		/// <param name="fdtComResponse">XML file reader on the FDT connection response</param>
        /// <returns>A string that represents the PS3 communication request</returns>
        public string ToPs3ConnectionResponse(XmlReader fdtComResponse)
        {
            //If no connect request return an empty string
            if (!fdtComResponse.ReadToFollowing("ConnectResponse"))
            {
                return "";
            }

            //Recovering from device the communication reference
            string commReference = fdtComResponse.GetAttribute("communicationReference");

            StringBuilder sBuilder = new StringBuilder();
            XmlWriter ps3ConnectResponseWriter = TechnologicalKernel.Shared.CommonTools.CreateXmlWriter(true, sBuilder);
			
			//Start document
            ps3ConnectResponseWriter.WriteStartElement("CANConnectResponse");

			//Writing what is necessary in PS3 file format
            ps3ConnectResponseWriter.WriteAttributeString("communicationReference", commReference);
			
			ps3ConnectResponseWriter.WriteEndElement();

            ps3ConnectResponseWriter.Flush();
			// Close flushes into sBuilder. The string must be read only after this point.
			ps3ConnectResponseWriter.Close();

            return sBuilder.ToString();
        }

        /// <summary>
        /// Convert PS3 communcation request to FDT communication request
		/// </summary>
		/// <param name="ps3ComRequest">PS3 request to convert</param>
        /// <returns>A string that represents the FDT communication request</returns>
        public string ToFdtTransactionRequest(XmlReader ps3ComRequest)
        {
			bool forward = true;
            // This skips the declaration, whitespace and comments until the reader is on a start
            // element. If the input ends first, Name is empty and the lookup below throws.
            while (!ps3ComRequest.IsStartElement() && forward)
			{
				forward = ps3ComRequest.Read();
			}

			string type = ps3ComRequest.Name;
			// The element name selects the converter; a name missing from the table throws
			// KeyNotFoundException instead of returning an empty string.
			return this.transactionConvertors[type](ps3ComRequest);
        }

        /// <summary>
        /// Convert FDT communication reply to PS3 communication reply
		/// </summary>
		/// <param name="fdtComRequest">FDT request to convert</param>
        /// <returns>A string that represents the PS3 communication reply</returns>
        public string ToPs3TransactionResponse(XmlReader fdtComRequest)
        {
            bool forward = true;
			// The FDT response arrives wrapped in a root element. ReadStartElement consumes that
			// root so the loop below stops on the response element itself and not on the wrapper.
			fdtComRequest.ReadStartElement();
			while (!fdtComRequest.IsStartElement() && forward)
			{
				forward = fdtComRequest.Read();
			}

			string type = fdtComRequest.Name;
			return this.transactionConvertors[type](fdtComRequest);
        }

        /// <summary>
        /// Convert PS3 communication end request to FDT communication end request
		/// </summary>
		/// <param name="ps3DisconnectRequest">PS3 request to convert</param>
        /// <returns>A string that represents the FDT communication end request</returns>
        public string ToFdtDisconnectionRequest(XmlReader ps3DisconnectRequest)
        {
            //Setting path for the archived file of schema for TSL messages
            string digitalXMLSchemaforTSL = Path.Combine(filesManager.DataFolderAbsolutePath, @"./data/Schemas/DtmFmk/Interface_DD_TL/DDTechnoInt/Services/External/Comm/5acf9421-8950-4d76-845d-0dba019a4944/CANDisconnectRequest.xsd");
            // Same rule as for the connect request: the schema is attached only for a data folder
            // that is not zipped.
            if (!filesManager.DataFolderZipped && ps3DisconnectRequest.Settings != null)
            {
                ps3DisconnectRequest.Settings.Schemas.Add(null, digitalXMLSchemaforTSL);
            }
            if (ps3DisconnectRequest.Name != "CANDisconnectRequest")
            {
                ps3DisconnectRequest.ReadToFollowing("CANDisconnectRequest");
            }

            string commReference = ps3DisconnectRequest.GetAttribute("communicationReference");

            StringBuilder sBuilder = new StringBuilder();
            using (XmlWriter fdtWriter = Writing.CreateXmlWriter(true, true, sBuilder))
            {
                //Setting content of the buffer
                Writing.StartBuffer(fdtWriter, FDT_ROOT_ELT, O_COCOM_SCHEMA, dataTypeSchemaNS);
                fdtWriter.WriteStartElement("DisconnectRequest");
                fdtWriter.WriteAttributeString("communicationReference", commReference);
                fdtWriter.WriteEndElement();
                //Closing all elements
                Writing.CloseBuffer(fdtWriter);
            }

            return sBuilder.ToString();
        }

        /// <summary>
        /// Convert FDT communication end response to PS3 communication end response
		/// </summary>
		/// <param name="fdtComResponse">FDT communication disconnect response to convert</param>
        /// <returns>A string that represents the PS3 communication end response</returns>
        public string ToPs3DisconnectionResponse(XmlReader fdtComResponse)
        {
            if (fdtComResponse.Name != "DisconnectResponse")
            {
                // If no DisconnectResponse exists, GetAttribute returns null and the attribute is
                // written empty.
                fdtComResponse.ReadToFollowing("DisconnectResponse");
            }
            string commReference = fdtComResponse.GetAttribute("communicationReference");

            StringBuilder sBuilder = new StringBuilder();

            using (XmlWriter fdtWriter = Writing.CreateXmlWriter(true, true, sBuilder))
            {
                fdtWriter.WriteStartElement("CANDisconnectResponse");
                fdtWriter.WriteAttributeString("communicationReference", commReference);
                fdtWriter.WriteEndElement();
                fdtWriter.Flush();
                fdtWriter.Close();
            }

            return sBuilder.ToString();
        }

		/// <summary>
		/// Convert PS3 abort request to FDT abort request
		/// </summary>
		/// <param name="ps3Request">A ps3 schema to convert to a FDT schema.</param>
		public string ToAbortRequest(XmlReader ps3Request)
		{
			if (ps3Request.Name != "CANAbortRequest")
            {
                ps3Request.ReadToFollowing("CANAbortRequest");
            }

            //Serialize result
            StringBuilder sBuilder = new StringBuilder();
            using (XmlWriter fdtWriter = Writing.CreateXmlWriter(true, true, sBuilder))
            {
                //Setting root element for com request file
                Writing.StartBuffer(fdtWriter, "Abort", O_COCOM_SCHEMA);
                TechnologicalKernel.Shared.CommonTools.CopyAnAttribute(ps3Request, fdtWriter, "communicationReference", "communicationReference");
                fdtWriter.Flush();
                fdtWriter.Close();
            }
            return sBuilder.ToString();
		}

		private string ToSdoDownloadReq(XmlReader ps3Request)
		{
			if (ps3Request.Name != "CANSDODownloadRequest")
			{
				ps3Request.ReadToFollowing("CANSDODownloadRequest");
			}

			StringBuilder sBuilder = new StringBuilder();
			using (XmlWriter fdtWriter = Writing.CreateXmlWriter(true, true, sBuilder))
			{
				Writing.StartBuffer(fdtWriter, FDT_ROOT_ELT, O_COCOM_SCHEMA, dataTypeSchemaNS);
				fdtWriter.WriteStartElement("SDODownloadRequest");

				// mandatory attributes for PS32 CAN sdo request
				Writing.CopyAnAttribute(ps3Request, fdtWriter, "communicationReference", "communicationReference");
				Writing.CopyAnAttribute(ps3Request, fdtWriter, "index", "index");

				Writing.CopyAnAttributeIfExists(ps3Request, fdtWriter, "subIndex", "subIndex");
				Writing.CopyAnAttributeIfExists(ps3Request, fdtWriter, "transferType", "transferType");

				fdtWriter.WriteStartElement("CommunicationData", _NS_FDT_DATATYPES_SCHEMA);
				// All request attributes must be copied before this call, because it moves the
				// reader off the request element onto the data child.
				ps3Request.ReadToFollowing("fdtCommunicationData");
				Writing.CopyAnAttribute(ps3Request, fdtWriter, "byteArray", "byteArray");
				fdtWriter.WriteEndElement();

				fdtWriter.WriteEndElement();
				TechnologicalKernel.Shared.CommonTools.CloseBuffer(fdtWriter);
			}

			return sBuilder.ToString();
		}

		private string ToSdoDownloadRes(XmlReader fdtResponse)
		{
			if (fdtResponse.Name != "SDODownloadResponse")
			{
				fdtResponse.ReadToFollowing("SDODownloadResponse");
			}

			StringBuilder sBuilder = new StringBuilder();
			using (XmlWriter fdtWriter = Writing.CreateXmlWriter(true, true, sBuilder))
			{
				// The reply root takes no namespace, matching the PS3 side of the format.
				Writing.StartBuffer(fdtWriter, "CANSDODownloadResponse", null);
				Writing.CopyAnAttribute(fdtResponse, fdtWriter, "communicationReference", "communicationReference");
				Writing.CloseBuffer(fdtWriter);
			}

			return sBuilder.ToString();
		}

		private string ToSdoUploadReq(XmlReader ps3Request)
		{
			if (ps3Request.Name != "CANSDOUploadRequest")
			{
				ps3Request.ReadToFollowing("CANSDOUploadRequest");
			}

			StringBuilder sBuilder = new StringBuilder();
			using (XmlWriter fdtWriter = Writing.CreateXmlWriter(true, true, sBuilder))
			{
				Writing.StartBuffer(fdtWriter, FDT_ROOT_ELT, O_COCOM_SCHEMA, dataTypeSchemaNS);
				fdtWriter.WriteStartElement("SDOUploadRequest");
				Writing.CopyAnAttribute(ps3Request, fdtWriter, "communicationReference", "communicationReference");
				Writing.CopyAnAttribute(ps3Request, fdtWriter, "index", "index");
				Writing.CopyAnAttributeIfExists(ps3Request, fdtWriter, "subIndex", "subIndex");
				Writing.CopyAnAttributeIfExists(ps3Request, fdtWriter, "transferType", "transferType");
				fdtWriter.WriteEndElement();
				TechnologicalKernel.Shared.CommonTools.CloseBuffer(fdtWriter);
			}

			return sBuilder.ToString();
		}

		private string ToSdoUploadRes(XmlReader fdtResponse)
		{
			if (fdtResponse.Name != "SDOUploadResponse")
			{
				fdtResponse.ReadToFollowing("SDOUploadResponse");
			}

			StringBuilder sBuilder = new StringBuilder();
			using (XmlWriter fdtWriter = Writing.CreateXmlWriter(true, true, sBuilder))
			{
				Writing.StartBuffer(fdtWriter, "CANSDOUploadResponse", null);
				Writing.CopyAnAttribute(fdtResponse, fdtWriter, "communicationReference", "communicationReference");
				// The name is matched as written, prefix included, so the response must use the
				// fdt prefix for CommunicationData.
				fdtResponse.ReadToFollowing("fdt:CommunicationData");
				// The PS3 side uses the unprefixed name fdtCommunicationData for the same byte
				// array.
				fdtWriter.WriteStartElement("fdtCommunicationData");
				Writing.CopyAnAttribute(fdtResponse, fdtWriter, "byteArray", "byteArray");
				fdtWriter.WriteEndElement();
				Writing.CloseBuffer(fdtWriter);
			}

			return sBuilder.ToString();
		}
        
        /// <summary>
		/// Create information about a connected device on CANopen network.
		/// </summary>
		/// <param name="outputWriter">The created information in FDT format will be write here</param>
		/// <param name="ps3Information">The information given by PS3 in its format</param>
        public void AppendConnectionInfo(XmlWriter outputWriter, XmlReader ps3Information)
        {
            //PS3 express eds files on protocol connection
            this.protocol.GetCurrentEds();

            outputWriter.WriteStartElement("BusInformation");
            outputWriter.WriteAttributeString("busCategory", _NS_FDT_DATATYPES_SCHEMA, protocolId);
            outputWriter.WriteStartElement("SlaveAddress");

            //In case of PS3, it's always 0 for Node id in BusInformation.
            outputWriter.WriteAttributeString("slaveAddress", "0");
            outputWriter.WriteEndElement(); //End of SlaveAddress
            outputWriter.WriteStartElement("UserDefinedBus");

            // Declares the cop prefix on UserDefinedBus so that the nested CANopen parameter
            // elements use it.
            outputWriter.WriteAttributeString(XMLNS_ATT, O_CANOPEN_PARAM_PREFIX, null, O_CANOPEN_PARAM_SCHEMA);
            outputWriter.WriteStartElement("DeviceList", O_CANOPEN_PARAM_SCHEMA);

            // Network management must be written before the Device element. It sets lastNodeId
            // from the connection info, and the EDS default values read later, such as COB-IDs,
            // are resolved against that node id.
            this.AppendNetworkManagement(outputWriter, ps3Information, this.protocol.GetCurrentEds());

            this.AppendDeviceElement(outputWriter, this.protocol.GetCurrentEds());

            outputWriter.WriteEndElement(); //End of list of devices
            outputWriter.WriteEndElement(); //End of UserDefinedBus node
            outputWriter.WriteEndElement(); //End of BusInformation                             
        }

        #region ConnectInformation Serialization
        /// <summary>
        /// Write the Device node (related to CANopen PS3 concept).
        /// </summary>
        /// <param name="outputWriter">The created information in FDT format will be write here</param>
        /// <param name="edsFile">EDS data used to create the node</param>
        private void AppendDeviceElement(XmlWriter outputWriter, EDSFile edsFile)
        {
            outputWriter.WriteStartElement("Device", O_CANOPEN_PARAM_SCHEMA);

            this.WriteParameterList(outputWriter, edsFile);

            this.WriteMappingList(outputWriter, edsFile);

            this.WriteDeviceParamList(outputWriter, edsFile);

            outputWriter.WriteEndElement(); //End of Device node
        }

        /// <summary>
        /// Write PDO parameter node (related to CANopen PS3 concept).
        /// </summary>
        /// <param name="outputWriter">The created information in FDT format will be write here</param>
        /// <param name="edsFile">EDS data used to create the node</param>
        private void WriteParameterList(XmlWriter outputWriter, EDSFile edsFile)
        {
            bool firstBlocOpen = false;
            // Receive PDO parameters (0x1400-0x15FF) are written before transmit ones. The shared
            // flag makes both ranges go into a single PDOParameterList, which is opened only if at
            // least one entry exists.
            foreach (KeyValuePair<uint, EDS.CANIndex> caNObj in edsFile.ObjectsDictionary)
            {
                if (caNObj.Key >= 0x1400 && caNObj.Key <= 0x15FF)
                {
                    if (!firstBlocOpen)
                    {
                        outputWriter.WriteStartElement("PDOParameterList", O_CANOPEN_PARAM_SCHEMA);
                        firstBlocOpen = true;
                    }
                    this.WritePDOParameterNode(outputWriter, caNObj.Value);
                }
            }

            foreach (KeyValuePair<uint, EDS.CANIndex> caNObj in edsFile.ObjectsDictionary)
            {
                if (caNObj.Key >= 0x1800 && caNObj.Key <= 0x19FF)
                {
                    if (!firstBlocOpen)
                    {
                        outputWriter.WriteStartElement("PDOParameterList", O_CANOPEN_PARAM_SCHEMA);
                        firstBlocOpen = true;
                    }
                    this.WritePDOParameterNode(outputWriter, caNObj.Value);
                }
            }

            // The list element is closed only when it was opened, so an EDS without PDO parameters
            // produces no empty list.
            if (firstBlocOpen)
            {
                outputWriter.WriteEndElement();
            }
        }

        /// <summary>
        /// Create a PDO parameter node (related to CANopen PS3 concept).
        /// </summary>
        /// <param name="outputWriter">The created information in FDT format will be write here</param>
        /// <param name="pdoParameter">CAN object used to write the node</param>
        private void WritePDOParameterNode(XmlWriter outputWriter, EDS.CANIndex pdoParameter)
        {
            outputWriter.WriteStartElement("PDOParameter", O_CANOPEN_PARAM_SCHEMA);
            string objName = pdoParameter.GetAttribute("ParameterName", this.lastNodeId);
            outputWriter.WriteAttributeString("index", pdoParameter.Index.ToString());
            outputWriter.WriteAttributeString("name", objName);

            // Sub-index 1 of a PDO communication parameter holds the COB-ID. The out flag tells
            // whether its default value was computed from the node id.
            EDS.CANobject cANobject = pdoParameter.GetCANobject(1);
            bool dependsOnNodeId = false;
            string cobIdDefaultValue = cANobject.GetAttribute("DefaultValue", this.lastNodeId, out dependsOnNodeId);

            //Create COB-Id node
            outputWriter.WriteStartElement("COBId", O_CANOPEN_PARAM_SCHEMA);
            outputWriter.WriteAttributeString("dependsOnNodeId", CANopenConvertor.ToFdtBooleanString(dependsOnNodeId));
            outputWriter.WriteStartElement("DataObject", O_CANOPEN_PARAM_SCHEMA);
            // The resolved default must be a decimal string that fits in 32 bits, otherwise Parse
            // throws.
            uint cobIdValue = UInt32.Parse(cobIdDefaultValue);
            outputWriter.WriteAttributeString("value", cobIdValue.ToString());
            outputWriter.WriteAttributeString("minValue", UInt32.MinValue.ToString());
            outputWriter.WriteAttributeString("maxValue", UInt32.MaxValue.ToString());
            outputWriter.WriteEndElement(); //End of DataObject
            outputWriter.WriteEndElement(); //End of COBId

            //Create TransmissionType node
            outputWriter.WriteStartElement("TransmissionType", O_CANOPEN_PARAM_SCHEMA);
            // Sub-index 2 holds the transmission type, written below with the byte range 0 to 255.
            string TransmissionTypedefaultValue = pdoParameter.GetCANobject(2).GetAttribute("DefaultValue", this.lastNodeId);
            outputWriter.WriteStartElement("DataObject", O_CANOPEN_PARAM_SCHEMA);
            uint transmissionTypeVal = UInt32.Parse(TransmissionTypedefaultValue);
            outputWriter.WriteAttributeString("value", transmissionTypeVal.ToString());
            outputWriter.WriteAttributeString("minValue", byte.MinValue.ToString());
            outputWriter.WriteAttributeString("maxValue", byte.MaxValue.ToString());
            outputWriter.WriteEndElement(); //End of DataObject
            outputWriter.WriteEndElement(); //End of TransmissionType

            outputWriter.WriteEndElement(); //End of PDOParameter
        }

        /// <summary>
        /// Write mapping list for all PDO mapping node (related to CANopen PS3 concept).
        /// </summary>
        /// <param name="outputWriter">The created information in FDT format will be write here</param>
        /// <param name="edsFile">EDS data used to create the node</param>
        private void WriteMappingList(XmlWriter outputWriter, EDSFile edsFile)
        {
            bool firstBlocOpen = false;
            // Receive mappings (0x1600-0x17FF) come first, then transmit mappings (0x1A00-0x1BFF),
            // all inside one PDOMappingList that is opened on the first match only.
            foreach (KeyValuePair<uint, EDS.CANIndex> caNObj in edsFile.ObjectsDictionary)
            {
                if (caNObj.Key >= 0x1600 && caNObj.Key <= 0x17FF)
                {
                    if (!firstBlocOpen)
                    {
                        outputWriter.WriteStartElement("PDOMappingList", O_CANOPEN_PARAM_SCHEMA);
                        firstBlocOpen = true;
                    }
                    this.WritePDOMapping(outputWriter, caNObj.Value, edsFile);
                }
            }

            foreach (KeyValuePair<uint, EDS.CANIndex> caNObj in edsFile.ObjectsDictionary)
            {
                if (caNObj.Key >= 0x1A00 && caNObj.Key <= 0x1BFF)
                {
                    if (!firstBlocOpen)
                    {
                        outputWriter.WriteStartElement("PDOMappingList", O_CANOPEN_PARAM_SCHEMA);
                        firstBlocOpen = true;
                    }
                    this.WritePDOMapping(outputWriter, caNObj.Value, edsFile);
                }
            }

            if (firstBlocOpen)
            {
                outputWriter.WriteEndElement();
            }
        }

        /// <summary>
        /// Create a PDO mapping node (related to CANopen PS3 concept).
        /// </summary>
        /// <param name="outputWriter">The created information in FDT format will be write here</param>
        /// <param name="pdoMappingParameter">CAN object used to write the node</param>
        /// <param name="edsFile">Contains data in case of mapping of a Device Parameter</param>
        private void WritePDOMapping(XmlWriter outputWriter, EDS.CANIndex pdoMappingParameter, EDSFile edsFile)
        {
            //Contains the number of mapped object
            EDS.CANobject objetNumber = pdoMappingParameter.GetCANobject(0);

            //Open the mapping node iif the number of mapped obj is not equal to 0.
            bool firstBlocOpen = false;
            string mappedObjNumber = objetNumber.GetAttribute("DefaultValue", this.lastNodeId);

            // A null or empty count at sub-index 0 writes no PDOMapping node, and a count of 0
            // writes none either.
            if (!string.IsNullOrEmpty(mappedObjNumber))
            {
                uint nbObjMap = UInt32.Parse(mappedObjNumber);
                if (nbObjMap != 0)
                {
                    outputWriter.WriteStartElement("PDOMapping", O_CANOPEN_PARAM_SCHEMA);
                    outputWriter.WriteAttributeString("index", pdoMappingParameter.Index.ToString());

                    //Write iif data exist
                    outputWriter.WriteAttributeString("pdoMappingValueSubIndex0", nbObjMap.ToString());
                    firstBlocOpen = true;

                    uint cptObj = 1;

                    //Create each MappingEntry node
                    while (nbObjMap >= cptObj)
                    {
                        EDSParser.EDS.CANobject actualMapping = pdoMappingParameter.GetCANobject(cptObj);
                        string objName = actualMapping.GetAttribute("ParameterName", this.lastNodeId);
                        uint objValue = UInt32.Parse(actualMapping.GetAttribute("DefaultValue", this.lastNodeId));

                        outputWriter.WriteStartElement("MappingEntry", O_CANOPEN_PARAM_SCHEMA);
                        outputWriter.WriteAttributeString("applicationObject", objValue.ToString());
                        outputWriter.WriteAttributeString("name", objName);

                        //Value in EDS for mapping entry is composed from first byte to last byte
                        //Last byte ::  index (2 byte) | sub-index (1 byte) | nb of bits (1 byte)
                        //This filter mask is used to extract index and sub index for struct EDS.CANIndex in EDSFile
                        uint indexVal = (objValue & 0xFFFF0000) >> 16;
                        uint subIndex = (objValue & 0x0000FF00) >> 8;

                        // The mapped object must exist in the EDS, because the result is used
                        // without a null check.
                        List<string> chanLinked = edsFile.GetCANobject(indexVal, subIndex).GetLinkedProcessChannels();
                        // ChannelReferences is written only when the mapped object is linked to at
                        // least one process channel.
                        if (chanLinked.Count != 0)
                        {
                            //Writing channel reference
                            outputWriter.WriteStartElement("ChannelReferences", _NS_FDT_DATATYPES_SCHEMA);

                            foreach (string linkedChannelKey in chanLinked)
                            {
                                outputWriter.WriteStartElement("ChannelReference", _NS_FDT_DATATYPES_SCHEMA);
                                outputWriter.WriteAttributeString("idref", linkedChannelKey);
                                outputWriter.WriteEndElement();
                            }

                            outputWriter.WriteEndElement();
                        }   
                        outputWriter.WriteEndElement();
                        cptObj++;
                    }
                    outputWriter.WriteEndElement();
                }
            }     
        }

        /// <summary>
        /// Write device param node (related to CANopen PS3 concept).
        /// Iterate on eds file parameter, if we can find somes, write the corresponding node.
        /// </summary>
        /// <param name="outputWriter">The created information in FDT format will be write here</param>
        /// <param name="edsFile">EDS data used to create the node</param>
        private void WriteDeviceParamList(XmlWriter outputWriter, EDSFile edsFile)
        {
            //As we need to write computed value (like for cob id values) in list device parameter node, we do not have 
            //any choice but to iterate on all known index (and sub index). The standard didn't define whereabouts of 
            //application object but this implementation assumes they are from index 0x1BFF on, and defines this board. 
            //If application object is not described on EDS, no node will be created for this internal parameter.

            Dictionary<EDSParser.EDS.CANobject, int> deviceValueToWrite = new Dictionary<EDSParser.EDS.CANobject, int>();
            bool firstBlocOpen = false;

            //Iterate on app objects (definition by device profile)
            foreach (KeyValuePair<uint, EDS.CANIndex> caNObj in edsFile.ObjectsDictionary)
            {
                // The comparison is inclusive, so index 0x1BFF itself, the last transmit PDO
                // mapping index, is also treated as an application object.
                if (caNObj.Key >= 0x1BFF)
                {
                    // Now, iterate on sub index index
                    foreach (KeyValuePair<uint, EDS.CANobject> subIndex in caNObj.Value)
                    {
                        string value = subIndex.Value.GetAttribute("DefaultValue", this.lastNodeId);
                        // Sub-indices without a default value are left out, so they never appear
                        // in the DeviceParamList.
                        if (value != null)
                        {
                            //Only the object is needed here, its default value is not used.
                            deviceValueToWrite.Add(subIndex.Value, 0);
                        }
                    }
                }
            }

            if (deviceValueToWrite.Count != 0)
            {
                // Only the keys are passed. The values collected above serve only to decide which
                // objects to ask for.
                string standardParams = this.protocol.GetParametersValues(deviceValueToWrite.Keys);

                if (!string.IsNullOrEmpty(standardParams))
                {
                    //Create and write devices parameters
                    using (XmlReader reader = Reading.CreateXmlReader(standardParams, true, true, true))
                    {
                        outputWriter.WriteStartElement("DeviceParamList", O_CANOPEN_PARAM_SCHEMA);

                        // Each Param element from the returned values becomes one DeviceParam. Its
                        // "value" attribute is renamed to "deviceParamValue".
                        while (reader.ReadToFollowing("Param"))
                        {
                            outputWriter.WriteStartElement("DeviceParam", O_CANOPEN_PARAM_SCHEMA);
                            Writing.CopyAnAttribute(reader, outputWriter, "index", "index");
                            Writing.CopyAnAttribute(reader, outputWriter, "subIndex", "subIndex");
                            Writing.CopyAnAttribute(reader, outputWriter, "value", "deviceParamValue");
                            outputWriter.WriteEndElement();
                        }
                    }
                    // This closes DeviceParamList, which is opened only when the returned string
                    // is not empty.
                    outputWriter.WriteEndElement();
                }
            }
        }
        #endregion

        /// <summary>
        /// Return if the current device can supports process channel
        /// </summary>
        /// <returns>If the device can supports process channels, return true. Else, return false.</returns>
        public bool SupportsProcessChannel()
        {
			bool supports = false;
			this.ParseProcessChannel();
			// processChannels is assigned just above, so support is decided only by the channel
			// count.
			if (this.processChannels != null)
			{
				int channelCount = this.processChannels.Count;
				supports = channelCount > 0;
			}
			return supports;
        }

		private void ParseProcessChannel()
		{
			EDSFile currentEDS = this.protocol.GetCurrentEds();
			this.processChannels = new Dictionary<string,string>();
			EDSParser.EDSParser edsParser = new EDSParser.EDSParser();
			// Fills processChannels with channel id to class type pairs. The result depends on
			// lastNodeId at call time.
			edsParser.GenerateProcessChannels(currentEDS, this.processChannels, this.lastNodeId);
			this.parsed = true;
		}

		public string GetBasicChannelParameter(string channelId)
		{
			// The channel tag is the channel id followed by "_TAG". For example, id "C1" gives tag
			// "C1_TAG".
			return string.Format(@"<?xml version='1.0'?><FDT xmlns='x-schema:FDTBasicChannelParameterSchema.xml' xmlns:fdt='x-schema:FDTDataTypesSchema.xml'><FDTChannelType><fdt:VersionInformation name='' /></FDTChannelType><FDTBasicChannel fdt:tag='{0}_TAG' fdt:id='{0}' /></FDT>", channelId);
		}

		public void AppendChannelReference(XmlWriter writer)
		{
			// SupportsProcessChannel sets parsed, so a call made right after it reuses those
			// channels instead of building them again.
			if (!this.parsed)
			{
				EDSFile currentEDS = this.protocol.GetCurrentEds();
				this.processChannels = new Dictionary<string,string>();
				EDSParser.EDSParser edsParser = new EDSParser.EDSParser();
				edsParser.GenerateProcessChannels(currentEDS, this.processChannels, this.lastNodeId);
			}
			if (this.processChannels.Count > 0)
			{
				string id;
				foreach (string i in this.processChannels.Keys)
				{
					id = i;
					writer.WriteStartElement("ChannelReference",_NS_FDT_DATATYPES_SCHEMA);
					writer.WriteAttributeString("idref",id);
					writer.WriteStartElement("ChannelInformation",_NS_FDT_DATATYPES_SCHEMA);
					writer.WriteStartElement("BusCategories",_NS_FDT_DATATYPES_SCHEMA);
					writer.WriteStartElement("BusCategory",_NS_FDT_DATATYPES_SCHEMA);
					writer.WriteAttributeString("busCategory",protocolId);
					writer.WriteEndElement();
					writer.WriteEndElement();
					writer.WriteStartElement("ChannelModes",_NS_FDT_DATATYPES_SCHEMA);
					writer.WriteStartElement("ChannelMode",_NS_FDT_DATATYPES_SCHEMA);
					writer.WriteAttributeString("channelMode","processValue");
					writer.WriteEndElement();
					writer.WriteEndElement();
					writer.WriteEndElement();
					writer.WriteEndElement();
				}
			}
			// The flag is reset, so the next call builds the channels again from the current EDS
			// and node id.
			parsed = false;
		}

		public Dictionary<string, string> GetChannels()
		{
			// This returns the dictionary itself, which stays null until channels have been
			// generated once.
			return this.processChannels;
		}

        /// <summary>
        /// Write the given xml subtree related to network management section of sent file.
        /// </summary>
        /// <param name="outputWriter">The created information in FDT format will be write here</param>
        /// <param name="ps3Information">The information given by PS3 in its format</param>
        /// <param name="currentEDS">EDS data used to create the node</param>
        private void AppendNetworkManagement(XmlWriter outputWriter, XmlReader ps3Information, EDSFile currentEDS)
        {
            //Extract CAN Configuration nodes
            ps3Information.Read();
            string canNodeID = ps3Information.GetAttribute("nodeId");
            // Parse throws if nodeId is missing or not decimal. The stored value is used by every
            // later EDS lookup, process channel generation included, until the next connection.
            this.lastNodeId = UInt32.Parse(canNodeID);
            outputWriter.WriteStartElement("NetworkManagement", O_CANOPEN_PARAM_SCHEMA);
            outputWriter.WriteAttributeString("canNodeID", canNodeID);
            outputWriter.WriteAttributeString("lssSupported", CANopenConvertor.ToFdtBooleanString(currentEDS.ProductReference.LssSupported));
            outputWriter.WriteAttributeString("groupMessaging", CANopenConvertor.ToFdtBooleanString(currentEDS.ProductReference.GroupMessaging));
            outputWriter.WriteAttributeString("dynamicChannels", CANopenConvertor.ToFdtBooleanString(currentEDS.ProductReference.DynamicChannelsSupported));
            outputWriter.WriteAttributeString("selfStartingDevice", CANopenConvertor.ToFdtBooleanString(currentEDS.ProductReference.SimpleBootUpMaster));
            outputWriter.WriteAttributeString("bootUpSlave", CANopenConvertor.ToFdtBooleanString(currentEDS.ProductReference.SimpleBootUpSlave));

            //Constant value
            outputWriter.WriteAttributeString("sdoRequestingDevice", "0");

            outputWriter.WriteStartElement("SupportedBaudRates", O_CANOPEN_PARAM_SCHEMA);

            List<uint> baudRateFromEds = currentEDS.ProductReference.SupportedBaudrates;

            //Write optionnal baud rates nodes
            foreach (uint baudRateValue in baudRateFromEds)
            {
                outputWriter.WriteStartElement("BaudRate", O_CANOPEN_PARAM_SCHEMA);
                // Baud rates are written with a "Kbps" suffix. For example, 500 becomes "500Kbps".
                outputWriter.WriteAttributeString("baudRateValue", baudRateValue.ToString() + "Kbps");
                outputWriter.WriteEndElement();
            }
            outputWriter.WriteEndElement(); //End of Supported Bauds rate
            outputWriter.WriteEndElement(); //End of Network Management
        }
     
        /// <summary>
		/// Extract information to save in the FDT project file.
		/// </summary>
		/// <param name="fdtConnectionInfo">The XML values writer where the extracted informations from the XML reader will be wrotten.</param>
		/// <returns>A string that represents the content of the connection writer.</returns>
        public string ToPs3ConnectionInfo(XmlReader fdtConnectionInfo)
		{
            fdtConnectionInfo.Read();    
			// The lookup is namespace-qualified, so NetworkManagement must sit in the CANopen
			// parameter schema namespace.
			fdtConnectionInfo.ReadToFollowing("NetworkManagement", O_CANOPEN_PARAM_SCHEMA);
            StringBuilder sBuilder = new StringBuilder();

			XmlWriter ps3StorageFormat = TechnologicalKernel.Shared.CommonTools.CreateXmlWriter(true, sBuilder);
			TechnologicalKernel.Shared.CommonTools.StartBuffer(ps3StorageFormat, "CANConnectionInfo", null);
			ps3StorageFormat.WriteAttributeString("protocolId", protocolId);
			// canNodeID on the FDT side is stored as nodeId, the name AppendNetworkManagement
			// reads back.
			Writing.CopyAnAttribute(fdtConnectionInfo, ps3StorageFormat, "canNodeID", "nodeId");
            
			//Write parameter values on node.
			bool found = fdtConnectionInfo.ReadToFollowing("DeviceParamList", O_CANOPEN_PARAM_SCHEMA);
			// The Parameters element is always written, empty when no DeviceParamList exists.
			ps3StorageFormat.WriteStartElement("Parameters");
            if (found)
            {
                while (fdtConnectionInfo.ReadToFollowing("DeviceParam", O_CANOPEN_PARAM_SCHEMA))
                {
                    ps3StorageFormat.WriteStartElement("Param");
                    Writing.CopyAnAttribute(fdtConnectionInfo, ps3StorageFormat, "index", "index");
                    Writing.CopyAnAttribute(fdtConnectionInfo, ps3StorageFormat, "subIndex", "subIndex");
                    // deviceParamValue is renamed back to "value", reversing the renaming done in
                    // WriteDeviceParamList.
                    Writing.CopyAnAttribute(fdtConnectionInfo, ps3StorageFormat, "deviceParamValue", "value");
                    ps3StorageFormat.WriteEndElement();
                }
            }
            ps3StorageFormat.WriteEndElement();
			TechnologicalKernel.Shared.CommonTools.CloseBuffer(ps3StorageFormat);
            return sBuilder.ToString();
        }

        /// <summary>
        /// Treat protocol specific data at connection
        /// </summary>
        /// <param name="fdtConnectionInfo">The extracted data by TL are given here</param>
        public void PassProtocolSpecificInfoToDtm(XmlReader fdtConnectionInfo)
        {
        }

        /// <summary>
        /// Convert a boolean value to its fdt 0/1 boolean literal representation
        /// </summary>
        /// <param name="boolValue">Boolean value to convert</param>
        /// <returns>1 if boolValue is true, else 0</returns>
        public static string ToFdtBooleanString(bool boolValue)
        {
            // FDT booleans are the literals "0" and "1", not "false" and "true".
            string fdtStringBoolean = "0";
            if (boolValue)
            {
                fdtStringBoolean = "1";
            }
            return fdtStringBoolean;
        }
        
    }
}
