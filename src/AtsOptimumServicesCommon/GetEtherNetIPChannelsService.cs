#region Imports

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using ArchitectureLayer.Services;
using CommonDtmServices.ControlParameters.Handlers;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Descriptors.DataTypes;
using ParametersManager.Descriptors.DataTypes.Enums;
using ParametersManager.Descriptors.DataTypes.Mixed;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using Tools.EIP;

#endregion

namespace AtsOptimumServicesCommon
{
    /// <summary>
    /// Runs under the service name GetEtherNetIPChannels. DoExecute returns a one-element array
    /// whose slot holds the EtherNetProcessChannelInfo, or null when initialization or the build
    /// did not succeed; exceptions are written to debug output instead of being thrown.
    /// </summary>
    public class GetEtherNetIPChannelsService : SynchronousService
    {
        #region Fields
        /// <summary>
        /// Prefixes of the generated channel ids; ProcessChannelParameters appends its running
        /// counter, giving input_0, input_1 and so on.
        /// </summary>
        private const string InputId = "input_";
        private const string OutputId = "output_";
        private const string OutputChannelName = "ATS490_OUTPUT_CHANNEL";
        private const string OutputChannelId = "ATS490_OUTPUT_Channel";
        private const string OutputChannelTag = "ATS490_OUTPUT_CHANNEL_TAG";
        private const string InputChannelName = "ATS490_INPUT_CHANNEL";
        private const string InputChannelId = "ATS490_INPUT_Channel";
        private const string InputChannelTag = "ATS490_INPUT_CHANNEL_TAG";
        private const string CipConNodeId = "ATS490_Adv_EIP";
        private const string IoScanParameter = "IoScanParameter";
        private const string EthernetProfilePath = "EthernetProfilePath";
        private const string EmbeddedInputScanningParameters = "InPutEmbbededScanningParameters";
        private const string EmbeddedOutputScanningParameters = "OutPutEmbbededScanningParameters";
        private const string AdvancedInputScanningParameters = "InPutAdvanceScanningParameters";
        private const string AdvancedOutputScanningParameters = "OutPutAdvanceScanningParameters";
        /// <summary>
        /// When the EthernetProfilePath value equals this string, DoExecute fixes both assembly
        /// sizes at 64 instead of deriving them from the channel bit totals.
        /// </summary>
        private const string CurrentProfileValue = "100";
        private const string StructuredDataType = "structured";
        private const string OutputSignalType = "output";
        private const string InputSignalType = "input";
        private const string IoScanning = "IOScanning";

        private const string IoScanParametersGroup = "IOScanParametersGroup";
        private const string EmbeddedIoScanningConfiguration = "IOScanningConfigurationEmb";
        private const string AdvancedIoScanningConfiguration = "IOScanningConfiguration";
        private readonly DeviceBrick _deviceBrick;
        private readonly AdvancedEthernetDataInfoHandler _advanceEthernetData;
        private IGroup _ioScanningGroup;
        private IGroup _ioScanParametersGroup;
        private IConfiguration _ramConfiguration;
        private IConfiguration _ioScanningConfiguration;
        /// <summary>
        /// Scanning-related parameters keyed by register address as an invariant-culture string.
        /// ProcessChannelParameters looks addresses up here before it falls back to searching the
        /// RAM configuration.
        /// </summary>
        private Dictionary<string, IParameter> _ioScanParameters;
        /// <summary>
        /// Passed unchanged as the ePath of the single CIP connection.
        /// </summary>
        private const string CipConePath = "34040000000000000000200424032c642c65800000";
        /// <summary>
        /// Running bit offset of the next assembly member. UpdateChannelAttributes advances it, and
        /// DoExecute resets it to 0 before each assembly so both assemblies start at bit 0.
        /// </summary>
        private int _memberPosition;
        /// <summary>
        /// Bit totals of the input and output channels built in the current run; DoExecute divides
        /// them by 8 to get the assembly sizes.
        /// </summary>
        private int _inputsChannelsSize;
        private int _outputChannelsSize;
        /// <summary>
        /// Set by Initialize once the model, RAM configuration, IO scanning group and scanning
        /// configuration have all been found; cleared when O1CT changes, so that DoExecute
        /// re-initializes.
        /// </summary>
        private bool _initialized;
        /// <summary>
        /// Value of the O1CT parameter. "ADV" in any case selects the advanced IO scanning
        /// configuration; anything else, including empty, selects the embedded one.
        /// </summary>
        private String _optionBoardCardType;
        private IAttribute _o1ctParameterAttribute;
        private IParameter O1CTParameter;
        /// <summary>
        /// Subgroup names of IOScanning that DoExecute reads. They start on the embedded names, and
        /// SetIoScanningConfiguration switches them together with the configuration.
        /// </summary>
        private string _inputScanningParametersName = EmbeddedInputScanningParameters;
        private string _outputScanningParametersName = EmbeddedOutputScanningParameters;
        #endregion


        #region Constructors

        public GetEtherNetIPChannelsService(IServiceOwner serviceOwner) :
            base("GetEtherNetIPChannels", serviceOwner)
        {
            // The owner is cast with as, so an owner that is not a DeviceBrick leaves the field
            // null. Initialize then does nothing, and the service never reports itself
            // initialized.
            _deviceBrick = serviceOwner as DeviceBrick;
            // The handler receives the owner as a SystemDeviceBrick, which is null for any other
            // kind of DeviceBrick; in this class it is used only to build the scan-parameter
            // dictionary.
            _advanceEthernetData = new AdvancedEthernetDataInfoHandler(_deviceBrick as SystemDeviceBrick);
        }

        #endregion


        #region Methods

        /// <summary>
        ///   Inicializa las variables de la clase con el fin de configurar el
        ///   servicio para su ejecución
        /// </summary>
        private void Initialize()
        {
            // Every lookup is guarded, so a missing manager or model leaves the fields untouched
            // and never sets the flag.
            if (_deviceBrick != null && _deviceBrick.ParametersManager != null)
            {
                IModel model = _deviceBrick.ParametersManager.GetModel("DeviceParameters");
                if (model != null)
                {
                    _ioScanningGroup = model.GetGroup("IOScanning");
                    _ioScanParametersGroup = model.GetGroup("IOScanParametersGroup");
                    _ramConfiguration = model.GetConfiguration("RAM");
                    O1CTParameter = _ramConfiguration?.GetParameter("O1CT");
                    // The card type must be read before SetIoScanningConfiguration runs, because
                    // that method chooses the configuration and subgroup names from it.
                    _optionBoardCardType = GetOptionBoardCardType();
                    SetIoScanningConfiguration(model);
                    // The service is usable only when all four pieces exist. The O1CT listener is
                    // attached at the same moment, so that a card change forces a rebuild.
                    if (_deviceBrick != null &&
                        _ramConfiguration != null &&
                        _ioScanningGroup != null &&
                        _ioScanningConfiguration != null)
                    {
                        _initialized = true;
                        RegisterO1CTParameterChangeListener();
                    }
                    // Built on every Initialize that reaches the model, even when the flag stays
                    // false, so ProcessChannelParameters has a dictionary to query.
                    _ioScanParameters = _ioScanParametersGroup != null
                        ? _advanceEthernetData.GetIOScanParametersGroupParameter(_ioScanParametersGroup.GetParameters())
                        : new Dictionary<string, IParameter>();
                }
            }
        }


        /// <summary>
        /// Subscribes O1CTParameterValueChanged to the Value attribute of O1CT. A null
        /// O1CTParameter throws inside the try and is only logged, so in that case no listener is
        /// attached.
        /// </summary>
        private void RegisterO1CTParameterChangeListener()
        {
            try
            {
                if (_ramConfiguration != null)
                {
                    IExtendedAttribute param = O1CTParameter.GetAttribute("Value");
                    if (param != null)
                    {
                        _o1ctParameterAttribute = param;
                        _o1ctParameterAttribute.ValueChanged += O1CTParameterValueChanged;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine(e);
            }
        }

        /// <summary>
        /// Only clears the flag. The actual re-read of the card type and configuration happens
        /// through Initialize in the next DoExecute or BeforeExecute.
        /// </summary>
        private void O1CTParameterValueChanged(object sender, IAttribute attribute)
        {
            _initialized = false;
        }

        /// <summary>
        /// Returns the O1CT Value as a string, or empty when the RAM configuration or the attribute
        /// is missing. A missing O1CT parameter throws inside the try and also yields empty, which
        /// later selects the embedded configuration.
        /// </summary>
        private string GetOptionBoardCardType()
        {
            string cardType = string.Empty;
            try
            {
                if (_ramConfiguration != null)
                {
                    IExtendedAttribute param = O1CTParameter.GetAttribute("Value");
                    if (param != null)
                    {
                        cardType = param.AsString();
                    }
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine(e);
            }
            return cardType;
        }


        /// <summary>
        /// Picks the configuration and the pair of subgroup names together, so the groups walked in
        /// DoExecute match the configuration whose mode, priority and RPI are read. A null
        /// configuration keeps Initialize from setting the flag.
        /// </summary>
        private void SetIoScanningConfiguration(IModel deviceParameters)
        {
            if (string.Equals(_optionBoardCardType, "ADV", StringComparison.OrdinalIgnoreCase))
            {
                IConfiguration ioScanningConfiguration = deviceParameters.GetConfiguration(AdvancedIoScanningConfiguration);
                _ioScanningConfiguration = ioScanningConfiguration;
                _inputScanningParametersName = AdvancedInputScanningParameters;
                _outputScanningParametersName = AdvancedOutputScanningParameters;
            }
            else
            {
                _ioScanningConfiguration = deviceParameters.GetConfiguration(EmbeddedIoScanningConfiguration);
                _inputScanningParametersName = EmbeddedInputScanningParameters;
                _outputScanningParametersName = EmbeddedOutputScanningParameters;
            }
        }

        /// <summary>
        /// Direction of a channel. It selects the id prefix and decides which bit total
        /// UpdateChannelAttributes increases.
        /// </summary>
        private enum IOType
        {
            Input,
            OutPut
        }

        /// <summary>
        /// Turns one scanning subgroup into assembly members. Each child parameter holds a register
        /// address in its Value. The address is resolved first through _ioScanParameters and then
        /// through the RAM configuration's mbAddress attributes, and the resolved parameter
        /// supplies the label, code and data type. Unresolved addresses before the last configured
        /// entry become Reserved placeholders, so later members keep their slots.
        /// </summary>
        private void ProcessChannelParameters(IGroup ioScanGroup, EtherNetProcessChannelInfo etherNetProcessChannelInfo, Parameters inputOutputParameter, IOType ioType)
        {
            // Counts the members added so far. It names each channel and is compared with
            // lastIndex to decide when to stop.
            ushort cont = 0;

            // Get the last configured input/output scanning parameter registry
            ushort lastParameterConfigured = 0;
            int lastIndex = 0;
            IList<IParameter> parameters = ioScanGroup.GetParameters();
            // Finds the index of the last parameter whose Value parses as a ushort above 0; if
            // there is none, lastIndex stays 0. For example, values 3201, 0, 8501, 0 give
            // lastIndex 2.
            for (int i = 0; i < parameters.Count; i++)
            {
                IExtendedAttribute valueAttribute = parameters[i].GetAttribute("Value");
                if (valueAttribute != null &&
                    ushort.TryParse(valueAttribute.AsString(), out lastParameterConfigured) &&
                    lastParameterConfigured > 0)
                {
                    lastIndex = i;
                }
            }
            lastParameterConfigured = 0;
            foreach (IParameter parameter in ioScanGroup.GetParameters())
            {
                IExtendedAttribute attribute = parameter.GetAttribute("Value");
                Debug.Assert(attribute != null, "Parameter should have a value");
                if (attribute != null)
                {
                    ushort registryAddrss = 0;
                    // An unparsable value leaves the address at 0, which skips the RAM search
                    // below.
                    ushort.TryParse(attribute.AsString(), out registryAddrss);
                    //
                    // Get the register the input/output scanning parameter address registry refers to.
                    //
                    IParameter param;
                    bool isAdded = false;
                    string code = string.Empty;
                    IDataType dataType = null;
                    string parameterLabel = null;
                    // The dictionary is checked first. Only when it has no entry and the address
                    // is non-zero is the RAM configuration scanned, and the scan takes the first
                    // parameter, in enumeration order, whose persisted mbAddress matches.
                    if (!_ioScanParameters.TryGetValue(registryAddrss.ToString(CultureInfo.InvariantCulture), out param) &&
                        registryAddrss > 0)
                    {
                        // mbAddress for input output scanning might be duplicated on registers of device parameters configurations
                        foreach (IParameter parameter1 in _ramConfiguration.GetParameters())
                        {
                            IExtendedAttribute mbAddressAttribute = parameter1.GetAttribute("mbAddress");
                            if (mbAddressAttribute != null &&
                                mbAddressAttribute.PersistedValueAsString() == registryAddrss.ToString(CultureInfo.InvariantCulture))
                            {
                                param = parameter1;
                                break;
                            }
                        }
                    }
                    if (param != null)
                    {
                        // LongLabel and Mnemo are optional, and without a Mnemo the parameter Id
                        // becomes the code. A member is added only if the code is non-empty and
                        // the parameter has a Value attribute, whose data type then sizes the
                        // channel.
                        IExtendedAttribute longLabelAttribute = param.GetAttribute("LongLabel");
                        if (longLabelAttribute != null)
                        {
                            parameterLabel = longLabelAttribute.AsString();
                        }
                        IExtendedAttribute mnemoAttribute = param.GetAttribute("Mnemo");
                        if (mnemoAttribute != null && mnemoAttribute.AsString() != null)
                        {
                            code = mnemoAttribute.AsString();
                        }
                        else
                        {
                            code = param.Id;
                        }

                        if (!string.IsNullOrEmpty(code))
                        {
                            IExtendedAttribute valueAttribute = param.GetAttribute("Value");
                            if (valueAttribute != null)
                            {
                                isAdded = true;
                                dataType = valueAttribute.DataType;
                            }
                        }
                    }
                    else if (param == null && cont < lastIndex)
                    {
                        isAdded = true;
                        dataType = ((IExtendedAttribute)parameter.GetAttribute("Value")).DataType;
                        parameterLabel = "Reserved for future use";
                        code = "Reserved";
                    }
                    if (isAdded)
                    {
                        //
                        // Read and process the input/output scanning parameter type in order to
                        // calculate the bit length for each input/output channel
                        //
                        int bitLength = 16; // 16 bit default scanning channel
                        // Types outside both lists, null included, keep the 16-bit default.
                        if (dataType is Int16Type ||
                            dataType is UInt16Type ||
                            dataType is EnumType<short> ||
                            dataType is MixedType<short> ||
                                dataType is EnumType<ushort> ||
                                    dataType is MixedType<ushort>
                                    )
                        {
                            bitLength = 16;
                        }
                        else if (dataType is Int32Type ||
                                    dataType is UInt32Type ||
                                    dataType is EnumType<int> ||
                                    dataType is MixedType<int> ||
                                    dataType is EnumType<uint> ||
                                    dataType is MixedType<uint>)
                        {
                            bitLength = 32;
                        }
                        //
                        // Update Channels
                        //
                        string channelId;
                        // cont is used and then incremented, so ids run input_0, input_1 and so on
                        // (or output_...) in the order the members are added.
                        if (ioType == IOType.Input)
                        {
                            channelId = InputId + (cont++).ToString();
                        }
                        else
                        {
                            Debug.Assert(ioType == IOType.OutPut);
                            channelId = OutputId + (cont++).ToString();
                        }
                        UpdateChannelAttributes(ioType, code, parameterLabel, channelId, bitLength, etherNetProcessChannelInfo, inputOutputParameter, dataType);
                    }
                    //
                    // Continue processing while inside the range of existent input/output scanning
                    // parameters
                    //
                    if (cont > lastIndex)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Maps the data type to a member type name, adds the bit length to the total for its
        /// direction, and appends a member at the current bit offset. For example, members of 16,
        /// 32 and 16 bits get offsets 0, 16 and 48, leaving _memberPosition at 64.
        /// </summary>
        private void UpdateChannelAttributes(IOType ioType,
                                         string code,
                                         string parameterLabel,
                                         string channelId,
                                         int bitLength,
                                         EtherNetProcessChannelInfo etherNetProcessChannelInfo,
                                         Parameters inputOutputParameter,
                                         IDataType type)
        {
            string typeName = "int";
            // GenericRegisterType is checked before the signed test. Only Int16 and Int32 and
            // their enum and mixed forms become int; every other type, including the unsigned ones
            // and null, becomes unsigned.
            if (type is GenericRegisterType)
            {
                typeName = "bitString";
            }
            else if (!(type is Int16Type ||
                        type is Int32Type ||
                        type is EnumType<Int16> ||
                        type is EnumType<Int32> ||
                        type is MixedType<Int16> ||
                        type is MixedType<Int32>))
            {
                typeName = "unsigned";
            }
            if (ioType == IOType.Input)
            {
                _inputsChannelsSize = _inputsChannelsSize + bitLength;
            }
            else
            {
                _outputChannelsSize = _outputChannelsSize + bitLength;
            }

            // The member is created with the offset before it is advanced, so it occupies bits
            // _memberPosition through _memberPosition plus bitLength minus 1.
            AssemblyMemberDefinition assemblyMember = new AssemblyMemberDefinition(
                                                                    channelId,
                                                                    code,
                                                                    parameterLabel,
                                                                    typeName,
                                                                    bitLength,
                                                                    _memberPosition,
                                                                    bitLength);
            _memberPosition += bitLength;
            // The member is added to both collections. DoExecute later uses the count of
            // inputOutputParameter.AssemblyMembers as the channel's member count.
            inputOutputParameter.AddAssemblyMember(assemblyMember);
            etherNetProcessChannelInfo.AddAssemblyMemberDefinition(assemblyMember);
        }

        /// <summary>
        /// Baseline for both directions: point-to-point, fixed size, high priority and RPI 30000.
        /// The Set*ParameterValues methods call this first and then override values from the IO
        /// scanning configuration.
        /// </summary>
        private void SetParameterDefaultValues(ref Parameters parameterObjects)
        {
            parameterObjects.connectionTypeMulticast = false;
            parameterObjects.connectionTypeNULL = false;
            parameterObjects.connectionTypePoint2Point = true;
            parameterObjects.fixedSizeSupported = true;
            parameterObjects.priorityHigh = true;
            parameterObjects.priorityLow = false;
            parameterObjects.priorityScheduled = false;
            parameterObjects.rpi = 30000;
            parameterObjects.variableSizeSupported = false;
        }

        /// <summary>
        /// Maps the ConnectionType Value. Exactly "Exclusive Owner" (case-sensitive) gives
        /// DiscreteExclusiveOwner and any other value gives ListenOnly; with no configuration,
        /// parameter or attribute, the incoming name is returned unchanged.
        /// </summary>
        private string GetConnectionTypeName(string connectionName, IConfiguration ioScanningConfiguration)
        {
            IAttribute connectionTypeAttribute = ioScanningConfiguration?.GetParameter("ConnectionType")?.GetAttribute("Value");
            if (connectionTypeAttribute != null)
            {
                connectionName = connectionTypeAttribute.AsString().Equals("Exclusive Owner") ? "DiscreteExclusiveOwner" : "ListenOnly";
            }
            return connectionName;
        }

        /// <summary>
        /// Fills the originator-to-target (output) settings. Mode and fixed size are applied only
        /// when ioScanParameter exists, while priority and RPI need only the configuration; without
        /// a configuration every setting keeps its default except the transfer format.
        /// </summary>
        private void Seto2TParameterValues(IParameter ioScanParameter, ref Parameters o2t)
        {
            SetParameterDefaultValues(ref o2t);
            o2t.realTimeTransferFormat = 4; // RTF_ZERO_DATA_OPERATIONAL;
            if (_ioScanningConfiguration != null)
            {
                if (ioScanParameter != null)
                {
                    IAttribute connectionTypeAttribute = _ioScanningConfiguration?.GetParameter("OutputMode")?.GetAttribute("Value");
                    if (connectionTypeAttribute != null)
                    {
                        // Any mode other than exactly "Multicast" means point-to-point.
                        if (!"Multicast".Equals(connectionTypeAttribute.AsString()))
                        {
                            o2t.connectionTypeMulticast = false;
                            o2t.connectionTypePoint2Point = true;
                        }
                        else
                        {
                            o2t.connectionTypeMulticast = true;
                            o2t.connectionTypePoint2Point = false;
                        }
                    }
                    // OutputType is read from the IoScanParameter itself, not from the
                    // configuration, and any value other than "Fixed" turns fixed size off.
                    IAttribute affinityType = ioScanParameter?.GetAttribute("OutputType");
                    if (affinityType != null)
                    {
                        if ("Fixed".Equals(affinityType.AsString()))
                        {
                            o2t.fixedSizeSupported = true;
                        }
                        else
                        {
                            o2t.fixedSizeSupported = false;
                        }
                    }
                }

                IAttribute priority = _ioScanningConfiguration?.GetParameter("OutputPriority")?.GetAttribute("Value");
                if (priority != null)
                {
                    // Exactly one priority flag ends up true; any value other than High or Low
                    // selects scheduled.
                    if ("High".Equals(priority.AsString()))
                    {
                        o2t.priorityHigh = true;
                        o2t.priorityLow = false;
                        o2t.priorityScheduled = false;
                    }
                    else if ("Low".Equals(priority.AsString()))
                    {
                        o2t.priorityHigh = false;
                        o2t.priorityLow = true;
                        o2t.priorityScheduled = false;
                    }
                    else
                    {
                        o2t.priorityHigh = false;
                        o2t.priorityLow = false;
                        o2t.priorityScheduled = true;
                    }
                }
                IAttribute rpiAttribute = _ioScanningConfiguration.GetParameter("Output_RPI")?.GetAttribute("Value");
                if (rpiAttribute != null)
                {
                    // Convert.ToInt32 throws on a non-numeric value. The exception reaches the
                    // catch in DoExecute, and the result slot stays null.
                    o2t.rpi = Convert.ToInt32(rpiAttribute.AsString());
                }
            }
        }


        /// <summary>
        /// Follows the same steps as Seto2TParameterValues for the target-to-originator (input)
        /// direction, reading InputMode, InputType, InputPriority and Input_RPI, with transfer
        /// format 0.
        /// </summary>
        private void Sett2oParameterValues(IParameter ioScanParameter, ref Parameters t2o)
        {
            SetParameterDefaultValues(ref t2o);
            t2o.realTimeTransferFormat = 0;  // RTF Modeless
            if (_ioScanningConfiguration != null)
            {
                if (ioScanParameter != null)
                {
                    IAttribute connectionTypeAttribute = _ioScanningConfiguration?.GetParameter("InputMode")?.GetAttribute("Value");
                    if (connectionTypeAttribute != null)
                    {
                        if (!"Multicast".Equals(connectionTypeAttribute.AsString()))
                        {
                            t2o.connectionTypeMulticast = false;
                            t2o.connectionTypePoint2Point = true;
                        }
                        else
                        {
                            t2o.connectionTypeMulticast = true;
                            t2o.connectionTypePoint2Point = false;
                        }
                    }

                    IAttribute affinityType = ioScanParameter?.GetAttribute("InputType");
                    if (affinityType != null)
                    {
                        if ("Fixed".Equals(affinityType.AsString()))
                        {
                            t2o.fixedSizeSupported = true;
                        }
                        else
                        {
                            t2o.fixedSizeSupported = false;
                        }
                    }
                }

                IAttribute priority = _ioScanningConfiguration?.GetParameter("InputPriority")?.GetAttribute("Value");
                if (priority != null)
                {
                    if ("High".Equals(priority.AsString()))
                    {
                        t2o.priorityHigh = true;
                        t2o.priorityLow = false;
                        t2o.priorityScheduled = false;
                    }
                    else if ("Low".Equals(priority.AsString()))
                    {
                        t2o.priorityHigh = false;
                        t2o.priorityLow = true;
                        t2o.priorityScheduled = false;
                    }
                    else
                    {
                        t2o.priorityHigh = false;
                        t2o.priorityLow = false;
                        t2o.priorityScheduled = true;
                    }
                }
                IAttribute rpiAttribute = _ioScanningConfiguration?.GetParameter("Input_RPI")?.GetAttribute("Value");
                if (rpiAttribute != null)
                {
                    t2o.rpi = Convert.ToInt32(rpiAttribute.AsString());
                }
            }
        }
        #endregion

        #region Synchronous service implementation

        /// <summary>
        ///   Inicializa las variables locales y activa las características necesarias para lauz¡nchar el
        ///   servicio que actualizará las variables de la inicialización
        /// </summary>
        /// <returns> true si ha ido bien. En caso contrario false. </returns>
        public override bool BeforeExecute()
        {
            try
            {
                // Initialize runs here on every execution, so a change of card type or
                // configuration is picked up, and the counters start from zero.
                Initialize();
                _memberPosition = 0;
                _inputsChannelsSize = 0;
                _outputChannelsSize = 0;
            }
            catch (Exception e)
            {
                Debug.WriteLine(e);
            }

            // base.BeforeExecute is called only when initialization succeeded; a false return
            // reports the service as not ready.
            return _initialized && base.BeforeExecute();
        }

        /// <summary>
        /// Actualiza las variables necesarias para rellenar el diccionario de propiedades EN1 y SD2 cuando
        /// se ha producido un refreshed para todos los nodos
        /// </summary>
        protected override object[] DoExecute(params object[] arguments)
        {
            // A single output slot, which stays null unless the whole channel info was built.
            const ushort objectCount = 1;
            object[] result = new object[objectCount];
            try
            {
                // The flag is false when the O1CT listener fired after BeforeExecute, so the model
                // and configuration are re-read before the build.
                if (!_initialized)
                {
                    Initialize();
                }
                if (_initialized)
                {
                    //
                    // Get Channels information
                    //
                    const int maxLengthChannelTag = 14;
                    IParameter ioScanParameter = null;
                    string profilePath = string.Empty;
                    string cipConnectionName = string.Empty;
                    string connectionType = string.Empty;
                    if (_ioScanningConfiguration != null)
                    {
                        ioScanParameter = _ioScanningConfiguration.GetParameter(IoScanParameter);
                        // The profile path is null when the parameter or attribute is missing; the
                        // IsNullOrEmpty check below covers both null and empty.
                        profilePath = _ioScanningConfiguration.GetParameter(EthernetProfilePath)?.GetAttribute("Value")?.AsString();
                    }
                    // The mapped name goes to the connection's ConnectionNameString, while the
                    // ChannelInfo objects below receive cipConnectionName.
                    connectionType = GetConnectionTypeName(cipConnectionName, _ioScanningConfiguration);
                    //
                    // Originator2TargetParameters - Output (Write Assembly Members).
                    //
                    Parameters o2t = new Parameters();
                    Seto2TParameterValues(ioScanParameter, ref o2t);
                    //
                    // Target2OriginatorParameters - Input (Read Assembly Members).
                    //
                    Parameters t2o = new Parameters();
                    Sett2oParameterValues(ioScanParameter, ref t2o);

                    // Cyclic trigger, class 3, exclusive-owner transport on the client side, fixed
                    // whatever the configuration says.
                    TriggerAndTransport triggerAndTransport = new TriggerAndTransport
                    {
                        ClassType = ClassType.Class3,
                        Server = false,
                        TransportTypeExclusiveOwner = true,
                        TriggerApplication = false,
                        TriggerChangeOfState = false,
                        TriggerCyclic = true
                    };

                    // Node id and ePath are constants; the two per-direction parameter sets built
                    // above are attached to the connection.
                    CIPConnection cipConnection = new CIPConnection(triggerAndTransport)
                    {
                        ConnectionNameString = connectionType,
                        NodeId = CipConNodeId,
                        ePath = CipConePath,
                        Originator2TargetParameters = o2t,
                        Target2OriginatorParameters = t2o
                    };
                    EtherNetProcessChannelInfo etherNetProcessChannelInfo = new EtherNetProcessChannelInfo();
                    etherNetProcessChannelInfo.AddCurrentConnection(cipConnection);

                    // The subgroup names were chosen by SetIoScanningConfiguration from the card
                    // type. If either subgroup is missing, no members are added and the bit totals
                    // stay 0.
                    IGroup inputScanGroup = _ioScanningGroup?.GetSubgroup(_inputScanningParametersName);
                    IGroup outputScanGroup = _ioScanningGroup?.GetSubgroup(_outputScanningParametersName);

                    if (inputScanGroup != null && outputScanGroup != null)
                    {
                        _memberPosition = 0;
                        _inputsChannelsSize = 0;
                        _outputChannelsSize = 0;

                        // The output-scanning subgroup produces the Input channels on t2o, and the
                        // input-scanning subgroup produces the OutPut channels on o2t.
                        // _memberPosition is reset between the two calls so each assembly's
                        // members start at bit 0, while the two size totals stay separate.
                        ProcessChannelParameters(outputScanGroup, etherNetProcessChannelInfo, t2o, IOType.Input);
                        _memberPosition = 0;
                        ProcessChannelParameters(inputScanGroup, etherNetProcessChannelInfo, o2t, IOType.OutPut);
                    }

                    // With an empty or missing profile path, Size is not set here.
                    if (!string.IsNullOrEmpty(profilePath))
                    {
                        // The constant profile value fixes both sizes at 64. Otherwise the sizes
                        // are bytes computed from the bit totals: input members of 16, 32 and 16
                        // bits give 64 bits and a t2o.Size of 8. Members are 16 or 32 bits, so the
                        // division by 8 does not truncate.
                        if (profilePath.Equals(CurrentProfileValue))
                        {
                            o2t.Size = 64;
                            t2o.Size = 64;
                        }
                        else
                        {
                            o2t.Size = _outputChannelsSize / 8;
                            t2o.Size = _inputsChannelsSize / 8;
                        }
                    }

                    // The member count comes from the assembly members added by
                    // ProcessChannelParameters, so this step must come after those calls.
                    o2t.ChannelInfo = new ChannelInfo(OutputChannelName,
                                                      OutputChannelId,
                                                      OutputChannelTag,
                                                      false,
                                                      StructuredDataType,
                                                      o2t.AssemblyMembers.Count,
                                                      OutputSignalType,
                                                      maxLengthChannelTag,
                                                      cipConnectionName);

                    t2o.ChannelInfo = new ChannelInfo(InputChannelName,
                                                      InputChannelId,
                                                      InputChannelTag,
                                                      false,
                                                      StructuredDataType,
                                                      t2o.AssemblyMembers.Count,
                                                      InputSignalType,
                                                      maxLengthChannelTag,
                                                      cipConnectionName);

                    result[0] = etherNetProcessChannelInfo;
                }
                // Cleared even when the build did not run; EndExecute and BeforeExecute reset the
                // counters as well.
                _outputChannelsSize = 0;
            }
            catch (Exception e)
            {
                // Because result[0] is assigned only after every step succeeded, any exception
                // caught here leaves the slot null.
                Debug.WriteLine(e);
            }
            return result;
        }

        /// <summary>
        ///   Invocado cuando la ejecución del servicio de GetAvaliableChannels ha ido bien, de ello se
        ///   desprenderá si el resto de propiedades se debe reescaneat o no
        /// </summary>
        public override void EndExecute()
        {
            // Resets the per-run counters and detaches the O1CT listener attached by Initialize.
            // The next BeforeExecute attaches it again through Initialize if initialization
            // succeeds.
            _memberPosition = 0;
            _inputsChannelsSize = 0;
            _outputChannelsSize = 0;
            if (_ramConfiguration != null)
            {
                IExtendedAttribute o1CtParameter = O1CTParameter?.GetAttribute("Value");
                if (o1CtParameter != null)
                {
                    _o1ctParameterAttribute = o1CtParameter;
                    _o1ctParameterAttribute.ValueChanged -= O1CTParameterValueChanged;
                }
            }
            base.EndExecute();
        }
        #endregion
    }
}
