/*
 * Builds an XML string that lists Modbus TCP channels from the device's IO scanning parameters,
 * and returns it as the single element of the service result. Initialize looks up the IOScanning
 * group, the RAM configuration and the optional IOScanParametersGroup in the DeviceParameters
 * model. DoExecute then picks the input and output scanning subgroups, switching to the Advance
 * names when the root device's option board name starts with the EtherNet/IP - ModbusTCP prefix.
 * ProcessChannelParameters resolves each scanning parameter's Modbus address to a parameter that
 * supplies tag, label and data type, and UpdateChannelAttributes writes one Channel element for
 * each. Any exception or failed initialization yields an empty string.
 */
using ArchitectureLayer.Services;
using CommonDtmServices.ControlParameters.Handlers;
using CommonDtmShared.Common;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Descriptors.DataTypes;
using ParametersManager.Descriptors.DataTypes.Enums;
using ParametersManager.Descriptors.DataTypes.Mixed;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;

namespace CommonDtmServices 
{
    public class GetModbusTCPChannelsService:SynchronousService
    {
        #region Fields

        /// <summary>
        /// This is null when the owner is not a DeviceBrick. Initialize then never sets
        /// initialized, so BeforeExecute refuses execution.
        /// </summary>
        private readonly DeviceBrick deviceBrick;
        private readonly SystemDeviceBrick _systemDeviceBrick;

        /// <summary>
        /// Built from the owner cast to SystemDeviceBrick. It is used only to turn the
        /// IOScanParametersGroup parameters into the address lookup.
        /// </summary>
        private readonly AdvancedEthernetDataInfoHandler ethernetDataHandler;
        private IGroup ioScanningGroup;
        private IGroup ioScanParametersGroup;
        private IConfiguration ramConfiguration;
        /// <summary>
        /// Keyed by Modbus address as invariant-culture text. It is consulted before the linear
        /// search of the RAM configuration, and is assigned whenever Initialize finds the
        /// DeviceParameters model.
        /// </summary>
        private Dictionary<string, IParameter> scanSupportedParameters;
        private const string Value = "Value";
        private const string InputId = "input_";
        private const string OutputId = "output_";
        private const string ServiceId = "GetModbusTCPChannels";
        /// <summary>
        /// Never reset to false. BeforeExecute still re-runs Initialize on each call, which
        /// refreshes the cached groups and configuration.
        /// </summary>
        private bool initialized;
        #endregion

        #region Properites

        /// <summary>
        /// These are the default subgroup names. Derived services can override them, and
        /// CheckAndUpdateTheIOScanGroupNamesToProcess may still replace them at run time.
        /// </summary>
        protected virtual string InPutScanningParameterConfiguration
        {
            get
            {
                return "InPutEmbbededScanningParameters";
            }
        }
        protected virtual string OutPutScanningParameterConfiguration
        {
            get
            {
                return "OutPutEmbbededScanningParameters";
            }
        }

        /// <summary>
        /// Path of the option board name attribute on the root device. It is read only to choose
        /// between the default and the Advance scanning subgroups.
        /// </summary>
        protected virtual string OptionBoardNameAttrPath
        {
            get
            {
                return "MDL#Topology|CFG#System_Current|CFG#Drive_Current|CFG#OB1_Current|PRM#OB1_Identification|ATB#OB1_Name";
            }
        }
        #endregion

        #region Constructors

        public GetModbusTCPChannelsService(IServiceOwner serviceOwner) : base(ServiceId, serviceOwner)
        {
            // The 'as' cast gives null for an owner of another type, and the handler is then built
            // with null too.
            deviceBrick = serviceOwner as DeviceBrick;
            ethernetDataHandler = new AdvancedEthernetDataInfoHandler(deviceBrick as SystemDeviceBrick);
        }

        #endregion
        #region Public Methods 

        public override bool BeforeExecute()
        {
            Initialize();
            // Initialize runs first so the result reflects the current model. Short-circuiting
            // skips the base check when the lookups failed.
            return initialized && base.BeforeExecute();
        }
        #endregion
        #region Protected Methods
        protected override object[] DoExecute(params object[] arguments)
        {
            // The built text is copied in only at the end. So an exception or a failed
            // initialization leaves this empty string as the result.
            object[] result = new object[] { string.Empty };
            try
            {
                if (!initialized)
                {
                    Initialize();
                }
                if (initialized)
                {
                    XmlWriter channelsDocumentWriter;
                    StringBuilder channelString = PrePareXmlWriterForChannelBuilder(out channelsDocumentWriter);
                    if (channelsDocumentWriter != null && ioScanningGroup != null)
                    {
                        string InputIOScanGroup = InPutScanningParameterConfiguration;
                        string OutputIOScanGrounp = OutPutScanningParameterConfiguration;
                        // May replace both names with the Advance subgroups, depending on the root
                        // device's option board.
                        CheckAndUpdateTheIOScanGroupNamesToProcess(ref InputIOScanGroup, ref OutputIOScanGrounp);
                        IGroup ioScanGroupInPut = ioScanningGroup.GetSubgroup(InputIOScanGroup);
                        IGroup ioScanGroupOutPut = ioScanningGroup.GetSubgroup(OutputIOScanGrounp);
                        // If either subgroup is missing, no channels are written. The document is
                        // still ended, leaving just the ModbusTCPChannels root.
                        if (ioScanGroupInPut != null && ioScanGroupOutPut != null)
                        {
                            // The output-named subgroup is written with IOType.Input and the
                            // input-named one with IOType.OutPut. This order also sets the order
                            // of the Channel elements.
                            ProcessChannelParameters(ioScanGroupOutPut, channelsDocumentWriter, IOType.Input);
                            ProcessChannelParameters(ioScanGroupInPut, channelsDocumentWriter, IOType.OutPut);
                        }
                        // WriteEndDocument closes the open root element and Close flushes the
                        // writer into the StringBuilder. The text must therefore be read only
                        // after both calls.
                        channelsDocumentWriter.WriteEndDocument();
                        channelsDocumentWriter.Close();
                    }
                    if (channelString != null)
                    {
                        result[0] = channelString.ToString();
                    }
                }
            }
            catch (Exception)
            {
                
            }
            return result;
        }

        #endregion

        #region Privates Methods

        /// <summary>
        /// Repeats the lookups on every call, overwriting the cached references. initialized needs
        /// only the IOScanning group and the RAM configuration, because the optional group falls
        /// back to an empty lookup.
        /// </summary>
        private void Initialize()
        {
            if (deviceBrick != null && deviceBrick.ParametersManager != null)
            {
                IModel parameterModel = deviceBrick.ParametersManager.GetModel("DeviceParameters");
                if (parameterModel != null)
                {
                    ioScanningGroup = parameterModel.GetGroup("IOScanning");
                    ramConfiguration = parameterModel.GetConfiguration("RAM");
                    ioScanParametersGroup = parameterModel.GetGroup("IOScanParametersGroup");
                    if (deviceBrick != null && ramConfiguration != null && ioScanningGroup != null)
                    {
                        initialized = true;
                    }
                    // Without "IOScanParametersGroup" the lookup is empty, so every address is
                    // searched in the RAM configuration.
                    scanSupportedParameters = ioScanParametersGroup != null
                        ? ethernetDataHandler.GetIOScanParametersGroupParameter(ioScanParametersGroup.GetParameters())
                        : new Dictionary<string, IParameter>();
                }
            }
        }
        /// <summary>
        /// Writes the XML declaration and opens the ModbusTCPChannels root, then returns the buffer
        /// behind the writer. The caller must end and close the writer before reading that buffer.
        /// </summary>
        private StringBuilder PrePareXmlWriterForChannelBuilder(out XmlWriter channelsDocumentWriter)
        {
            StringBuilder sb = new StringBuilder();
            XmlWriterSettings settings = new System.Xml.XmlWriterSettings()
            {
                Encoding = Encoding.UTF8,
                ConformanceLevel = ConformanceLevel.Auto
            };
            channelsDocumentWriter = XmlWriter.Create(sb, settings);
            channelsDocumentWriter.WriteStartDocument();
            channelsDocumentWriter.WriteStartElement("ModbusTCPChannels");
            return sb;
        }
        /// <summary>
        /// Selects only the channel id prefix and the signalType text written for each channel.
        /// </summary>
        private enum IOType
        {
            Input = 0,
            OutPut = 1
        }

        /// <summary>
        /// Writes channels in parameter order, each at a running register position that starts at
        /// 0. The position grows by 2 for 32-bit types and by 1 otherwise. A parameter becomes a
        /// channel in two cases. In the first, its address resolves to a parameter with a non-empty
        /// tag and a Value attribute. In the second, it is unresolved but lies before the last
        /// parameter whose address is non-zero, and is written as a reserved placeholder.
        /// </summary>
        private void ProcessChannelParameters(IGroup ioScanGroup, XmlWriter channelsDocumentWriter, IOType ioType)
        {
            //Variables for counting the current parameter index
            ushort parameterIndex = 0;
            //variable for counting only the input parameters with non zero address
            ushort scanPositionDataUsed = 0;
            // Index of the last parameter whose Value parses as a non-zero ushort, or 0 if none
            // does. It bounds both the placeholder branch and the loop below.
            int scanningParamcontainingMbAddressFilled = 0;

            IList<IParameter> parameterlist = ioScanGroup.GetParameters();
            
            //Get the list of the mapped scanning parameters, which are the parameters with Non-zero modbus addresses
            for (int i = 0; i < parameterlist.Count; i++)
            {
                IExtendedAttribute inputIoScanMbParamAddress = parameterlist[i].GetAttribute(Value);
                if (inputIoScanMbParamAddress != null && ushort.TryParse(inputIoScanMbParamAddress.AsString(), out scanPositionDataUsed) && scanPositionDataUsed > 0)
                {
                    scanningParamcontainingMbAddressFilled = i;
                }
            }
            // Reset because the TryParse calls above used this variable as a scratch out argument.
            // From here on it holds the register position of the next channel.
            scanPositionDataUsed = 0;
            
            //Loop through each parameter and find out the dtm parameters 
            //modbus Address Mapped to current parameter
            foreach (IParameter inputParameter in parameterlist)
            {
                ushort parameterModbusAddress;
                string channelId;
                string ioTypeValue;
                IExtendedAttribute inputParamAttribute = inputParameter.GetAttribute(Value);
                if (inputParamAttribute != null)
                {
                    // An unparsable value leaves the address at 0. That address is still looked up
                    // in the dictionary but is never searched for in the RAM configuration.
                    ushort.TryParse(inputParamAttribute.AsString(), out parameterModbusAddress);
                    //Get the RAM agreement referencing to the read scanning parameter module Address
                    IParameter dtmAgreementOfScanParameter;

                   
                    // The dictionary built from IOScanParametersGroup is tried first. Only on a
                    // miss with a non-zero address is the RAM configuration scanned in order. The
                    // first parameter whose persisted mbAddress text equals the address wins:
                    // address 120 matches the text "120".
                    if (!scanSupportedParameters.TryGetValue(parameterModbusAddress.ToString(CultureInfo.InvariantCulture), out dtmAgreementOfScanParameter) && parameterModbusAddress > 0)
                    {
                        //Loop though the parameter in the RAM configuration and find the parameter mtched with Io Scanning parameter
                        IList<IParameter> ramParameters = ramConfiguration.GetParameters();
                        foreach (IParameter ramParameter in ramParameters)
                        {
                            IExtendedAttribute ramParameterModbusAddress = ramParameter.GetAttribute("mbAddress");
                            if (ramParameterModbusAddress != null && ramParameterModbusAddress.PersistedValueAsString() == parameterModbusAddress.ToString(CultureInfo.InvariantCulture))
                            {
                                dtmAgreementOfScanParameter = ramParameter;
                                break;
                            }
                        }
                    }
                    //Get the Mnemonic and the Longlabel
                    bool updateChannlAttributes = false;
                    string dtmMnemoOfScanParameter = string.Empty;
                    string dtmLonglabelofScanParamter = null;
                    IDataType dataType = null;
                    if (dtmAgreementOfScanParameter != null)
                    {
                        IExtendedAttribute mnemoAttribute = dtmAgreementOfScanParameter.GetAttribute("Mnemo");
                        IExtendedAttribute longLabelAttribute =
                            dtmAgreementOfScanParameter.GetAttribute("LongLabel");
                        // Falls back to the parameter's Id when there is no Mnemo attribute or it
                        // reads as null. The label stays null when LongLabel is missing.
                        if (mnemoAttribute != null && mnemoAttribute.AsString() != null)
                        {
                            dtmMnemoOfScanParameter = mnemoAttribute.AsString();
                        }
                        else
                        {
                            dtmMnemoOfScanParameter = dtmAgreementOfScanParameter.Id;
                        }
                        if (longLabelAttribute != null)
                        {
                            dtmLonglabelofScanParamter = longLabelAttribute.AsString();
                        }
                        
                        // A resolved parameter becomes a channel only with a non-empty tag and a
                        // Value attribute. That attribute's data type then sets the channel's
                        // register width.
                        if (!string.IsNullOrEmpty(dtmMnemoOfScanParameter))
                        {
                            IExtendedAttribute scaningParamterValueAttribute = dtmAgreementOfScanParameter.GetAttribute(Value);

                            if (scaningParamterValueAttribute != null)
                            {
                                updateChannlAttributes = true;
                                dataType = scaningParamterValueAttribute.DataType;
                            }
                        }
                    }
                    else if(dtmAgreementOfScanParameter == null && parameterIndex < scanningParamcontainingMbAddressFilled)
                    {
                        updateChannlAttributes = true;
                        dataType = inputParameter.GetAttribute(Value).DataType;
                        dtmMnemoOfScanParameter = "Reserved for future use";
                        dtmLonglabelofScanParamter = "Reserved for future use";
                    }
                    
                    
                    //Put additional attributes
                    if (updateChannlAttributes)
                    {
                        //Build the data required for the channel
                        if (ioType == IOType.Input)
                        {
                            // The id uses the parameter index, not a channel count. For example,
                            // parameter index 3 gives "input_3", and skipped parameters leave gaps
                            // in the numbering.
                            channelId = InputId + parameterIndex;
                            ioTypeValue = "input";
                        }
                        else
                        {
                            channelId = OutputId + parameterIndex;
                            ioTypeValue = "output";
                        }
                        //update the channel Info of the dataType
                        UpdateChannelAttributes(ioTypeValue, scanPositionDataUsed, channelsDocumentWriter, dtmMnemoOfScanParameter, dtmLonglabelofScanParamter,
                            channelId, dataType);

                        //Update the scanPositionDataUsed, which indicates the Position of the Channel being added
                        if (dataType is Int32Type || dataType is UInt32Type || dataType is RegisterDataTypeTemplate<int> || dataType is RegisterDataTypeTemplate<uint> ||
                            dataType is EnumType<int> || dataType is MixedType<int> || dataType is EnumType<uint> || dataType is MixedType<uint>)
                        {
                            // For example, a 16-bit channel at position 0 followed by a 32-bit
                            // one: the second is written at 1 and the next channel starts at 3.
                            scanPositionDataUsed += 2;
                        }
                        else
                        {
                            scanPositionDataUsed++;
                        }
                    }
                    //terminate scanning at the Last non zero modbus Input Address
                    if (parameterIndex > scanningParamcontainingMbAddressFilled)
                    {
                        break;
                    }
                    // Counts only parameters that have a Value attribute, while the last mapped
                    // index above counts every parameter in the list.
                    parameterIndex++;
                }
            }
        }
        /// <summary>
        /// First picks a type family: GenericRegisterType is Word, signed 16- or 32-bit integer,
        /// enum and mixed types are Int, and every other type, null included, is UInt. Within the
        /// family, the concrete type sets quantity in registers, iecDataType and dataType; for
        /// example, Int32Type gives 2, DINT and DInt. A type that matches no inner test gets none
        /// of those three attributes.
        /// </summary>
        private void UpdateChannelAttributes(string ioType, ushort address,XmlWriter channelsDocumentWriter, string code, string longLabel, 
            string channelId, IDataType type)
        {
            string typeElement = "Int";
            if (type is GenericRegisterType)
            {
                typeElement = "Word";
            }
            else if (!(type is Int16Type || type is Int32Type || type is ParametersManager.Descriptors.DataTypes.Enums.EnumType<short> ||
                type is ParametersManager.Descriptors.DataTypes.Enums.EnumType<int> || type is ParametersManager.Descriptors.DataTypes.Mixed.MixedType<short> ||
                type is ParametersManager.Descriptors.DataTypes.Mixed.MixedType<int>) && !(type is GenericRegisterType))
            {
                typeElement = "UInt";
            }
            channelsDocumentWriter.WriteStartElement("Channel");
            channelsDocumentWriter.WriteAttributeString("id", channelId);
            channelsDocumentWriter.WriteAttributeString("tag", code);
            channelsDocumentWriter.WriteAttributeString("descriptor", longLabel);
            channelsDocumentWriter.WriteAttributeString("signalType", ioType);
            // This is the running register position from ProcessChannelParameters, not the
            // parameter's Modbus address.
            channelsDocumentWriter.WriteAttributeString("address", address.ToString(CultureInfo.InvariantCulture));
            // Every channel is declared as holding registers and carries
            // protectedByChannelAssignment set to 1.
            channelsDocumentWriter.WriteAttributeString("modbusDataTypes", "holdingRegister");
            if ("Int".Equals(typeElement))
            {
                if (type is Int16Type || type is ParametersManager.Descriptors.DataTypes.Enums.EnumType<short> || type is ParametersManager.Descriptors.DataTypes.Mixed.MixedType<short>)
                {
                    channelsDocumentWriter.WriteAttributeString("quantity", "1");
                    channelsDocumentWriter.WriteAttributeString("iecDataType", "INT");
                    channelsDocumentWriter.WriteAttributeString("dataType", "Int");
                }
                if (type is Int32Type || type is ParametersManager.Descriptors.DataTypes.Enums.EnumType<int> || type is ParametersManager.Descriptors.DataTypes.Mixed.MixedType<int>)
                {
                    channelsDocumentWriter.WriteAttributeString("quantity", "2");
                    channelsDocumentWriter.WriteAttributeString("iecDataType", "DINT");
                    channelsDocumentWriter.WriteAttributeString("dataType", "DInt");
                }
            }
            else if ("UInt".Equals(typeElement))
            {
                if (type is UInt16Type || type is ParametersManager.Descriptors.DataTypes.Enums.EnumType<ushort> || type is ParametersManager.Descriptors.DataTypes.Mixed.MixedType<ushort>)
                {
                    channelsDocumentWriter.WriteAttributeString("quantity", "1");
                    channelsDocumentWriter.WriteAttributeString("iecDataType", "UINT");
                    channelsDocumentWriter.WriteAttributeString("dataType", "UInt");
                }
                if (type is UInt32Type || type is ParametersManager.Descriptors.DataTypes.Enums.EnumType<uint> || type is ParametersManager.Descriptors.DataTypes.Mixed.MixedType<uint>)
                {
                    channelsDocumentWriter.WriteAttributeString("quantity", "2");
                    channelsDocumentWriter.WriteAttributeString("iecDataType", "UDINT");
                    channelsDocumentWriter.WriteAttributeString("dataType", "UDInt");
                }
            }
            else
            {
                if (type is RegisterDataTypeTemplate<short> || type is RegisterDataTypeTemplate<ushort>)
                {
                    channelsDocumentWriter.WriteAttributeString("quantity", "1");
                    channelsDocumentWriter.WriteAttributeString("iecDataType", "WORD");
                    channelsDocumentWriter.WriteAttributeString("dataType", "Word");
                }
                if (type is RegisterDataTypeTemplate<int> || type is RegisterDataTypeTemplate<uint>)
                {
                    channelsDocumentWriter.WriteAttributeString("quantity", "2");
                    channelsDocumentWriter.WriteAttributeString("iecDataType", "DWORD");
                    channelsDocumentWriter.WriteAttributeString("dataType", "DWord");
                }
            }
            channelsDocumentWriter.WriteAttributeString("protectedByChannelAssignment", "1");
            channelsDocumentWriter.WriteEndElement();
        }

        /// <summary>
        /// The names change only when the root device, its parameters manager and the option board
        /// attribute all exist and the name starts with the prefix. Otherwise the values from the
        /// properties stay.
        /// </summary>
        private void CheckAndUpdateTheIOScanGroupNamesToProcess(ref string inputIOScanGroupName, ref string outputIOScanGroupName)
        {
            if (deviceBrick != null)
            {
                IDeviceBrick rootDevice = deviceBrick.GetRootDevice();
                if (rootDevice != null && rootDevice.ParametersManager != null)
                {
                    IAttribute optionBoardNameParameter = rootDevice.ParametersManager.GetAttribute(OptionBoardNameAttrPath);
                    if (optionBoardNameParameter != null)
                    {
                        string optionBoardName = optionBoardNameParameter.AsString();
                        //based on embbeded modbus TCP or Advance Modebus TCP underlying option board the details are found.
                        if (optionBoardName != null && optionBoardName.StartsWith("EtherNet/IP - ModbusTCP"))
                        {
                            inputIOScanGroupName = "InPutAdvanceScanningParameters";
                            outputIOScanGroupName = "OutPutAdvanceScanningParameters";
                        }
                    }
                }
            }
        }
        #endregion

    }
}
