/*
 * Builds a description of the device's EtherNet/IP I/O channels as a synchronous service.
 * DoExecute reads the IO scanning settings from the "DeviceParameters" model and lays them over
 * fixed defaults to fill the Originator->Target and Target->Originator connection parameters,
 * which it wraps in one CIP connection. It then walks two subgroups of the IOScanning group,
 * resolves each entry's number to a device parameter and adds each one as an assembly member at a
 * running bit offset. The counters memberPosition, inputsChannelsSize and outputChannelsSize are
 * instance state shared by DoExecute, ProcessChannelParameters and UpdateChannelAttributes. They
 * are reset in BeforeExecute, before each group and in EndExecute, and when initialization fails
 * the single result slot stays null.
 */
using ArchitectureLayer.Services;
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
using System.Linq;
using Tools.EIP;
using System.Globalization;

namespace ATS48PlusServicesCommon
{
    /// <summary>
    /// Synchronous service whose one result is an EtherNetProcessChannelInfo holding the CIP
    /// connection and every assembly member created during the call.
    /// </summary>
    public class GetEtherNetIPChannels : SynchronousService
    {
        #region private declarations

        /// <summary>
        /// Null when the service owner is not a DeviceBrick, in which case Initialize never sets
        /// initialized and no channels are produced.
        /// </summary>
        private readonly DeviceBrick deviceBrick;
        private readonly AdvanceEthernetDataHandler advanceEthernetData;
        /// <summary>
        /// Filled by Initialize; its "InPutAdvanceScanningParameters" and
        /// "OutPutAdvanceScanningParameters" subgroups list the numbers of the parameters to map.
        /// </summary>
        private IGroup ioScanningGroup;
        private IGroup ioScanParametersGroup;
        /// <summary>
        /// Searched by "mbAddress" when a number is not found in IOScanParameters.
        /// </summary>
        private IConfiguration ramConfiguration;
        private IConfiguration ioScanningConfiguration;
        /// <summary>
        /// Parameters keyed by their number as an invariant-culture string, consulted before the
        /// RAM search; an empty dictionary when the IOScanParametersGroup group is absent.
        /// </summary>
        private Dictionary<string, IParameter> IOScanParameters;
        private const string Value = "Value";
        private const string InputId = "input_";
        private const string OutputId = "output_";
        private const string ServiceId = "GetEtherNetIPChannels";

        private const string OUTPUT_CHANNEL_NAME = @"ATS480_OUTPUT_CHANNEL";
        private const string OUTPUT_CHANNEL_ID = @"ATS480_OUTPUT_Channel";
        private const string OUTPUT_CHANNEL_TAG = @"ATS480_OUTPUT_CHANNEL_TAG";
        private const string INPUT_CHANNEL_NAME = @"ATS480_INPUT_CHANNEL";
        private const string INPUT_CHANNEL_ID = @"ATS480_INPUT_Channel";
        private const string INPUT_CHANNEL_TAG = @"ATS480_INPUT_CHANNEL_TAG";

        /// <summary>
        /// Bit offset at which the next assembly member starts inside the assembly being built;
        /// UpdateChannelAttributes advances it by each member's bit length.
        /// </summary>
        private int memberPosition;
        /// <summary>
        /// Total bits of members added with IOType.Input; DoExecute divides it by 8 to get the
        /// Target-&gt;Originator size in bytes.
        /// </summary>
        private int inputsChannelsSize;
        private int outputChannelsSize;
        /// <summary>
        /// Set to true once the model parts are found and never cleared afterwards.
        /// </summary>
        private bool initialized;

        /// <summary>
        /// Selects the "input_" or "output_" channel id prefix and which size counter a member adds
        /// to.
        /// </summary>
        private enum IOType
        {
            Input,
            OutPut
        }
        #endregion  private declarations

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="serviceOwner"> The service owner </param>
        public GetEtherNetIPChannels(IServiceOwner serviceOwner) : base(ServiceId, serviceOwner)
        {
            // The as-cast gives null for any other owner type instead of throwing.
            deviceBrick = serviceOwner as DeviceBrick;
            advanceEthernetData = new AdvanceEthernetDataHandler(deviceBrick);
        }

        #region ISyncService Implementation

        /// <summary>
        /// Loads the model parts and clears the counters so that no values carry over from an
        /// earlier run.
        /// </summary>
        public override bool BeforeExecute()
        {
            Initialize();

            memberPosition = 0;
            inputsChannelsSize = 0;
            outputChannelsSize = 0;
            // Because of the short-circuit, the base check is skipped entirely when initialization
            // failed.
            return initialized && base.BeforeExecute();
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            // One slot, left null when initialization fails.
            var results = new object[1];
            if (!initialized)
            {
                // Retries in case the model was not yet available when BeforeExecute ran.
                Initialize();
            }
            if (initialized)
            {
                // Passed unchanged to both ChannelInfo objects built at the end.
                var ioScanningChannelTagAssembly = 14;
                IParameter ioScanParameter = null;

                var ioScanSize = string.Empty;
                var ioScanType = string.Empty;
                var connectionNameString = string.Empty;

                if (ioScanningConfiguration != null)
                {
                    ioScanParameter = ioScanningConfiguration.GetParameter("IoScanParameter");

                    // Read from "EthernetProfilePath"; later a value of "100" selects fixed
                    // 64-byte sizes instead of sizes computed from the members.
                    ioScanSize = ioScanningConfiguration.GetParameter("EthernetProfilePath")?.GetAttribute(Value)?.AsString();
                }

                var connectionType = ioScanningConfiguration?.GetParameter("ConnectionType")?.GetAttribute(Value)?.AsString();

                if (connectionType != null)
                {
                    // "Exclusive Owner" maps to "DiscreteExclusiveOwner" and any other non-null
                    // value maps to "ListenOnly"; without the attribute the name stays empty.
                    connectionNameString = !connectionType.Equals("Exclusive Owner") ? "ListenOnly" : "DiscreteExclusiveOwner";
                }

                var parametersToTarget = new Parameters();
                // Every setting starts from the defaults, so each missing configuration attribute
                // simply keeps its default value.
                SetParameterDefaultValues(ref parametersToTarget);
                parametersToTarget.realTimeTransferFormat = 4;

                // Populate the Originator->Target (O2T) parameters
                if (ioScanningConfiguration != null)
                {
                    if (ioScanParameter != null)
                    {
                        // Only the exact string "Multicast" selects multicast; any other value
                        // selects point-to-point.
                        var outputMode = ioScanningConfiguration?.GetParameter("OutputMode")?.GetAttribute(Value);
                        if (outputMode != null)
                        {
                            if (!"Multicast".Equals(outputMode.AsString()))
                            {
                                parametersToTarget.connectionTypeMulticast = false;
                                parametersToTarget.connectionTypePoint2Point = true;
                            }
                            else
                            {
                                parametersToTarget.connectionTypeMulticast = true;
                                parametersToTarget.connectionTypePoint2Point = false;
                            }
                        }
                        // The Fixed/variable choice is read from the IoScanParameter attribute,
                        // while mode, priority and RPI come from the configuration itself.
                        var outputType = ioScanParameter?.GetAttribute("OutputType");
                        if (outputType != null)
                        {
                            if ("Fixed".Equals(outputType.AsString()))
                            {
                                parametersToTarget.fixedSizeSupported = true;
                            }
                            else
                            {
                                parametersToTarget.fixedSizeSupported = false;
                            }
                        }
                    }

                    var outputPriority = ioScanningConfiguration?.GetParameter("OutputPriority")?.GetAttribute(Value);
                    if (outputPriority != null)
                    {
                        // "High" and "Low" match exactly, and any other string falls through to
                        // scheduled priority, so exactly one of the three flags is true.
                        if ("High".Equals(outputPriority.AsString()))
                        {
                            parametersToTarget.priorityHigh = true;
                            parametersToTarget.priorityLow = false;
                            parametersToTarget.priorityScheduled = false;
                        }
                        else if ("Low".Equals(outputPriority.AsString()))
                        {
                            parametersToTarget.priorityHigh = false;
                            parametersToTarget.priorityLow = true;
                            parametersToTarget.priorityScheduled = false;
                        }
                        else
                        {
                            parametersToTarget.priorityHigh = false;
                            parametersToTarget.priorityLow = false;
                            parametersToTarget.priorityScheduled = true;
                        }
                    }

                    var outputRPI = ioScanningConfiguration.GetParameter("Output_RPI")?.GetAttribute(Value);
                    if (outputRPI != null)
                    {
                        // Convert.ToInt32 returns 0 for a null string and throws FormatException
                        // for text that is not an integer.
                        parametersToTarget.rpi = Convert.ToInt32(outputRPI.AsString());
                    }
                }

                // Populate the Target->Originator (T2O) parameters
                var parametersToOriginator = new Parameters();
                SetParameterDefaultValues(ref parametersToOriginator);
                // The Target->Originator block repeats the Originator->Target logic with the
                // Input* attributes, but uses a transfer format of 0 instead of 4.
                parametersToOriginator.realTimeTransferFormat = 0;

                if (ioScanningConfiguration != null)
                {
                    if (ioScanParameter != null)
                    {
                        var inputMode = ioScanningConfiguration?.GetParameter("InputMode")?.GetAttribute(Value);
                        if (inputMode != null)
                        {
                            if (!"Multicast".Equals(inputMode.AsString()))
                            {
                                parametersToOriginator.connectionTypeMulticast = false;
                                parametersToOriginator.connectionTypePoint2Point = true;
                            }
                            else
                            {
                                parametersToOriginator.connectionTypeMulticast = true;
                                parametersToOriginator.connectionTypePoint2Point = false;
                            }
                        }

                        var inputType = ioScanParameter?.GetAttribute("InputType");
                        if (inputType != null)
                        {
                            if ("Fixed".Equals(inputType.AsString()))
                            {
                                parametersToOriginator.fixedSizeSupported = true;
                            }
                            else
                            {
                                parametersToOriginator.fixedSizeSupported = false;
                            }
                        }
                    }

                    var inputPriority = ioScanningConfiguration?.GetParameter("InputPriority")?.GetAttribute(Value);
                    if (inputPriority != null)
                    {
                        if ("High".Equals(inputPriority.AsString()))
                        {
                            parametersToOriginator.priorityHigh = true;
                            parametersToOriginator.priorityLow = false;
                            parametersToOriginator.priorityScheduled = false;
                        }
                        else if ("Low".Equals(inputPriority.AsString()))
                        {
                            parametersToOriginator.priorityHigh = false;
                            parametersToOriginator.priorityLow = true;
                            parametersToOriginator.priorityScheduled = false;
                        }
                        else
                        {
                            parametersToOriginator.priorityHigh = false;
                            parametersToOriginator.priorityLow = false;
                            parametersToOriginator.priorityScheduled = true;
                        }
                    }

                    var inputRPI = ioScanningConfiguration.GetParameter("Input_RPI")?.GetAttribute(Value);
                    if (inputRPI != null)
                    {
                        parametersToOriginator.rpi = Convert.ToInt32(inputRPI.AsString());
                    }
                }

                // Create the Connection Path details at the CIP-Ethernet level
                var triggerAndTransportProperties = new TriggerAndTransport
                {
                    ClassType = ClassType.Class1,
                    Server = false, //Client
                    TransportTypeExclusiveOwner = true, //Default Exclusive
                    TriggerApplication = false, //Default NOT
                    TriggerChangeOfState = false, //Default Cyclic
                    TriggerCyclic = true
                };

                // Create the CIP Connection Details - To be used for opening the connections
                CIPConnection cipConnectionDetails = new CIPConnection(triggerAndTransportProperties)
                {
                    ConnectionNameString = connectionNameString,
                    NodeId = "ATS480_Adv_EIP",
                    ePath = "34040000000000000000200424032c642c65800000",
                    Originator2TargetParameters = parametersToTarget,
                    Target2OriginatorParameters = parametersToOriginator
                };

                // Create an Entry for channel details - To be used for Address Description
                var etherNetProcessChannelInfo = new EtherNetProcessChannelInfo();
                // The connection is registered before any members are added; the member
                // definitions are added to this same object by UpdateChannelAttributes.
                etherNetProcessChannelInfo.AddCurrentConnection(cipConnectionDetails);

                IGroup ioScanInput = ioScanningGroup?.GetSubgroup("InPutAdvanceScanningParameters");
                IGroup ioScanOutput = ioScanningGroup?.GetSubgroup("OutPutAdvanceScanningParameters");
                // Both subgroups must exist; otherwise no members are added, both size counters
                // stay 0 and the computed sizes become 0.
                if ((ioScanInput != null) && (ioScanOutput != null))
                {
                    memberPosition = 0;
                    inputsChannelsSize = 0;
                    outputChannelsSize = 0;
                    // The "OutPut" subgroup is mapped with IOType.Input into the
                    // Target->Originator parameters, so its members get "input_" ids and count
                    // toward inputsChannelsSize.
                    ProcessChannelParameters(ioScanOutput, etherNetProcessChannelInfo, parametersToOriginator, IOType.Input);
                    // Each assembly's offsets restart at bit 0, while the two size counters stay
                    // separate and need no reset here.
                    memberPosition = 0;
                    ProcessChannelParameters(ioScanInput, etherNetProcessChannelInfo, parametersToTarget, IOType.OutPut);
                }
                // Runs after both groups are processed, so the counters already hold the final bit
                // totals.
                if (!string.IsNullOrEmpty(ioScanSize))
                {
                        if (ioScanSize.Equals("100"))
                        {
                            parametersToTarget.Size = 64;
                            parametersToOriginator.Size = 64;
                        }
                        else
                        {
                            // Integer division of bits by 8; for example, three 16-bit members and
                            // one 32-bit member give 80 bits, which is a size of 10.
                            parametersToTarget.Size = outputChannelsSize / 8;
                            parametersToOriginator.Size = inputsChannelsSize / 8;
                        }
                }

                // Built after the members were added, so AssemblyMembers.Count matches the number
                // of channels created.
                parametersToTarget.ChannelInfo = new ChannelInfo(OUTPUT_CHANNEL_NAME, OUTPUT_CHANNEL_ID, OUTPUT_CHANNEL_TAG,
                false, "structured", parametersToTarget.AssemblyMembers.Count, "output", ioScanningChannelTagAssembly, ioScanType);
                parametersToOriginator.ChannelInfo = new ChannelInfo(INPUT_CHANNEL_NAME, INPUT_CHANNEL_ID, INPUT_CHANNEL_TAG,
                false, "structured", parametersToOriginator.AssemblyMembers.Count, "input", ioScanningChannelTagAssembly, ioScanType);

                results[0] = etherNetProcessChannelInfo;
            }
            return results;
        }

        /// <summary>
        /// Clears the shared counters so that the next run starts from zero even if BeforeExecute
        /// is bypassed.
        /// </summary>
        public override void EndExecute()
        {
            memberPosition = 0;
            inputsChannelsSize = 0;
            outputChannelsSize = 0;
            base.EndExecute();
        }
        #endregion ISyncService Implementation

        #region private methods
        /// <summary>
        /// Looks up the model parts. It sets initialized only when the RAM configuration, the
        /// IOScanning group and the IOScanningConfiguration are all present, and the
        /// IOScanParametersGroup stays optional.
        /// </summary>
        private void Initialize()
        {
            if (deviceBrick?.ParametersManager != null)
            {
                IModel model = deviceBrick.ParametersManager.GetModel("DeviceParameters");
                if (model != null)
                {
                    ioScanningGroup = model.GetGroup("IOScanning");
                    ioScanParametersGroup = model.GetGroup("IOScanParametersGroup");
                    ramConfiguration = model.GetConfiguration("RAM");
                    ioScanningConfiguration = model.GetConfiguration("IOScanningConfiguration");

                    if (deviceBrick != null && ramConfiguration != null && ioScanningGroup != null && ioScanningConfiguration != null)
                    {
                        initialized = true;
                    }

                    if (ioScanParametersGroup != null)
                    {
                        // The helper converts the group's parameter list into the number-keyed
                        // lookup used by ProcessChannelParameters.
                        IOScanParameters = advanceEthernetData.GetIOScanParametersGroupParameter(ioScanParametersGroup.GetParameters());
                    }
                    else
                    {
                        IOScanParameters = new Dictionary<string, IParameter>();
                    }
                }
            }
        }

        /// <summary>
        /// Converts the entries of one subgroup into assembly members. Each entry's Value holds a
        /// parameter number, which is resolved through IOScanParameters or else through RAM
        /// "mbAddress". A number with no match becomes a "Reserved" placeholder while it still lies
        /// before the last non-zero entry.
        /// </summary>
        private void ProcessChannelParameters(IGroup ioScanGroup, EtherNetProcessChannelInfo etherNetProcessChannelInfo, Parameters inputOutputParameter, IOType ioType)
        {
            ushort inputOutputMemberNumber = 0;
            ushort ioscanParameterVisibleNumber = 0;
            var ioscCount = 0;
            IList<IParameter> parameters = ioScanGroup.GetParameters();
            // Finds the index of the last entry whose Value parses to a non-zero ushort; for
            // values 5, 0, 12, 0 the ioscCount is 2.
            for (int i = 0; i < parameters.Count; i++)
            {
                var extendedAttribute = parameters[i].GetAttribute(Value);
                if (extendedAttribute != null)
                {
                    if (ushort.TryParse(extendedAttribute.AsString(), out ioscanParameterVisibleNumber))
                    {
                        if (ioscanParameterVisibleNumber > 0)
                        {
                            ioscCount = i;
                        }
                    }
                }
            }

            // Only the ushort out-variable is reused here; from this point the loop uses
            // modelParameterNumber instead.
            ioscanParameterVisibleNumber = 0;
            foreach (var modelParameter in ioScanGroup.GetParameters())
            {
                var extendedAttribute = modelParameter.GetAttribute(Value);
                if (extendedAttribute != null)
                {
                    // If the text does not parse, the number is 0, which skips the RAM search and
                    // usually leads to a placeholder.
                    ushort.TryParse(extendedAttribute.AsString(), out var modelParameterNumber);
                    IParameter parameter;
                    // When the lookup fails, TryGetValue leaves parameter null; the RAM search
                    // runs only for non-zero numbers and stops at the first address match.
                    if (!IOScanParameters.TryGetValue(modelParameterNumber.ToString(CultureInfo.InvariantCulture), out parameter)
                    && modelParameterNumber > 0)
                    {
                        foreach (var ramParameter in ramConfiguration.GetParameters())
                        {
                            var extendedAttributeRam = ramParameter.GetAttribute("mbAddress");
                            if (extendedAttributeRam != null && extendedAttributeRam.PersistedValueAsString() == modelParameterNumber.ToString(CultureInfo.InvariantCulture))
                            {
                                parameter = ramParameter;
                                break;
                            }
                        }
                    }
                    bool include = false;
                    string key = string.Empty;
                    IDataType dataType = null;
                    string label = null;
                    if (parameter != null)
                    {
                        // The long label becomes the member's label, and the Mnemo, or else the
                        // parameter Id, becomes its code.
                        var extendedAttributeMnemo = parameter.GetAttribute("LongLabel");
                        if (extendedAttributeMnemo != null)
                        {
                            label = extendedAttributeMnemo.AsString();
                        }

                        var extendedAttributeMessage = parameter.GetAttribute("Mnemo");
                        if (extendedAttributeMessage?.AsString() != null)
                        {
                            key = extendedAttributeMessage.AsString();
                        }
                        else
                        {
                            key = parameter.Id;
                        }

                        // A found parameter is skipped, and gets no placeholder, when it has an
                        // empty key or no Value attribute.
                        if (!string.IsNullOrEmpty(key))
                        {
                            var attribute = parameter.GetAttribute(Value);
                            if (attribute != null)
                            {
                                include = true;
                                dataType = attribute.DataType;
                            }
                        }
                    }
                    else if (parameter == null && inputOutputMemberNumber < ioscCount)
                    {
                        // The placeholder keeps the slot's position in the assembly, taking its
                        // data type from the subgroup entry itself.
                        include = true;
                        dataType = modelParameter.GetAttribute("Value").DataType;
                        label = "Reserved for future use";
                        key = "Reserved";
                    }
                    if (include)
                    {
                        // The bit length defaults to 16; only the 32-bit integer, enum and mixed
                        // types widen it to 32.
                        var bitLength = 16;
                        if ((dataType is Int16Type) || (dataType is UInt16Type) || (dataType is EnumType<short>)
                            || (dataType is MixedType<short>) || (dataType is EnumType<ushort>) || (dataType is MixedType<ushort>))
                        {
                            bitLength = 16;
                        }
                        else if ((dataType is Int32Type) || (dataType is UInt32Type) || (dataType is EnumType<int>)
                            || (dataType is MixedType<int>) || (dataType is EnumType<uint>) || (dataType is MixedType<uint>))
                        {
                            bitLength = 32;
                        }

                        // The post-increment counts only included members, so the ids run input_0,
                        // input_1 and so on without gaps.
                        var channelId = ioType == IOType.Input ? InputId + inputOutputMemberNumber++ : OutputId + inputOutputMemberNumber++;
                        this.UpdateChannelAttributes(ioType, key, label, channelId,
                            bitLength, etherNetProcessChannelInfo, inputOutputParameter, dataType);
                    }
                    // With values 5, 0, 12 (ioscCount 2), if 5 and 12 resolve, the members are 5,
                    // a Reserved placeholder and 12; the counter then reaches 3, which is greater
                    // than 2, and the loop stops.
                    if (inputOutputMemberNumber > ioscCount)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Creates one assembly member at the current bit offset, adds its length to the size
        /// counter chosen by ioType, and records the member both in the direction's Parameters and
        /// in the channel info.
        /// </summary>
        private void UpdateChannelAttributes(IOType ioType, string code, string parameterLabel, string channelId,
            int bitLength, EtherNetProcessChannelInfo etherNetProcessChannelInfo, Parameters inputOutputParameter, IDataType type)
        {
            var dataType = "int";
            // GenericRegisterType maps to "bitString", the signed 16- and 32-bit kinds map to
            // "int", and every other type, including a null type, maps to "unsigned".
            if (type is GenericRegisterType)
            {
                dataType = "bitString";
            }
            else if (!((type is Int16Type) || (type is Int32Type) || (type is EnumType<short>) || (type is EnumType<int>)
                     || (type is MixedType<short>) || (type is MixedType<int>) || (type is GenericRegisterType)))
            {
                dataType = "unsigned";
            }
            if (ioType == IOType.Input)
            {
                inputsChannelsSize += bitLength;
            }
            else
            {
                outputChannelsSize += bitLength;
            }

            // For members of 16, 32 and 16 bits, the positions come out as 0, 16 and 48, and
            // memberPosition ends at 64.
            var member = new AssemblyMemberDefinition(channelId, code, parameterLabel, dataType, bitLength, memberPosition, bitLength);
            memberPosition += bitLength;
            inputOutputParameter.AddAssemblyMember(member);
            etherNetProcessChannelInfo.AddAssemblyMemberDefinition(member);
        }

        /// <summary>
        /// Sets the starting values, which are point-to-point, fixed size, high priority and an RPI
        /// of 30000, before DoExecute overrides them with any configured values.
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
        #endregion private methods
    }
}
