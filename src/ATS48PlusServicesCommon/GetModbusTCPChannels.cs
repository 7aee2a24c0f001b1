/*
 * Builds an XML list of Modbus TCP channels from the IO scanning slots of the drive's
 * DeviceParameters model. BeforeExecute runs Initialize on every call, and DoExecute runs it again
 * if the service is still not initialized. Initialize finds the IOScanning group, the RAM
 * configuration and the IOScanParametersGroup, and indexes the last of these by mbAddress.
 * DoExecute opens a ModbusTCPChannels root and runs ProcessChannelParameters over two IOScanning
 * subgroups. Each slot's Value is a Modbus address; it is resolved to a model parameter, whose
 * code, label and data type UpdateChannelAttributes writes as one Channel element. The caller gets
 * a one-element array holding the XML text, or an empty string when initialization fails.
 */
namespace ATS48PlusServicesCommon
{
    using System;
    using System.IO;
    using System.Collections.Generic;
    using System.Text;
    using System.Xml;
    using ArchitectureLayer.Services;
    using RENLAVO.SysDev.Architecture;
    using ParametersManager.Valorizations;
    using ParametersManager.Valorizations.Parameters;
    using ParametersManager.Valorizations.Configurations;
    using ParametersManager.Valorizations.Attributes;
    using ParametersManager.Valorizations.Groups;
    using ParametersManager.Valorizations.Model;
    using ParametersManager.Descriptors.DataTypes;
    using ParametersManager.Descriptors.DataTypes.Enums;
    using ParametersManager.Descriptors.DataTypes.Mixed;
    using System.Globalization;

    /// <summary>
    /// <para>Title: GetModbusTCPChannels.cs</para>
    /// <para>Description:  This service is to get IO scanning channel configuration according to ATS48+ current settings. </para>
    /// </summary>
    public class GetModbusTCPChannels : SynchronousService
    {
        #region Fields

        /// <summary>
        /// Attribute name used twice per slot: on the slot parameter it holds the scanned Modbus
        /// address, and on the resolved parameter it supplies the data type.
        /// </summary>
        private const string Value = "Value";
        /// <summary>
        /// The slot position is appended to these prefixes to form the channel id, so the third
        /// slot of an input pass becomes input_2.
        /// </summary>
        private const string InputId = "input_";
        private const string OutputId = "output_";
        private const string ServiceId = "GetModbusTCPChannels";
        /// <summary>
        /// Chooses the id prefix and the signalType label for every channel written by one
        /// ProcessChannelParameters pass.
        /// </summary>
        private enum IOType
        {
            Input,
            OutPut
        }

        private readonly DeviceBrick deviceBrick;
        private readonly AdvanceEthernetDataHandler advanceEthernetDataHandler;

        /// <summary>
        /// Parent of the two scanning subgroups read in DoExecute; it must exist for initialized to
        /// become true.
        /// </summary>
        private IGroup ioScanningGroup;
        private IGroup ioScanParametersGroup;
        /// <summary>
        /// Searched as a fallback when a slot's address is not a key of scanSupportedParameters.
        /// </summary>
        private IConfiguration ramConfiguration;
        /// <summary>
        /// Parameters of IOScanParametersGroup keyed by their mbAddress text; when two parameters
        /// share an address, the first one seen is kept.
        /// </summary>
        private Dictionary<string, IParameter> scanSupportedParameters;

        /// <summary>
        /// Set only by Initialize and never reset, so once it is true DoExecute skips
        /// re-initialization.
        /// </summary>
        private bool initialized = false;


        #endregion

        #region ctor

        /// <summary>
        /// Creates an instance of GetModbusTCPChannels. 
        /// </summary>
        /// <param name="serviceOwner">The service owner</param>
        public GetModbusTCPChannels(IServiceOwner serviceOwner)
            : base(ServiceId, serviceOwner)
        {
            deviceBrick = serviceOwner as DeviceBrick;
            // Used here only to build scanSupportedParameters from IOScanParametersGroup.
            advanceEthernetDataHandler = new AdvanceEthernetDataHandler(deviceBrick);
        }

        #endregion

        #region overridden methods

        /// <summary>
        /// To initialize the relevant parameters model element  depending upon the service run
        /// </summary>
        /// <returns>boolen</returns>
        public override bool BeforeExecute()
        {
            Initialize();
            // Initialize refreshes the cached groups and the dictionary on each call; execution is
            // refused while the RAM configuration or the IOScanning group is absent.
            return initialized && base.BeforeExecute();
        }

        /// <summary>
        /// Builds the Modbus TCP channel configuration from the IO scanning groups of the parameters model. 
        /// </summary>
        /// <param name="arguments">Not used.</param>
        /// <returns>returns the channel configuration as an xml string</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            // The caller always gets a one-element array; it keeps an empty string when the model
            // parts cannot be found.
            object[] channelInfo = new object[] { string.Empty };
            if (!initialized)
            {
                Initialize();
            }

            if (initialized)
            {
                // The writer's output goes into the returned builder, and the root element is
                // already open when this call returns.
                StringBuilder builder = PrePareXmlWriterForChannelBuilder(out XmlWriter channelsDocumentWriter);

                if (channelsDocumentWriter != null)
                {
                    string inPutscanGroupId = "InPutAdvanceScanningParameters";
                    string outPutscanGroupId = "OutPutAdvanceScanningParameters";

                    // If either subgroup is missing, no channels are written and the result is a
                    // document with an empty root.
                    IGroup inputIOGroup = ioScanningGroup.GetSubgroup(inPutscanGroupId);
                    IGroup outputIOGroup = ioScanningGroup.GetSubgroup(outPutscanGroupId);

                    if (inputIOGroup != null && outputIOGroup != null)
                    {
                        // Slots of the output subgroup are written with the input prefix and
                        // label, and slots of the input subgroup with the output ones; each pass
                        // restarts its slot count and register offset at zero.
                        ProcessChannelParameters(outputIOGroup, channelsDocumentWriter, IOType.Input);
                        ProcessChannelParameters(inputIOGroup, channelsDocumentWriter, IOType.OutPut);
                    }

                    // WriteEndDocument closes the still-open root, and Close flushes the writer
                    // into builder, so builder is read only after this.
                    channelsDocumentWriter.WriteEndDocument();
                    channelsDocumentWriter.Close();
                }

                if (builder != null)
                {
                    channelInfo[0] = builder.ToString() ;
                }
            }
            return channelInfo;
        }

        /// <summary>
        /// Reads from deviceBrick.ParametersManager; when the model is missing, every cached field
        /// keeps its previous value.
        /// </summary>
        private void Initialize()
        {
            if (deviceBrick != null && deviceBrick.ParametersManager != null)
            {
                IModel parametersModel = deviceBrick.ParametersManager.GetModel("DeviceParameters");
                if (parametersModel != null)
                {
                    ioScanningGroup = parametersModel.GetGroup("IOScanning");
                    ramConfiguration = parametersModel.GetConfiguration("RAM");
                    ioScanParametersGroup = parametersModel.GetGroup("IOScanParametersGroup");
                    // The IOScanParametersGroup is not part of this check. A model without that
                    // group gets an empty dictionary below, so every lookup uses the RAM fallback.
                    if (deviceBrick != null && ramConfiguration != null && ioScanningGroup != null)
                    {
                        initialized = true;
                    }

                    scanSupportedParameters = ioScanParametersGroup != null
                        ? advanceEthernetDataHandler.GetIOScanParametersGroupParameter(ioScanParametersGroup.GetParameters())
                        : new Dictionary<string, IParameter>();
                }
            }
        }

        private StringBuilder PrePareXmlWriterForChannelBuilder(out XmlWriter channelsDocumentWriter)
        {
            StringBuilder builder = new StringBuilder();
            XmlWriterSettings channelsDocumentWriterSettings = new XmlWriterSettings();
            channelsDocumentWriterSettings.Encoding = Encoding.UTF8;
            channelsDocumentWriterSettings.ConformanceLevel = ConformanceLevel.Auto;
            channelsDocumentWriter = XmlWriter.Create(builder, channelsDocumentWriterSettings);
            channelsDocumentWriter.WriteStartDocument();
            channelsDocumentWriter.WriteStartElement("ModbusTCPChannels");
            return builder;
        }

        private void ProcessChannelParameters(IGroup ioScanGroup, XmlWriter channelsDocumentWriter, IOType ioType)
        {
            // Counts the slots that carry a Value attribute and becomes the channel id suffix.
            UInt16 advScannerAddress = 0;
            UInt16 numberOfBytes = 0;
            // Ends up as the position of the last slot whose Value parses to a non-zero UInt16;
            // slots after it are never written.
            int index = 0;
            UInt16 unprocessedValue = 0;

            IList<IParameter> parameters = ioScanGroup.GetParameters();
            for (int counter = 0; counter < parameters.Count; counter++)
            {
                IExtendedAttribute extendedAttribute = parameters[counter].GetAttribute(GetModbusTCPChannels.Value);
                if (extendedAttribute != null)
                {
                    bool success = UInt16.TryParse(extendedAttribute.AsString(), out unprocessedValue);
                    if (success && unprocessedValue > 0)
                    {
                        index = counter;
                    }
                }
            }

            // From here on, unprocessedValue is the running register offset that is written as
            // each channel's address.
            unprocessedValue = 0;
            foreach (IParameter parameter in parameters)
            {
                UInt16 currentAdvScannerAddress;
                string scannerName, displayLabel;

                IExtendedAttribute extendedAttribute = parameter.GetAttribute(GetModbusTCPChannels.Value);

                if (extendedAttribute != null)
                {
                    // A Value that does not parse leaves the address at zero.
                    UInt16.TryParse(extendedAttribute.AsString(), out currentAdvScannerAddress);

                    IParameter scanParameter;
                    bool needToBePushedInMessage = false;
                    string symbol = string.Empty, longLabel = null;
                    IDataType type = null;

                    // Lookup order is the IOScanParametersGroup index first; then, only for a
                    // non-zero address, the RAM configuration is searched by persisted mbAddress
                    // and the first match is taken.
                    if (!this.scanSupportedParameters.TryGetValue(currentAdvScannerAddress.ToString(CultureInfo.InvariantCulture), out scanParameter) && currentAdvScannerAddress > 0)
                    {
                        foreach (IParameter configParameter in ramConfiguration.GetParameters())
                        {
                            IExtendedAttribute mbAddress = configParameter.GetAttribute("mbAddress");
                            if (mbAddress != null && mbAddress.PersistedValueAsString() == currentAdvScannerAddress.ToString(CultureInfo.InvariantCulture))
                            {
                                scanParameter = configParameter;
                                break;
                            }
                        }
                    }

                    if (scanParameter != null)
                    {
                        IExtendedAttribute parameterCodeSymbol = scanParameter.GetAttribute("Mnemo");
                        IExtendedAttribute parameterLongLabel = scanParameter.GetAttribute("LongLabel");
                        // The Mnemo text becomes the channel tag, and the parameter Id is used
                        // when Mnemo is absent.
                        if (parameterCodeSymbol != null && parameterCodeSymbol.AsString() != null)
                        {
                            symbol = parameterCodeSymbol.AsString();
                        }
                        else
                        {
                            symbol = scanParameter.Id;
                        }

                        if (parameterLongLabel != null)
                        {
                            longLabel = parameterLongLabel.AsString();
                        }

                        // A resolved parameter is written only if it has its own Value attribute,
                        // because that attribute supplies the data type.
                        if (!string.IsNullOrEmpty(symbol))
                        {
                            IExtendedAttribute parameterValue = scanParameter.GetAttribute(GetModbusTCPChannels.Value);
                            if (parameterValue != null)
                            {
                                needToBePushedInMessage = true;
                                type = parameterValue.DataType;
                            }
                        }
                    }
                    else if (scanParameter == null && advScannerAddress < index)
                    {
                        // An unresolved slot before the last used one is kept as a reserved
                        // placeholder, so later channels keep their slot numbers and offsets; its
                        // data type comes from the slot parameter itself.
                        needToBePushedInMessage = true;
                        type = parameter.GetAttribute(GetModbusTCPChannels.Value).DataType;
                        symbol = "Reserved for future use";
                        longLabel = "Reserved for future use";
                    }

                    if (needToBePushedInMessage)
                    {
                        if (ioType == IOType.Input)
                        {
                            scannerName = InputId + advScannerAddress.ToString();
                            displayLabel = "input";
                        }
                        else
                        {
                            scannerName = OutputId + advScannerAddress.ToString();
                            displayLabel = "output";
                        }

                        UpdateChannelAttributes(displayLabel, unprocessedValue, channelsDocumentWriter, symbol, longLabel, scannerName, type);

                        // 32-bit types take two holding registers, matching the quantity of 2
                        // written for them, so the offset advances by two; every other type
                        // advances it by one.
                        if ( type is Int32Type || type is UInt32Type ||
                            type is RegisterDataTypeTemplate<Int32> || type is RegisterDataTypeTemplate<UInt32> ||
                            type is EnumType<Int32> || type is MixedType<Int32> ||
                            type is EnumType<UInt32> || type is MixedType<UInt32>)
                        {
                            unprocessedValue = (UInt16)(unprocessedValue + 2);
                        }
                        else
                        {
                            unprocessedValue++;
                        }
                    }

                    // Example with four slots where slots 0 and 2 resolve to 16-bit parameters and
                    // slots 1 and 3 hold zero and match nothing: index is 2, and the channels get
                    // addresses 0, then 1 for the reserved slot (if its slot type is not 32-bit),
                    // then 2; at slot 3 nothing is written and this check ends the pass.
                    if (advScannerAddress > index) { return; }

                    advScannerAddress++;
                }
            }
        }

        /// <summary>
        /// Picks a family first: signed 16- and 32-bit types and their enum and mixed forms map to
        /// Int, GenericRegisterType maps to Word, and every other type, including null, maps to
        /// UInt.
        /// </summary>
        private void UpdateChannelAttributes(string ioType, UInt16 address, XmlWriter channelsDocumentWriter, string code, string longLabel, string channelId, IDataType type)
        {
            string modbusDataType = "Int";

            if (type is GenericRegisterType)
            {
                modbusDataType = "Word";
            }

            if (!(type is Int16Type || type is Int32Type ||
                type is EnumType<Int16> || type is EnumType<Int32> ||
                type is MixedType<Int16> || type is MixedType<Int32>)
                && !(type is GenericRegisterType))
            {
                modbusDataType = "UInt";
            }

            // Attributes written for every channel; address is the register offset computed by the
            // caller.
            channelsDocumentWriter.WriteStartElement("Channel");
            channelsDocumentWriter.WriteAttributeString("id", channelId);
            channelsDocumentWriter.WriteAttributeString("tag", code);
            channelsDocumentWriter.WriteAttributeString("descriptor", longLabel);
            channelsDocumentWriter.WriteAttributeString("signalType", ioType);
            channelsDocumentWriter.WriteAttributeString("address", address.ToString(CultureInfo.InvariantCulture));
            channelsDocumentWriter.WriteAttributeString("modbusDataTypes", "holdingRegister");

            // Within the chosen family, the width picks quantity, iecDataType and dataType; a type
            // that matches no width test, such as a null type, gets none of these three
            // attributes.
            if (modbusDataType.Equals("Int"))
            {
                if (type is Int16Type || type is EnumType<Int16> || type is MixedType<Int16>)
                {
                    channelsDocumentWriter.WriteAttributeString("quantity", "1");
                    channelsDocumentWriter.WriteAttributeString("iecDataType", "INT");
                    channelsDocumentWriter.WriteAttributeString("dataType", "Int");
                }

                if (type is Int32Type || type is EnumType<Int32> || type is MixedType<Int32>)
                {
                    channelsDocumentWriter.WriteAttributeString("quantity", "2");
                    channelsDocumentWriter.WriteAttributeString("iecDataType", "DINT");
                    channelsDocumentWriter.WriteAttributeString("dataType", "DInt");
                }
            }
            else if (modbusDataType.Equals("UInt"))
            {
                if (type is UInt16Type || type is EnumType<UInt16> || type is MixedType<UInt16>)
                {
                    channelsDocumentWriter.WriteAttributeString("quantity", "1");
                    channelsDocumentWriter.WriteAttributeString("iecDataType", "UINT");
                    channelsDocumentWriter.WriteAttributeString("dataType", "UInt");
                }

                if (type is UInt32Type || type is EnumType<UInt32> || type is MixedType<UInt32>)
                {
                    channelsDocumentWriter.WriteAttributeString("quantity", "2");
                    channelsDocumentWriter.WriteAttributeString("iecDataType", "UDINT");
                    channelsDocumentWriter.WriteAttributeString("dataType", "UDInt");
                }
            }
            else
            {
                // Register templates are tested only in this branch, so they get these attributes
                // only when they also count as GenericRegisterType.
                if (type is RegisterDataTypeTemplate<Int16> || type is RegisterDataTypeTemplate<UInt16>)
                {
                    channelsDocumentWriter.WriteAttributeString("quantity", "1");
                    channelsDocumentWriter.WriteAttributeString("iecDataType", "WORD");
                    channelsDocumentWriter.WriteAttributeString("dataType", "Word");
                }

                if (type is RegisterDataTypeTemplate<Int32> || type is RegisterDataTypeTemplate<UInt32>)
                {
                    channelsDocumentWriter.WriteAttributeString("quantity", "2");
                    channelsDocumentWriter.WriteAttributeString("iecDataType", "DWORD");
                    channelsDocumentWriter.WriteAttributeString("dataType", "DWord");
                }
            }
            channelsDocumentWriter.WriteAttributeString("protectedByChannelAssignment", "1");
            channelsDocumentWriter.WriteEndElement();
        }
        #endregion
    }
}
