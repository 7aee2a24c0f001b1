/*
 * Reads identification and communication data from a drive's first option board through the
 * protocols manager's "ReadObjects" and "ReadParamsNonCons" services, and writes it into topology
 * parameters through two identification parameter handlers. UpdateOptionBoardInformation decodes
 * the board object, stores the card type in _O1ctType and pushes version, serial number, checksum
 * and MLF value. UpdateCommunicationData depends on that stored type to choose the protocol name
 * and whether the board IP address is added, so it should run afterwards. A separate path compares
 * the address configured in the drive's RAM parameters with the address in the frame connection
 * settings and, after a user dialog, writes the configured address back. The public and internal
 * entry points catch every exception and return their default result.
 */
#region

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;
using ArchitectureLayer.Architecture;
using ATVK2SystemServices.IdentificationParameterHandler;
using ATVK2SystemServices.ServiceHelper;
using CommonDtmShared.Common;
using RENLAVO.SysDev.Architecture;
using DriveTransportServices.DriveTransportTypes;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using Tools.Xml;

#endregion

namespace ATVK2SystemServices
{
    /// <summary>
    ///     class for Option Board DataHandling
    /// </summary>
    public class OptionBoardDataHandler
    {
        /// <summary>
        /// Object identifier passed to "ReadObjects" to fetch the board identification record that
        /// card type, version, serial number and checksum are decoded from.
        /// </summary>
        private readonly ushort optionBoardIdentification = 138;
        /// <summary>
        /// Object identifier passed to "ReadObjects" in ReadIpAddress; the returned bytes from
        /// index 1 onward hold the board address.
        /// </summary>
        private readonly ushort optionIpv4Identification = 770;

        /// <summary>
        /// Used for every drive read through ProtocolsManager and for the RAM parameter lookup in
        /// IsEthernetOptionCardPresent; every constructor sets it.
        /// </summary>
        private IDeviceBrick _deviceBrickInstance;
		/// <summary>
		/// Receives drive-level keys, meaning those without "OB1" in their name; the second
		/// constructor leaves it null, and the private UpdateOptionBoardInformation writes nothing
		/// without it.
		/// </summary>
		private ATVK2SystemServices.IdentificationParameterHandler.IdentificationParamHandler _identificationParamHandler;
		/// <summary>
		/// Receives keys containing "OB1"; only the third constructor sets it.
		/// </summary>
		private ATVK2SystemServices.ServiceHelper.OptionBoardIdentificationParamHandler _optionBoardIdentificationParamHandler;
        /// <summary>
        /// Needed by the connection-settings check, the dialog and FDT address updates,
        /// UpdateOB1ModbusTcpAddress and GetParametersManagerBrick; only the second constructor
        /// sets it.
        /// </summary>
        private SystemDeviceBrick _systemDeviceBrickInstance;
        /// <summary>
        /// Card type last stored by SetOptionBoardInformation; it keeps its previous value
        /// (initially 0) when the board read fails or decodes to type 0.
        /// </summary>
        private short _O1ctType;
        /// <summary>
        /// Positions in the object array returned by ExecuteCommunicationService: the bool status
        /// sits at 0 and the result array at 1, which the methods below index directly.
        /// </summary>
        private const ushort StatusIndex = 0;
        private const ushort ResultIndex = 1;
        /// <summary>
        /// Written as the unit id in the TCP buffer; a serial connection address equal to this
        /// value suppresses the mismatch dialog.
        /// </summary>
        private const int modbusNodeId = 248;
        /// <summary>
        /// Minimum number of connection-setting entries before the TCP or serial comparison reads
        /// them.
        /// </summary>
        private const int comDtmSettinglengthMbTCP = 3;
        private const int comDtmSettinglengthMbSl = 2;
        /// <summary>
        /// Dialog answer that means the DTM address should be pushed to the connection settings;
        /// the TCP path ignores case, the serial path compares exactly.
        /// </summary>
        private const string Dtm = "DTM";
        private const int ConsecutiveParameterLength = 4;
        /// <summary>
        /// Contains "OB1", so UpdateCommunicationDetailsToTopologyModel routes this key to the
        /// option board handler.
        /// </summary>
        private string DriveOb1FieldBusAdressAtb = "OB1_FieldbusAddress";

		/// <summary>
        ///     Creates the handler with the identification parameter handler
        /// </summary>
        /// <param name="deviceBrick"></param>
        /// <param name="identificationParameterHandler"></param>
        public OptionBoardDataHandler(IDeviceBrick deviceBrick,
            IdentificationParamHandler identificationParameterHandler)
        {
            _deviceBrickInstance = deviceBrick;
            _identificationParamHandler = identificationParameterHandler;
        }

        /// <summary>
        /// This form suits the connection-settings checks; with no identification handlers, the
        /// topology writes in UpdateOptionBoardInformation are skipped.
        /// </summary>
        public OptionBoardDataHandler(IDeviceBrick deviceBrick, SystemDeviceBrick systemDeviceBrick)
        {
            _deviceBrickInstance = deviceBrick;
            _systemDeviceBrickInstance = systemDeviceBrick;
        }
        
        /// <summary>
        /// Needed for the full identification update, which writes through both handlers.
        /// </summary>
        public OptionBoardDataHandler(IDeviceBrick deviceBrick,
            IdentificationParamHandler identificationParameterHandler,
			OptionBoardIdentificationParamHandler optionBoardIdentificationParameterHandler)
        {
            _deviceBrickInstance = deviceBrick;
            _identificationParamHandler = identificationParameterHandler;
            _optionBoardIdentificationParamHandler = optionBoardIdentificationParameterHandler;
        }

        /// <summary>
        ///     Update Option board information to Topology
        /// </summary>
        /// <returns></returns>
        public bool UpdateOptionBoardInformation()
        {
            // Returns true when the reply has a bool at index 0 and at least one ReadObjectResult;
            // the status bool's value is not checked, and the result is also true when the card
            // type decodes to 0 and nothing is written.
            short obCardType = 0;
            var obBoardVersionNumber = string.Empty;
            var obBoardSerialNumber = string.Empty;
            ushort mlf1Value = 0;
            var obBoardCheckSum = string.Empty;
            var obProtocolInputParameters = new object[] { optionBoardIdentification };
            var isBasicOptionBoard = false;
         
            try
            {
                var option1ParamData = _deviceBrickInstance.ProtocolsManager.ExecuteCommunicationService("ReadObjects", obProtocolInputParameters);

                if ((option1ParamData != null) && (option1ParamData.Length >= 2) && (option1ParamData[0] is bool))
                {
                    var optionBoardData = option1ParamData[1] as ReadObjectResult[];

                    if ((optionBoardData != null) && (optionBoardData != null) && optionBoardData.Length >= 1)
                    {
                        if ((optionBoardData[0].value != null) && (optionBoardData[0].value.Length != 0))
                        {
                            // The first two bytes are big-endian: value {0x01, 0x02} is reversed
                            // to {0x02, 0x01}, which BitConverter reads on a little-endian host as
                            // 0x0102 = 258. A one-byte value throws, and the catch returns false.
                            obCardType = BitConverter.ToInt16(
                                new[] { optionBoardData[0].value[1], optionBoardData[0].value[0] }, 
                                0);
                            // Type 0 writes nothing and leaves _O1ctType unchanged.
                            if (obCardType != 0)
                            {
                                SetOptionBoardInformation(obCardType, optionBoardData[0]);
                            }
                        }
                        else
                        {
                            // An empty value writes type 0, empty version, serial number and
                            // checksum, and MLF 0. Whether the OB1 address and protocol are
                            // blanked depends on the stored _O1ctType, which this branch does not
                            // change.
                            UpdateOptionBoardInformation(
                                obCardType, 
                                obBoardVersionNumber, 
                                obBoardSerialNumber, 
                                mlf1Value, 
                                obBoardCheckSum);
                        }

                        // Set only after the topology writes succeed, so an exception thrown by a
                        // handler leaves the result false.
                        isBasicOptionBoard = true;
                    }
                }
            }
            catch (Exception)
            {
                //Nothing to do on exception.
            }

            return isBasicOptionBoard;
        }

        /// <summary>
        ///     This method retrieves the Part no . for the option card
        /// </summary>
        /// <returns></returns>
        internal string ReadOptionBoardCardType()
        {
            // Uses the same read and byte order as UpdateOptionBoardInformation but needs exactly
            // one result, returns the type as decimal text, and does not touch _O1ctType; "0"
            // comes back on any failure or empty value.
            string optionCardType = "0";
            var optionBoardInputParameters = new object[] { optionBoardIdentification };

            try
            {
                var option1ParamData = _deviceBrickInstance.ProtocolsManager.ExecuteCommunicationService(
                    "ReadObjects",
                    optionBoardInputParameters);

                if ((option1ParamData != null) && (option1ParamData.Length >= 2) && (option1ParamData[0] is bool))
                {
                    var optionBoardData = option1ParamData[1] as ReadObjectResult[];

                    if ((optionBoardData != null) && (optionBoardData != null) && optionBoardData.Length == 1
                        && optionBoardData[0].value != null && optionBoardData[0].value.Length != 0)
                    {
                        optionCardType = BitConverter.ToInt16(
                            new[] { optionBoardData[0].value[1], optionBoardData[0].value[0] },
                            0).ToString();
                    }
                }
            }
            catch (Exception)
            {
                //Nothing to do on exception.
            }

            return optionCardType;
        }

        /// <summary>
        ///     Update communication code data to Topology
        /// </summary>
        /// <returns></returns>
        internal bool UpdateCommunicationData()
        {
            // Returns true only when the parameter read reports status true and all topology
            // writes finish. The cast of the result array throws if the payload has another type,
            // and that exception ends in false.
            bool isUpdated = false;
            try
            {
                var communicationParametersToRead = GetOptionBoardAddressParametersToRead(_O1ctType);
                Dictionary<string, string> dictionaryCurrentValues = null;
                if (_deviceBrickInstance != null)
                {
                    var optionConsecutiveValues = _deviceBrickInstance.ProtocolsManager.ExecuteCommunicationService("ReadParamsNonCons", communicationParametersToRead);
                    if (optionConsecutiveValues != null && optionConsecutiveValues.Length >= 2 && optionConsecutiveValues[0] is bool 
			            && (bool)optionConsecutiveValues[0])
                    {
                        ReadParamResult[] nonConsecutiveParameterValues = (ReadParamResult[])optionConsecutiveValues[1];
                     
                        if (nonConsecutiveParameterValues != null)
                        {
                            dictionaryCurrentValues = UpdateCurrentParamValues(nonConsecutiveParameterValues, communicationParametersToRead, _O1ctType);
                        }
                    }

                    // A failed read leaves this null, so nothing is written and no IP read is
                    // attempted.
                    if (dictionaryCurrentValues != null)
                    {
                        // Each step only adds keys that are missing, so entries placed earlier
                        // take precedence: parameter values first, then the board IP, then the
                        // protocol name. A short IP object throws here and aborts the whole
                        // update.
                        ReadIpAddress(dictionaryCurrentValues);
                        UpdateCommunicationProtocolInfo(
                             _O1ctType,
                            dictionaryCurrentValues);
                   
                    // Keys are pushed only after the dictionary is complete.
                    UpdateCommunicationDetailsToTopologyModel(dictionaryCurrentValues);

                        isUpdated = true;
                    }
                }
            }
            catch (Exception)
            {
                //Nothing to do on exception.
            }

            return isUpdated;
        }

        /// <summary>
        /// Starts from 3, which means neither source was read. A topology attribute of "1" gives 1,
        /// and any other non-empty text gives 0. A successful read of drive parameters 3610–3613
        /// then overrides that result. An exception returns whichever value was last set.
        /// </summary>
        internal ushort ReadMLFValueFromDrive()
        {
            ushort mlfValue = 3;
            IAttribute mlfaValueAttribute;
            try
            {
                ParametersManagerBrick parametersManagerBrick = GetParametersManagerBrick();
                mlfaValueAttribute = parametersManagerBrick?.parameterManagerPort?.GetAttribute(
                        "MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_MLFA1");
                string mlfaOption1Value = mlfaValueAttribute?.AsDisplayedValue();

                if (!string.IsNullOrEmpty(mlfaOption1Value))
                {
                    // Only "1" maps to 1; "0", "2" or any other text maps to 0.
                    mlfValue = mlfaOption1Value.Equals("1", StringComparison.InvariantCultureIgnoreCase)
                                   ? (ushort)1
                                   : (ushort)0;
                }

                // All four parameters go into one non-consecutive request; GetMLFAValueFromDrive
                // reduces them to a single flag.
                object[] mlfaValueParam = new object[]
                                              {
                                                  (ushort)3610, (ushort)3611,
                                                  (ushort)3612, (ushort)3613
                                              };

                var mlfaData = _deviceBrickInstance.ProtocolsManager.ExecuteCommunicationService(
                    "ReadParamsNonCons",
                    mlfaValueParam);

                // The status must be true; a false status keeps the attribute-derived value.
                if ((mlfaData != null) && (mlfaData.Length >= 2) && (mlfaData[0] is bool)
                    && (bool)mlfaData[0])
                {
                    mlfValue = GetMLFAValueFromDrive(mlfaData, mlfValue, mlfaValueAttribute);
                }
            }
            catch (Exception)
            {
                //Nothing to do on exception.
            }

            return mlfValue;
        }

        /// <summary>
        /// Runs only when the system brick reports the PS3 FDT host, the topology exists and both
        /// protocol manager members are set. True means a known protocol was checked with non-null
        /// settings, not that the addresses matched. Without a system brick, the first access
        /// throws and false is returned.
        /// </summary>
        public bool CheckForCommunicationSettings()
        {
            var result = false;
            try
            {
                if (_systemDeviceBrickInstance.IsPS3FDT() && _systemDeviceBrickInstance.TopologyCreated && _systemDeviceBrickInstance.ProtocolsManager != null && _systemDeviceBrickInstance.protocolsManager != null)
                {
                    // Upper-cased with the invariant culture so it matches the upper-case GUID
                    // labels in CheckComSettingsForProtocol.
                    string dtmProtocolId = _systemDeviceBrickInstance.protocolsManager.GetWorkingPhysicalProtocol().ToUpper(CultureInfo.InvariantCulture);
                    var comDtmSettings = _systemDeviceBrickInstance.protocolsManager.GetUserConnectionInfoAsObjects();
                    string parameterManagerBrickName = _systemDeviceBrickInstance.Kernel.DomainId +
                                                       "#DEV#Drive#DeviceModule.CD.ParameterModel";
                    // The drive parameter model is looked up by the domain id plus a fixed suffix;
                    // if it is absent, the result stays false.
                    if (_systemDeviceBrickInstance.Kernel.ElementsProvider.ContainsElement(
                        parameterManagerBrickName))
                    {
                        var deviceRamConfig =
                            _systemDeviceBrickInstance.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(
                                parameterManagerBrickName)?.GetModel("DeviceParameters")?.GetConfiguration("RAM");

                        if (deviceRamConfig != null)
                        {
                            result = CheckComSettingsForProtocol(dtmProtocolId, comDtmSettings, deviceRamConfig);
                        }
                    }
                }
            }
            catch (Exception)
            {
                //Nothing to do on exception.
            }

            return result;
        }

        /// <summary>
        /// Reads the MLF value first, which may also refresh the topology MLF attribute, and then
        /// writes the board reference attribute.
        /// </summary>
        public void UpdateOptionBoardReference()
        {
            try
            {
                var mlfaValue = ReadMLFValueFromDrive();
			
                var optionBoardReference = GetParametersManagerBrick()?.parameterManagerPort?.GetAttribute(
                    "MDL#Topology|CFG#System_Current|CFG#Drive_Current|CFG#OB1_Current|PRM#OB1_Identification|ATB#OB1_Reference");

                // Only an MLF value of 0 selects the specific reference. A value of 1, or the
                // fallback 3 when nothing was read, keeps the generic reference ending in "x".
                var optionBoardValue = "VW3A372x";
                if (mlfaValue == 0)
                {
                    optionBoardValue = "VW3A3720";
                }

                optionBoardReference?.ChangeFrom(this, optionBoardValue, true);
            }
            catch (Exception)
            {
                //Nothing to do on exception.
            }
        }

        public string UpdateOB1ModbusTcpAddress(string optionModule)
        {
            string dtmAddress = string.Empty;
            try
            {  
                // This is the drive parameter brick, not the system-device brick returned by
                // GetParametersManagerBrick.
                ParametersManagerBrick parameterManagerBrick = _systemDeviceBrickInstance.Kernel.ElementsProvider.ContainsElement(
                    _systemDeviceBrickInstance.Kernel.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel") ? 
                    _systemDeviceBrickInstance.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(_systemDeviceBrickInstance.Kernel.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel") : null;
                
                IAttribute ob1ModbusTcpDtmAttribute = _systemDeviceBrickInstance?.ParametersManager?.GetAttribute(
                    "MDL#Topology|CFG#System_Current|CFG#Drive_Current|CFG#OB1_Current|PRM#OB1_Identification|ATB#OB1_FieldbusAddress");
                
                // If the brick or RAM configuration is missing, this is null. The two matching
                // branches then throw before writing, and an empty string is returned.
                IConfiguration opConfig = parameterManagerBrick?.GetModel("DeviceParameters")?.GetConfiguration("RAM");

                if (optionModule == "EtherNet/IP - ModbusTCP")
                {
                   dtmAddress = opConfig.GetParameter("IC11").GetAttribute("Value").AsObject()?.ToString() + "." +
                    opConfig.GetParameter("IC12").GetAttribute("Value").AsObject()?.ToString() + "." +
                    opConfig.GetParameter("IC13").GetAttribute("Value").AsObject()?.ToString() + "." +
                    opConfig.GetParameter("IC14").GetAttribute("Value").AsObject()?.ToString();
                }
               
                else if (optionModule == "PROFINET" || optionModule == "BACnet/IP")
                {
                   dtmAddress = opConfig.GetParameter("IPC1").GetAttribute("Value").AsObject()?.ToString() + "." +
                    opConfig.GetParameter("IPC2").GetAttribute("Value").AsObject()?.ToString() + "." +
                    opConfig.GetParameter("IPC3").GetAttribute("Value").AsObject()?.ToString() + "." +
                    opConfig.GetParameter("IPC4").GetAttribute("Value").AsObject()?.ToString(); 
                }
                
                // Written without the third ChangeFrom argument that the other writes in this
                // class pass.
                ob1ModbusTcpDtmAttribute?.ChangeFrom(this, dtmAddress);
            }
            catch (Exception)
            {
                //Nothing to do on exception.
            }

            return dtmAddress;
        }

        /// <summary>
        ///     This method checks if the DTM context is modbus TCP/ IP
        ///     The DTM address shall be updated in the station address parameter
        /// </summary>
        /// <param name="comDtmSettings"> Communicaton settings configured in PS3</param>
        /// <param name="dtmAddress"> Address configured in the DTM</param>
        private void CheckComsettingsForMbTCP(object[] comDtmSettings, string dtmAddress)
        {
            // Needs at least three connection entries with a string address first; otherwise
            // nothing happens.
            if (comDtmSettings.Length >= comDtmSettinglengthMbTCP)
            {
                var comDtmAddress = comDtmSettings[0] as string;
                if (comDtmAddress == null) return;
                // The comparison applies only when O1CT reads "ADV".
                if (IsEthernetOptionCardPresent())
                {
                    var showDialogBox = false;
                    // Taken together, the condition is true exactly when the two addresses differ,
                    // ignoring case.
                    if ((!string.Equals(dtmAddress, comDtmAddress, StringComparison.InvariantCultureIgnoreCase)) ||
                        ((string.Equals("0.0.0.0", dtmAddress, StringComparison.InvariantCultureIgnoreCase)) &&
                         !string.Equals(dtmAddress, comDtmAddress, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        showDialogBox = true;
                    }
                    //if show dialog box is true then code shall add dialog and other fucntionality
                    if (showDialogBox)
                    {
                        string comDeviceName;
                        string dtmDeviceName;
                        GetDTMReferences(out comDeviceName, out dtmDeviceName);
                        var userResult = ShowDialogResultMbTCP(comDtmAddress, dtmAddress, comDeviceName,
                              dtmDeviceName);
                        // Any other answer, including an empty one from a dismissed dialog, leaves
                        // both addresses unchanged.
                        if (Dtm.Equals(userResult, StringComparison.InvariantCultureIgnoreCase))
                        {
                            //update dtm address to com dtm
                            var comDtmSettingsValue = CreateOutputBufferMbTCP(dtmAddress);

                            // The change event is raised only when the host accepts the new
                            // connection info.
                            if (_systemDeviceBrickInstance.protocolsManager.SetUserConnectionInfo(comDtmSettingsValue))
                            {
                                _systemDeviceBrickInstance.Kernel.ServicesManager.NotifyEvent("OnParameterChanged", "<OnParameterChanged/>");
                            }
                            // The FDT address attribute is updated whether or not
                            // SetUserConnectionInfo succeeded.
                            UpdateAddressInfoToFdt(dtmAddress);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first element of the dialog result when it is a string, otherwise an empty
        /// string, which never matches Dtm.
        /// </summary>
        private string ShowDialogResultMbTCP(string comDtmAddress, string dtmAddress, string comDeviceName, string dtmDeviceName)
        {
            string userInput = string.Empty;
            var addressMismatchInfo = new AddressMismatchInfo
            {
                ComAddress = comDtmAddress,
                DtmAddress = dtmAddress,
                ComDeviceName = comDeviceName,
                DtmDeviceName = dtmDeviceName
            };
            //show complex dialog box 
            var result = _systemDeviceBrickInstance.functionManager.DisplayComplexDialogBox("AddressMismatchWarningDialog",
                new object[] 
                {
                    addressMismatchInfo
                });

            if (result != null && result.Length != 0)
            {
                var userResult = result[0] as string;

                if (userResult != null)
                    userInput = userResult;
            }

            return userInput;
        }

        /// <summary>
        ///     This method checks if the DTM context is modbus Serial Line
        ///     The DTM address shall be updated in the station address object
        /// </summary>
        /// <param name="comDtmSettings">communicaton settings configured in PS3</param>
        /// <param name="dtmAddress">address configured in the DTM</param>
        private void CheckComSettingsForMbSl(object[] comDtmSettings, ushort dtmAddress)
        {
            // Needs a byte address at index 0 and an int at index 1; any other layout skips the
            // check.
            if ((comDtmSettings.Length >= comDtmSettinglengthMbSl) && (comDtmSettings[0] is byte) &&
                (comDtmSettings[1] is int))
            {
                ushort comDtmAddress = Convert.ToUInt16(comDtmSettings[0]);
                // The dialog appears only when the RAM station address is non-zero, the connection
                // address is not 248, and the two differ. For example, RAM 5 against connection 3
                // prompts, but RAM 5 against connection 248 does not.
                if (dtmAddress != 0 && comDtmAddress != modbusNodeId &&
                    dtmAddress != comDtmAddress)
                {
                    string comDeviceName;
                    string dtmDeviceName;
                    GetDTMReferences(out comDeviceName, out dtmDeviceName);
                    var userResult = ShowDialogResultMbSl(comDtmAddress, dtmAddress, comDeviceName, dtmDeviceName);
                    // Exact, case-sensitive match, unlike the TCP path.
                    if (Dtm.Equals(userResult))
                    {
                        //update dtm address to com dtm
                        var comDtmSettingsValue = CreateOutputBuffer(dtmAddress);
                        if (_systemDeviceBrickInstance.protocolsManager.SetUserConnectionInfo(comDtmSettingsValue))
                        {
                            _systemDeviceBrickInstance.Kernel.ServicesManager.NotifyEvent("OnParameterChanged", "<OnParameterChanged/>");
                        }
                        UpdateAddressInfoToFdt(dtmAddress.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Same dialog as ShowDialogResultMbTCP, with both numeric addresses shown as decimal text.
        /// </summary>
        private string ShowDialogResultMbSl(ushort comDtmAddress, ushort dtmAddress, string comDeviceName,
            string dtmDeviceName)
        {
            string userInput = string.Empty;
            var addressMismatchInfo = new AddressMismatchInfo
            {
                ComAddress = comDtmAddress.ToString(),
                DtmAddress = dtmAddress.ToString(),
                ComDeviceName = comDeviceName,
                DtmDeviceName = dtmDeviceName
            };
            //show complex dialog box 
            var result = _systemDeviceBrickInstance.functionManager.DisplayComplexDialogBox(
                "AddressMismatchWarningDialog",
                new object[] 
                {
                    addressMismatchInfo
                });

            if (result != null && result.Length != 0)
            {
                var userResult = result[0] as string;

                if (userResult != null)
                    userInput = userResult;
            }

            return userInput;
        }

        /// <summary>
        /// Constructs a string buffer to update the DTM address to PS3 FDT
        /// </summary>
        /// <param name="dtmAddress">Address configured in DTM</param>
        /// <returns></returns>
        private string CreateOutputBuffer(ushort dtmAddress)
        {
            // The protocolId written here is the same identifier that sends
            // CheckComSettingsForProtocol down the serial path, so the host applies the address to
            // the matching protocol.
            StringBuilder strBuilder = new StringBuilder();
            XmlWriter xmlWriter = Writing.CreateXmlWriter(true, true, strBuilder);
            Writing.StartBuffer(xmlWriter, "MBAddress");
            xmlWriter.WriteAttributeString("protocolId", "59629A40-285F-11DB-A98B-0800200C9A66");
            xmlWriter.WriteAttributeString("address", dtmAddress.ToString());
            Writing.CloseBuffer(xmlWriter);

            return strBuilder.ToString();
        }

        /// <summary>
        /// Constructs a string buffer to update the DTM address to PS3 FDT
        /// </summary>
        /// <param name="dtmAddress">Address configured in DTM</param>
        /// <returns></returns>
        private string CreateOutputBufferMbTCP(string dtmAddress)
        {
            // Always writes the second TCP protocol identifier, port 502 and unit id 248, even
            // when the check was reached through the other TCP identifier.
            StringBuilder strBuilder = new StringBuilder();
            XmlWriter xmlWriter = Writing.CreateXmlWriter(true, true, strBuilder);
            Writing.StartBuffer(xmlWriter, "MBAddress");
            xmlWriter.WriteAttributeString("protocolId", "59629A41-285F-11DB-A98B-0800200C9A66");
            xmlWriter.WriteAttributeString("ipaddress", dtmAddress);
            xmlWriter.WriteAttributeString("tcpport", "502");
            xmlWriter.WriteAttributeString("unitid", modbusNodeId.ToString());

            Writing.CloseBuffer(xmlWriter);
            return strBuilder.ToString();
        }

        /// <summary>
        /// The DTM name comes from the device brick's reference data and the connection name from
        /// an extra-data attribute; either can end up null.
        /// </summary>
        private void GetDTMReferences(out string comDeviceName, out string dtmDeviceName)
        {
            comDeviceName = string.Empty;
            var referenceDataHandler = new ReferenceDataHandler(_deviceBrickInstance);
            dtmDeviceName = referenceDataHandler?.GetDtmReference();
            var extensionState = _systemDeviceBrickInstance.extraDataParametersManager.GetAttribute(
                "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#DtmScanInfo");
            comDeviceName = extensionState?.AsString();
        }

        /// <summary>
        /// Updates DTM address to FDT for checking com settings
        /// </summary>
        /// <param name="dtmAddress">DTM address</param>
        private void UpdateAddressInfoToFdt(string dtmAddress)
        {
            // The empty write first means the attribute always changes value, so writing the same
            // address again still produces a change.
            var extraDataAttribute = _systemDeviceBrickInstance.extraDataParametersManager.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#AddressUsedByDTM");
            if (extraDataAttribute != null)
            {
                extraDataAttribute.ChangeFrom(this, string.Empty, true);
                extraDataAttribute.ChangeFrom(this, dtmAddress, true);
            }
        }

        /// <summary>
        /// Check if the advanced ethernet option card is connected
        /// </summary>
        /// <returns>true if card is connected.</returns>
        private bool IsEthernetOptionCardPresent()
        {
            // True only when the RAM parameter O1CT has a Value attribute whose text equals "ADV",
            // ignoring case; a missing brick, configuration or parameter gives false.
            bool result = false;
            string domainID = _deviceBrickInstance.Kernel.DomainId +
                              "#DEV#Drive#DeviceModule.CD.ParameterModel";
            if (!_deviceBrickInstance.Kernel.ElementsProvider.ContainsElement(domainID))
            {
                result = false;
            }
            
            var ramConfig = _deviceBrickInstance.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(
                domainID)?.GetModel("DeviceParameters")?.GetConfiguration("RAM");
            IExtendedAttribute o1ct = ramConfig?.GetParameter("O1CT")?.GetAttribute("Value");

            if (o1ct != null)
            {
                result = o1ct.AsString().Equals("ADV", StringComparison.InvariantCultureIgnoreCase);
            }
            //return the result
            return result;
        }

        /// <summary>
        /// Get MLFA value from the op card information.
        /// </summary>
        /// <param name="res"></param>
        /// <param name="mlfa1">Default MLF value</param>
        /// <param name="mlfaValueAttribute"></param>
        /// <returns>MLFA value</returns>
        private ushort GetMLFAValueFromDrive(object[] res, ushort mlfa1, IAttribute mlfaValueAttribute)
        {
            // With fewer than four results the incoming value is returned unchanged. Each result
            // must be a boxed ushort, or the cast throws and the caller keeps its earlier value.
            var mlfa = new ushort[4];
            var mlfaArray = (ReadParamResult[])res[1];
            if (mlfaArray != null && mlfaArray.Length>=4)
            {
                for (var iterator = 0; iterator < mlfaArray.Length; iterator++)
                {
                    var mlfaValue = (ushort)mlfaArray[iterator].value;
                    mlfa[iterator] = mlfaValue;
                }

                // Any non-zero parameter sets the flag: {0, 0, 5, 0} gives 1 and {0, 0, 0, 0}
                // gives 0. The flag is then stored in the topology attribute.
                mlfa1 = mlfa.Any(v => v != 0)
                            ? (ushort)1
                            : (ushort)0;

                if (mlfaValueAttribute != null)
                {
                    mlfaValueAttribute.ChangeFrom(this, mlfa1, true);
                }
            }

            return mlfa1;
        }

        /// <summary>
        /// Checks for communication settings based on the protocol
        /// </summary>
        /// <param name="protocolId"></param>
        /// <param name="comDtmSettings"></param>
        /// <param name="ramConfig"></param>
        /// <returns>true if checking is successful</returns>
        private bool CheckComSettingsForProtocol(string protocolId, object[] comDtmSettings, IConfiguration ramConfig)
        {
            // Unknown protocol ids return false without any check.
            bool result = false;
            switch (protocolId)
            {
                case "59629A40-285F-11DB-A98B-0800200C9A66":
                    // The serial path needs ADD to hold a boxed ushort; any other type returns
                    // false.
                    var stationAddressValue = ((IAttribute)ramConfig.GetParameter("ADD").GetAttribute("Value")).AsObject();
                    if (!(stationAddressValue is ushort))
                        break;
                    var stationAddress = (ushort)stationAddressValue;
                    if (comDtmSettings != null)
                    {
                        CheckComSettingsForMbSl(comDtmSettings, stationAddress);
                        result = true;
                    }
                    break;

                case "6CD80F51-019D-4E60-AEAC-B10144943B4B":
                case "59629A41-285F-11DB-A98B-0800200C9A66":
                    // Concatenating the objects turns a null value into an empty octet; unlike
                    // UpdateOB1ModbusTcpAddress, this does not throw.
                    string dtmAddress = ((IAttribute)ramConfig.GetParameter("IC11").GetAttribute("Value")).AsObject() + "." +
                                        ((IAttribute)ramConfig.GetParameter("IC12").GetAttribute("Value")).AsObject() + "." +
                                        ((IAttribute)ramConfig.GetParameter("IC13").GetAttribute("Value")).AsObject() + "." + ((IAttribute)ramConfig.GetParameter("IC14").GetAttribute("Value")).AsObject();
                    if (comDtmSettings != null)
                    {
                        CheckComsettingsForMbTCP(comDtmSettings, dtmAddress);
                        result = true;
                    }
                    break;
            }

            return result;
        }

        /// <summary>
        /// Returns the system-device module's parameter brick, which holds the topology attributes;
        /// it is null when there is no system brick.
        /// </summary>
        private ParametersManagerBrick GetParametersManagerBrick()
        {
            return _systemDeviceBrickInstance?.Kernel?.ElementsProvider?.GetElement<ParametersManagerBrick>(
                _systemDeviceBrickInstance?.Kernel?.DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel");
        }

        /// <summary>
        ///     Update Option board information to Topology
        /// </summary>
        private void UpdateOptionBoardInformation(short ObCardType, string ObVersionNumber, string ObSerialNumber, ushort MLFAAttributeValue, string optionBoardCheckSum)
        {
            // Card type and MLF go to the drive-level handler; version, serial number and checksum
            // go to the option board handler.
            if (_identificationParamHandler != null)
            {
                var O1ct = "Drive_O1CT";
                var O1sn = "OB1_SerialNumber";
                var O1r = "OB1_Version";
                var O1c = "OB1_Checksum";
                var mlfaParameter = "Drive_MLFA1";
                var optionBoardProtocol = "OB1_Fieldbus";
               
                _identificationParamHandler.UpdateParameter(O1ct, ObCardType);
                _optionBoardIdentificationParamHandler.UpdateParameter(O1r, ObVersionNumber);
                _optionBoardIdentificationParamHandler.UpdateParameter(O1sn, ObSerialNumber);
                _identificationParamHandler.UpdateParameter(mlfaParameter, MLFAAttributeValue);
                _optionBoardIdentificationParamHandler.UpdateParameter(O1c, optionBoardCheckSum);
               
                // Blanks the OB1 address and protocol only when the stored type is No, so stale
                // entries from an earlier board are cleared.
                if (_O1ctType == (short)OptionCardOb1Ctype.No)
                {
                    _optionBoardIdentificationParamHandler.UpdateParameter(DriveOb1FieldBusAdressAtb, string.Empty);
                    _optionBoardIdentificationParamHandler.UpdateParameter(optionBoardProtocol, string.Empty);
                }
            }
        }

        /// <summary>
        ///     Sets the option board information(data base on the option card)
        /// </summary>
        /// <param name="optionCardType"> Type of the option card</param>
        /// <param name="optionBoardData"> Option board data for the  K2 message call</param>
        private void SetOptionBoardInformation(short optionCardType, ReadObjectResult optionBoardData)
        {
            ushort mLf1Value = 0;
            // Stored before anything else so that later communication updates see this board's
            // type.
            _O1ctType = optionCardType;

            // Version, serial number and checksum are taken from fixed offsets 4, 10 and 2 in the
            // identification record.
            string obVersionNumber = CommonUtilities.FormatVersionToString(optionBoardData, 4);
            string obSerialNumber = CommonUtilities.GetSerialNumber(optionBoardData, 10);

            // The drive MLF parameters are read only for the basic card; every other type records
            // MLF 0.
            if (optionCardType == (short)OptionCardOb1Ctype.BasicCard)
            {
                mLf1Value = ReadMLFValueFromDrive();
            }

            string optionBoardCheckSum = CommonUtilities.FormatGetCheckSumValueToString(optionBoardData, 2);

            UpdateOptionBoardInformation(optionCardType, obVersionNumber, obSerialNumber, mLf1Value, optionBoardCheckSum);
        }

        /// <summary>
        ///     Communication parameters to use in K2 message
        /// </summary>
        /// <param name="o1CtType"></param>
        /// <returns></returns>
        private object[] GetOptionBoardAddressParametersToRead(short o1CtType)
        {
            // The list is fixed: 6001 then 29200. GetCurrentValues pairs the returned values with
            // it by position.
            var parameters = new List<object>();
            parameters.Add((ushort)6001);
            parameters.Add((ushort)29200);

            return parameters.ToArray();
        }

        /// <summary>
        ///     Update option board current values to the Topology
        /// </summary>
        /// <param name="nonConsecutiveParameterValues"></param>
        /// <param name="parametersRead"></param>
        /// <param name="o1CtType"></param>
        /// <returns></returns>
        private Dictionary<string, string> UpdateCurrentParamValues(ReadParamResult[] nonConsecutiveParameterValues, object[] parametersRead, short o1CtType)
        {
            // Every dictionary starts with the drive fieldbus entry, so a dictionary returned here
            // is never empty.
            string moduleId = "Drive_Fieldbus";

            var currentValues = new Dictionary<string, string>();
            if (!currentValues.ContainsKey(moduleId))
            {
                currentValues.Add(moduleId, "Modbus Fieldbus");
            }

            return GetCurrentValues(nonConsecutiveParameterValues, parametersRead, o1CtType, currentValues);
        }

        private Dictionary<string, string> GetCurrentValues(ReadParamResult[] nonConsecutiveParameterValues, object[] parametersRead, short o1CtType, Dictionary<string, string> currentValues)
        {
            // Values are used only when the result count equals the request count; otherwise only
            // the seed entry remains. For example, 6001 = 0 and 29200 = 12 give
            // Drive_FieldbusAddress "248" and the embedded address "12". Each value must be a
            // boxed ushort, or the cast throws.
            string invalidFieldbusAddress = "248";
            string noBasicAddress = "OFF";
            string busAddressConfigParam = "Drive_FieldbusAddress";
            string busAddressConfigParamNc = "Drive_Embedded Card Fieldbus Address";

            if (nonConsecutiveParameterValues != null &&
                nonConsecutiveParameterValues.Length == parametersRead.Length)
            {
                for (var iterator = 0; iterator < parametersRead.Length; iterator++)
                {
                    ushort paramValue = (ushort)nonConsecutiveParameterValues[iterator].value;
                    switch ((ushort)parametersRead[iterator])
                    {
                        case 29200:
                            // Zero becomes "OFF"; any other value becomes invariant decimal text.
                            string value = paramValue == 0 ? noBasicAddress : paramValue.ToString(CultureInfo.InvariantCulture);
                            if (!currentValues.ContainsKey(busAddressConfigParamNc))
                            {
                                currentValues.Add(busAddressConfigParamNc, value);
                            }
                            break;
                        case 6001:
                            // Zero is reported as "248" instead of 0.
                            string fieldbusAddress = paramValue == 0 ? invalidFieldbusAddress : paramValue.ToString(CultureInfo.InvariantCulture);
                            if (!currentValues.ContainsKey(busAddressConfigParam))
                            {
                                currentValues.Add(busAddressConfigParam, fieldbusAddress);
                            }
                            break;
                        // Both numbers map to the OB1 address key; because keys are never
                        // overwritten, the first matching value wins.
                        case 6051:
                        case 6601:
                            if (!currentValues.ContainsKey(DriveOb1FieldBusAdressAtb))
                            {
                                currentValues.Add(DriveOb1FieldBusAdressAtb, paramValue.ToString(CultureInfo.InvariantCulture));
                            }
                            break;
                    }
                }
            }

            return currentValues;
        }

        /// <summary>
        ///     Reads the IP address using K2 message
        /// </summary>
        /// <param name="currentValues"></param>
        private void ReadIpAddress(Dictionary<string, string> currentValues)
        {
            // Only the bool type of the status is checked. The IP text is built even for other
            // card types, but it is added only for the basic card and only if no OB1 address is
            // already present.
            var protocolInputParameter1 = new object[] { optionIpv4Identification };
          
            var option1Parameter = _deviceBrickInstance.ProtocolsManager.ExecuteCommunicationService("ReadObjects", protocolInputParameter1);
            if (option1Parameter != null && option1Parameter.Length >= 2 && option1Parameter[0] is bool)
            {
                var readObjectResults = option1Parameter[1] as ReadObjectResult[];

                if ((readObjectResults != null) && (readObjectResults != null) && readObjectResults.Length >= 1)
                {
                    var ipAddress = GetIp(readObjectResults[0], 1);

                    if (_O1ctType == (short)OptionCardOb1Ctype.BasicCard &&
                        !currentValues.ContainsKey(DriveOb1FieldBusAdressAtb))
                    {
                        currentValues.Add(DriveOb1FieldBusAdressAtb, ipAddress);
                    }
                }
            }
        }

        /// <summary>
        ///     Get the Ip by reading
        /// </summary>
        /// <param name="result"></param>
        /// <param name="ipAddressIndex"></param>
        /// <returns></returns>
        private string GetIp(ReadObjectResult result, int ipAddressIndex)
        {
            var ipString = string.Empty;
            if (result.value != null)
            {
                ushort ipByte1 = result.value[ipAddressIndex];
                ushort ipByte2 = result.value[ipAddressIndex + 1];
                ushort ipByte3 = result.value[ipAddressIndex + 2];
                ushort ipByte4 = result.value[ipAddressIndex + 3];

                ipString = string.Format("{0}.{1}.{2}.{3}", ipByte1, ipByte2, ipByte3, ipByte4);
            }
            return ipString;
        }

        /// <summary>
        /// The basic card gets the EtherNet IP/Modbus TCP label, the advanced card gets the BACnet
        /// label (or empty text if that resource is null), and No or any other type adds no
        /// protocol entry.
        /// </summary>
        private void UpdateCommunicationProtocolInfo(short optionBoardId, Dictionary<string, string> currentValues)
        {
            var optionBoardProtocol = "OB1_Fieldbus";
            var fieldBus = string.Empty;

            switch (optionBoardId)
            {
                case (short)OptionCardOb1Ctype.No:
                    break;

                case (short)OptionCardOb1Ctype.BasicCard:
                    fieldBus = "EtherNet IP/" + Properties.Resources.ModbusTcp;
                    if (!currentValues.ContainsKey(optionBoardProtocol))
                    {
                        currentValues.Add(optionBoardProtocol, fieldBus);
                    }
                    break;

                case (short)OptionCardOb1Ctype.AdvancedCard:
                    fieldBus = (Properties.Resources.BACnetIP ?? "");
                    if (!currentValues.ContainsKey(optionBoardProtocol))
                    {
                        currentValues.Add(optionBoardProtocol, fieldBus);
                    }
                    break;
            }
        }

        /// <summary>
        ///     Updates the current values on a change event
        /// </summary>
        /// <param name="currentValues"></param>
        private void UpdateCommunicationDetailsToTopologyModel(Dictionary<string, string> currentValues)
        {
            // Keys are routed by a case-sensitive "OB1" substring test; a missing handler skips
            // its keys without error.
            if (currentValues != null && currentValues.Count > 0)
            {
                foreach (var entry in currentValues)
                {
                    if (entry.Key.Contains("OB1"))
                    {
                        _optionBoardIdentificationParamHandler?.UpdateParameter(entry.Key, entry.Value);
                    }
                    else
                    {
                        _identificationParamHandler?.UpdateParameter(entry.Key, entry.Value);
                    }
                }
            }
        }
    }
}
