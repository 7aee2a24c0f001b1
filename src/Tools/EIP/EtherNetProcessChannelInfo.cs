/*
 * Models a process channel with its CIP connections in memory. EtherNetProcessChannelInfo keeps
 * lists of connections and of assembly member definitions. Each CIPConnection holds its
 * TriggerAndTransport settings plus one Parameters object per direction, and each Parameters
 * object lists the members carried that way together with its ChannelInfo. Me.Sample assembles one
 * channel in the order the types require: trigger settings first, since CIPConnection takes them
 * only in its constructor, then both direction parameters, then the members, each registered on
 * its direction and on the channel. Add methods only drop null and check neither duplicates nor
 * consistency between lists.
 */
namespace Tools.EIP
{
    using System.Collections.Generic;

    /// <summary>
    /// Sample keeps every object in locals and returns nothing; it works as an example of how the
    /// types below are assembled.
    /// </summary>
    public class Me
    {
        public void Sample()
        {
            EtherNetProcessChannelInfo channelInfo = new EtherNetProcessChannelInfo();

            TriggerAndTransport connectionInfo = new TriggerAndTransport();
            // ClassType values are combined with a bitwise OR, so the connection carries both
            // Class1 and Class2 at once.
            connectionInfo.ClassType = ClassType.Class1 | ClassType.Class2;
            connectionInfo.Server = true;
            connectionInfo.TransportTypeExclusiveOwner = true;
            connectionInfo.TriggerApplication = false;
            connectionInfo.TriggerChangeOfState = false;

            Parameters Originator2TargetParameters = new Parameters();
            // The nine positional arguments map in order to Name, ID, Tag,
            // ProtectedByChannelAssignment, DataType, AssemblySize, SignalType, ServiceCode and
            // EPath. Here AssemblySize is 16, while the input side below uses 22.
            Originator2TargetParameters.ChannelInfo = new ChannelInfo("Connection1_OUTPUT_CHANNEL", 
                                                                      "OUT", 
                                                                      "Connection1_OUTPUT_CHANNEL_TAG", 
                                                                      false, 
                                                                      "structured", 
                                                                      16, 
                                                                      "output", 
                                                                      14, 
                                                                      "34040000000000000000200424032C662C65");
            // Size is stored separately from ChannelInfo.AssemblySize (2 here against 16), and no
            // code ties the two together.
            Originator2TargetParameters.Size = 2;
            // The three connection-type flags and the three priority flags are independent
            // booleans, and nothing enforces one per group. Here all connection types are false
            // and only priorityHigh is true.
            Originator2TargetParameters.connectionTypeMulticast = false;
            Originator2TargetParameters.connectionTypeNULL = false;
            Originator2TargetParameters.connectionTypePoint2Point = false;
            Originator2TargetParameters.fixedSizeSupported = true;
            Originator2TargetParameters.priorityHigh = true;
            Originator2TargetParameters.priorityLow = false;
            Originator2TargetParameters.priorityScheduled = false;
            Originator2TargetParameters.realTimeTransferFormat = 0;
            // Both directions use the same rpi of 3000, stored exactly as given.
            Originator2TargetParameters.rpi = 3000;
            Originator2TargetParameters.variableSizeSupported = false;

            Parameters Target2OriginatorParameters = new Parameters();
            Target2OriginatorParameters.ChannelInfo = new ChannelInfo("Connection1_INPUT_CHANNEL", 
                                                                      "IN", 
                                                                      "Connection1_INPUT_CHANNEL_ID", 
                                                                      false, 
                                                                      "structured", 
                                                                      22, 
                                                                      "input", 
                                                                      14, 
                                                                      "34040000000000000000200424032C662C65");
            Target2OriginatorParameters.Size = 40;
            Target2OriginatorParameters.connectionTypeMulticast = false;
            Target2OriginatorParameters.connectionTypeNULL = false;
            Target2OriginatorParameters.connectionTypePoint2Point = false;
            Target2OriginatorParameters.fixedSizeSupported = true;
            Target2OriginatorParameters.priorityHigh = true;
            Target2OriginatorParameters.priorityLow = false;
            Target2OriginatorParameters.priorityScheduled = false;
            Target2OriginatorParameters.realTimeTransferFormat = 0;
            Target2OriginatorParameters.rpi = 3000;
            Target2OriginatorParameters.variableSizeSupported = false;

            // The trigger settings can be supplied only here; CIPConnection exposes them read-only
            // afterwards, though the object itself stays mutable.
            CIPConnection NERAConnection = new CIPConnection(connectionInfo);
            NERAConnection.ConnectionNameString = "SampleConnection";
            NERAConnection.NodeId = "NERA_EIP";
            NERAConnection.ePath = "34040000000000000000200424642C662C65800000";
            // The connection is added before its parameters are assigned. This works because the
            // list holds a reference to the same object, so the assignments below are visible
            // through channelInfo.CurrentConnections.
            channelInfo.AddCurrentConnection(NERAConnection);
            NERAConnection.Originator2TargetParameters = Originator2TargetParameters;
            NERAConnection.Target2OriginatorParameters = Target2OriginatorParameters;

            // Arguments are id, tag, descriptor, data type, bit length, position and size.
            // Positions 0, 16 and 32 follow from 0 + 16 and 16 + 16, so the last member ends at 32
            // + 32 = 64.
            AssemblyMemberDefinition _P_Channel0 = new AssemblyMemberDefinition("P_Channel0",
                                                                                "P_Channel0",
                                                                                "",
                                                                                "int",
                                                                                16,
                                                                                0,
                                                                                16);
            AssemblyMemberDefinition _P_Channel1 = new AssemblyMemberDefinition("P_Channel1",
                                                                                "P_Channel2",
                                                                                "",
                                                                                "int",
                                                                                16,
                                                                                16,
                                                                                16);
            AssemblyMemberDefinition _P_Channel2 = new AssemblyMemberDefinition("P_Channel2",
                                                                                "P_Channel3",
                                                                                "",
                                                                                "float",
                                                                                32,
                                                                                32,
                                                                                32);

            // The _Back members repeat the same layout under _out names. They go to the
            // originator-to-target parameters, while the first three go to target-to-originator.
            AssemblyMemberDefinition _P_Channel0_Back = new AssemblyMemberDefinition("P_Channel0_out",
                                                                                     "P_Channel0_out",
                                                                                     "",
                                                                                     "int",
                                                                                     16,
                                                                                     0,
                                                                                     16);
            AssemblyMemberDefinition _P_Channel1_Back = new AssemblyMemberDefinition("P_Channel1_out",
                                                                                     "P_Channel2_out",
                                                                                     "",
                                                                                     "int",
                                                                                     16,
                                                                                     16,
                                                                                     16);
            AssemblyMemberDefinition _P_Channel2_Back = new AssemblyMemberDefinition("P_Channel2_out",
                                                                                     "P_Channel3_out",
                                                                                     "",
                                                                                     "float",
                                                                                     32,
                                                                                     32,
                                                                                     32);
            Originator2TargetParameters.AddAssemblyMember(_P_Channel0_Back);
            Originator2TargetParameters.AddAssemblyMember(_P_Channel1_Back);
            Originator2TargetParameters.AddAssemblyMember(_P_Channel2_Back);
            Target2OriginatorParameters.AddAssemblyMember(_P_Channel0);
            Target2OriginatorParameters.AddAssemblyMember(_P_Channel1);
            Target2OriginatorParameters.AddAssemblyMember(_P_Channel2);

            // The same six instances are also registered on the channel, so its list shares them
            // with the two Parameters lists: six entries in total, three per direction.
            channelInfo.AddAssemblyMemberDefinition(_P_Channel0);
            channelInfo.AddAssemblyMemberDefinition(_P_Channel1);
            channelInfo.AddAssemblyMemberDefinition(_P_Channel2);
            channelInfo.AddAssemblyMemberDefinition(_P_Channel0_Back);
            channelInfo.AddAssemblyMemberDefinition(_P_Channel1_Back);
            channelInfo.AddAssemblyMemberDefinition(_P_Channel2_Back);
        }
    }

    /// <summary>
    /// Settings for one direction of a connection, plus the assembly members sent in that
    /// direction.
    /// </summary>
    public class Parameters
    {
        /// <summary>
        /// Filled only through AddAssemblyMember or through AssemblyMembers, which returns this
        /// same list.
        /// </summary>
        private readonly List<AssemblyMemberDefinition> assemblyMembers = new List<AssemblyMemberDefinition>();

        public int rpi { get; set; }

        public bool fixedSizeSupported { get; set; }

        public bool variableSizeSupported { get; set; }

        public int realTimeTransferFormat { get; set; }

        public bool connectionTypeNULL { get; set; }

        public bool connectionTypeMulticast { get; set; }

        public bool connectionTypePoint2Point { get; set; }

        public bool priorityLow { get; set; }

        public bool priorityHigh { get; set; }

        public bool priorityScheduled { get; set; }

        public int Size { get; set; }

        public ChannelInfo ChannelInfo { get; set; }

        /// <summary>
        /// Null is silently ignored; duplicates are appended again, and insertion order is kept.
        /// </summary>
        public void AddAssemblyMember(AssemblyMemberDefinition assemblyMember)
        {
            if (assemblyMember != null)
            {
                this.assemblyMembers.Add(assemblyMember);
            }
        }

        /// <summary>
        /// Returns the live backing list rather than a copy, so adding through it bypasses the null
        /// check in AddAssemblyMember.
        /// </summary>
        public IList<AssemblyMemberDefinition> AssemblyMembers
        {
            get
            {
                return this.assemblyMembers;
            }
        }
    }

    /// <summary>
    /// One connection: fixed trigger and transport settings, identifying strings, and per-direction
    /// parameters that stay null until assigned.
    /// </summary>
    public class CIPConnection
    {
        private readonly TriggerAndTransport triggerAndTransport;

        public CIPConnection(TriggerAndTransport triggerAndTransport)
        {
            this.triggerAndTransport = triggerAndTransport;
        }

        public string ConnectionNameString { get; set; }

        public string HelpString { get; set; }

        public string ePath { get; set; }

        public string NodeId { get; set; }

        /// <summary>
        /// Getter only, so the instance passed to the constructor stays attached for the
        /// connection's lifetime; it is null if null was passed.
        /// </summary>
        public TriggerAndTransport TriggerAndTransport
        {
            get
            {
                return this.triggerAndTransport;
            }
        }

        public Parameters Originator2TargetParameters { get; set; }

        public Parameters Target2OriginatorParameters { get; set; }
    }

    /// <summary>
    /// Immutable description of one assembly member: every value is fixed by the constructor
    /// because all setters are private.
    /// </summary>
    public class AssemblyMemberDefinition
    {
        /// <summary>
        /// Descriptor is the third argument although it is assigned last. All values are stored as
        /// given, without validation.
        /// </summary>
        public AssemblyMemberDefinition(string id,
                                        string tag,
                                        string descriptor,
                                        string dataType,
                                        int bitLength,
                                        int memberPosistion,
                                        int memberSize)
        {
            this.Id = id;
            this.Tag = tag;
            this.DataType = dataType;
            this.BitLength = bitLength;
            this.MemberPosistion = memberPosistion;
            this.MemberSize = memberSize;
            this.Descriptor = descriptor;
        }

        public string Id { get; private set; }

        public string Tag { get; private set; }

        public string Descriptor { get; private set; }

        public string DataType { get; private set; }

        public int BitLength { get; private set; }

        public int MemberPosistion { get; private set; }

        public int MemberSize { get; private set; }
    }

    /// <summary>
    /// Top-level container for a channel. The three lists are independent, so a connection or
    /// member may appear in any, all or none of them.
    /// </summary>
    public class EtherNetProcessChannelInfo
    {
        private readonly List<CIPConnection> possibleConnections = new List<CIPConnection>();
        private readonly List<CIPConnection> currentConnections = new List<CIPConnection>();
        private readonly List<AssemblyMemberDefinition> assemblyMemberDefinitions = new List<AssemblyMemberDefinition>();

        /// <summary>
        /// Each of these properties hands out its live list, so adding through it skips the null
        /// check of the matching Add method.
        /// </summary>
        public IList<CIPConnection> PossibleConnections
        {
            get
            {
                return this.possibleConnections;
            }
        }

        public IList<CIPConnection> CurrentConnections
        {
            get
            {
                return this.currentConnections;
            }
        }

        public IList<AssemblyMemberDefinition> AssemblyMemberDefinitions
        {
            get
            {
                return this.assemblyMemberDefinitions;
            }
        }

        /// <summary>
        /// The three Add methods differ only in the list they target. Each ignores null and lets
        /// the same object be added more than once.
        /// </summary>
        public void AddPossibleConnection(CIPConnection cipConnection)
        {
            if (cipConnection != null)
            {
                this.possibleConnections.Add(cipConnection);
                return;
            }
        }

        public void AddCurrentConnection(CIPConnection cipConnection)
        {
            if (cipConnection != null)
            {
                this.currentConnections.Add(cipConnection);
                return;
            }
        }

        public void AddAssemblyMemberDefinition(AssemblyMemberDefinition assemblyMemberDefinition)
        {
            if (assemblyMemberDefinition != null)
            {
                this.assemblyMemberDefinitions.Add(assemblyMemberDefinition);
                return;
            }
        }
    }

    /// <summary>
    /// Settings fixed on a CIPConnection at construction. All flags default to false and ClassType
    /// to its zero value, and nothing checks that the trigger flags exclude each other.
    /// </summary>
    public class TriggerAndTransport
    {
        public ClassType ClassType { get; set; }

        public bool TriggerCyclic { get; set; }

        public bool TriggerChangeOfState { get; set; }

        public bool TriggerApplication { get; set; }

        public bool Server { get; set; }

        public bool TransportTypeExclusiveOwner { get; set; }
    }

    /// <summary>
    /// Immutable description of the channel bound to one connection direction; all values come from
    /// the constructor.
    /// </summary>
    public class ChannelInfo
    {
        /// <summary>
        /// size is stored as AssemblySize and id as ID; the ePath argument is kept as the opaque
        /// string given.
        /// </summary>
        public ChannelInfo(string name, 
                           string id, 
                           string tag, 
                           bool protectedByChannelAssignment, 
                           string dataType, 
                           int size, 
                           string signalType, 
                           int serviceCode, 
                           string ePath)
        {
            this.Name = name;
            this.ID = id;
            this.Tag = tag;
            this.ProtectedByChannelAssignment = protectedByChannelAssignment;
            this.DataType = dataType;
            this.AssemblySize = size;
            this.SignalType = signalType;
            this.ServiceCode = serviceCode;
            this.EPath = ePath;
        }

        public string Name { get; private set; }

        public string ID { get; private set; }

        public string Tag { get; private set; }

        public bool ProtectedByChannelAssignment { get; private set; }

        public string DataType { get; private set; }

        public int AssemblySize { get; private set; }

        public string SignalType { get; private set; }

        public int ServiceCode { get; private set; }

        public string EPath { get; private set; }
    }
}
