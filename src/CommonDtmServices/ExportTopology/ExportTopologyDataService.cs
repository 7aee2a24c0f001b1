/*
 * Builds three JSON objects describing a drive for a printed export: characteristics (reference,
 * supply voltage, nominal current, device name), a structure table with rows for the device, its
 * control, power and safety boards and the display terminal, and a communication table with Modbus
 * serial and HMI rows. DoExecute creates both tables with their headings and resolves the drive
 * identification parameter. It then fills the rows, and apart from fixed material texts every cell
 * is read by name from that parameter. Subclasses supply the parameter paths for the voltage and
 * current column headings and may override attribute names, material text and the populate steps.
 * Most steps catch and discard exceptions, so missing data gives null or empty cells rather than a
 * failure.
 */
using System;
using System.Collections.Generic;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using CommonDtmServices.Properties;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using Newtonsoft.Json.Linq;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using Resources = CommonDtmServices.Properties.Resources;

namespace CommonDtmServices.ExportTopology
{
    /// <summary>
    /// Base for exporting the device's characteristics, board structure and communication links as
    /// three JSON objects for printing; subclasses supply the parameter paths for the voltage and
    /// current labels.
    /// </summary>
    public abstract class ExportTopologyDataService : SynchronousService
    {
        /// <summary>
        /// Identifier passed to the base service.
        /// </summary>
        private const string ServiceId = "ExportTopologyData";

        /// <summary>
        /// Backing cache for ParameterManagerPort; it is filled only on a successful lookup.
        /// </summary>
        private IParametersManagerPort _parameterManagerPort;

        /// <summary>
        /// Null when the owner is not a SystemDeviceBrick. Later reads cast it to DeviceBrick
        /// inside try blocks, so a mismatch only loses data.
        /// </summary>
        protected readonly SystemDeviceBrick SystemDeviceBrick;

        /// <summary>
        /// Read from the extra-data parameters manager, not from the identification parameter.
        /// </summary>
        private const string DeviceNamePath = "MDL#Environment|CFG#ProjectInformation|ATB#DeviceName";
        /// <summary>
        /// Attribute names on the identification parameter, used for the characteristics values and
        /// the device row.
        /// </summary>
        private const string ReferencePath = "Drive_Reference";
        private const string NominalCurrentPath = "Drive_Nominal Current";
        private const string SupplyVoltagePath = "Drive_Supply Voltage";

        /// <summary>
        /// Each returns the path of a string attribute whose value replaces the default column
        /// heading. The lookup goes through ParameterManagerPort.
        /// </summary>
        protected abstract string SupplyVoltageParameterPath();
        protected abstract string NominalCurrentParameterPath();

        /// <summary>
        /// Material text of the safety board row; overriding it changes only that cell.
        /// </summary>
        protected virtual string SafetyBoardDisplayName
        {
            get { return Resources.SAFETY_BOARD; }
        }

        /// <summary>
        /// Source for every cell read through GetDriveAttributeValue. It is null until
        /// SetIdentificationParameter succeeds.
        /// </summary>
        protected IParameter DriveIdentificationParameter { get; set; }

        /// <summary>
        /// All three models are rebuilt on each DoExecute call, and the JSON output is produced
        /// from them.
        /// </summary>
        protected TopologyStructureTableDataModel StructureTableData { get; set; }
        protected TopologyCommunicationTableDataModel CommunicationTableData { get; set; }
        protected TopologyCharacteristicsDataModel CharacteristicsData { get; set; }

        /// <summary>
        /// Names of attributes on the identification parameter. Overriding them changes which
        /// attributes fill the communication and display terminal rows.
        /// </summary>
        protected virtual string ModbusSerialFieldbus
        {
            get { return "Drive_Fieldbus"; }
        }

        /// <summary>
        /// Used in the material column of both communication rows.
        /// </summary>
        protected virtual string MaterialType
        {
            get { return "Soft Starter"; }
        }

        protected virtual string ModbusSerialFieldbusAddress
        {
            get { return "Drive_FieldbusAddress"; }
        }

        protected virtual string DisplayTerminalAddress
        {
            get { return "Drive_Internal Card 7 Info.Address"; }
        }

        protected virtual string DisplayTerminalReference
        {
            get { return "Drive_Internal Card 7 Info.Reference"; }
        }

        protected virtual string DisplayTerminalVersion
        {
            get { return "Drive_Internal Card 7 Info.Version"; }
        }

        protected virtual string DisplayTerminalSerialNumber
        {
            get { return "Drive_Internal Card 7 Info.SerialNumber"; }
        }

        protected virtual string DisplayTerminalChecksum
        {
            get { return "Drive_Internal Card 7 Info.Checksum"; }
        }

        /// <summary>
        /// Looked up lazily and cached on first success; stays null if no parameters manager brick
        /// matches the drive parameter model id, so callers must handle a null port.
        /// </summary>
        private IParametersManagerPort ParameterManagerPort
        {
            get
            {
                
                // While nothing is cached, every access searches again, so a brick that appears
                // later is still found.
                if (_parameterManagerPort == null)
                {
                    IEnumerable<ParametersManagerBrick> parametersManagerBricks = kernel?.ElementsProvider?.GetElements<ParametersManagerBrick>();
                    if (parametersManagerBricks != null)
                        foreach (ParametersManagerBrick brick in parametersManagerBricks)
                        {
                            // The first brick whose port id equals the domain id plus the drive
                            // parameter model suffix is cached, and the search stops.
                            if (brick.parameterManagerPort.PMId.Equals(kernel.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel"))
                            {
                                _parameterManagerPort = brick.parameterManagerPort;
                                break;
                            }
                        }
                }

                return _parameterManagerPort;
            }
        }

        /// <summary>
        /// Topology model path of the identification parameter whose attributes fill the tables.
        /// </summary>
        private readonly string _pathCurrentDriveIdentification =
            "MDL#Topology|CFG#Drive_Current|PRM#Drive_Identification|";


        public ExportTopologyDataService(IServiceOwner serviceOwner)
            : base(ServiceId, serviceOwner)
        {
            // An owner of another type leaves SystemDeviceBrick null instead of throwing.
            SystemDeviceBrick = serviceOwner as SystemDeviceBrick;
        }

        /// <summary>
        /// Returns null when the identification parameter was not found or lacks the attribute; the
        /// table rows then carry null cells rather than failing.
        /// </summary>
        protected string GetDriveAttributeValue(string attributeName)
        {
            var attribute = DriveIdentificationParameter?.GetAttribute(attributeName);
            return attribute?.AsString();
        }

        /// <summary>
        /// A checksum of "0x0000" is shown as not available; null or empty input gives an empty
        /// string.
        /// </summary>
        protected string GetChecksumValueToDisplay(string rawChecksum)
        {
            if (string.IsNullOrEmpty(rawChecksum)) return string.Empty;

            // The comparison ignores case, so "0X0000" also shows as not available, while "0x1A2B"
            // is returned unchanged.
            return string.Equals(rawChecksum, "0x0000",
                     StringComparison.InvariantCultureIgnoreCase)
                ? Resources.NA
                : rawChecksum;
        }

        /// <summary>
        /// Version "V0.0IE00" is shown as not available; isChild does not change the result.
        /// </summary>
        protected string GetFirmwareVersionToDisplay(string rawFirmwareVersion, bool isChild = false)
        {
            if (string.IsNullOrEmpty(rawFirmwareVersion)) return string.Empty;
            // "v0.0ie00" also matches, since case is ignored. Any other version string passes
            // through unchanged.
            return string.Equals(rawFirmwareVersion, "V0.0IE00",
                       StringComparison.InvariantCultureIgnoreCase)
                ? Resources.NA
                : rawFirmwareVersion;
        }

        /// <summary>
        /// Control board row, read from the attributes of internal card 1.
        /// </summary>
        protected StructureTableDataModel GetControlBoardStructureData()
        {
            var structureData = new StructureTableDataModel();
            try
            {
                structureData.Material = Resources.CONTROL_BOARD;
                structureData.Reference = GetDriveAttributeValue("Drive_Internal Card 1 Info.Reference");
                structureData.Version = GetFirmwareVersionToDisplay(GetDriveAttributeValue("Drive_Internal Card 1 Info.Version"), true);
                structureData.SerialNumber = GetDriveAttributeValue("Drive_Internal Card 1 Info.SerialNumber");
                structureData.CheckSum = GetChecksumValueToDisplay(GetDriveAttributeValue("Drive_Internal Card 1 Info.Checksum"));
                // Marked as a child, so it is indented under the device row.
                structureData.IsChild = true;
            }
            catch (Exception)
            {
               //Nothing to do.
            }

            return structureData;
        }

        /// <summary>
        /// Top-level device row. IsChild keeps its default, and firmware version and serial number
        /// come from device-wide attributes.
        /// </summary>
        protected StructureTableDataModel GetDeviceStructureData()
        {
            var structureData = new StructureTableDataModel();
            try
            {
                structureData.Material = Resources.SOFT_STARTER;
                structureData.Reference = GetDriveAttributeValue(ReferencePath);
                structureData.Version = GetFirmwareVersionToDisplay(
                    GetDriveAttributeValue("Drive_Display Firmware Version"), false);
                structureData.SerialNumber =
                    GetDriveAttributeValue("Drive_Product serial number");
                // The device row never shows a checksum.
                structureData.CheckSum = string.Empty;
            }
            catch (Exception)
            {
              //Nothing to do.
            }

            return structureData;
        }

        /// <summary>
        /// Power board row, read from the attributes of internal card 2.
        /// </summary>
        protected StructureTableDataModel GetPowerBoardStructureData()
        {
            var structureData = new StructureTableDataModel();
            try
            {
                structureData.Material = Resources.POWER_BOARD;
                structureData.Reference = GetDriveAttributeValue("Drive_Internal Card 2 Info.Reference");
                structureData.Version = GetFirmwareVersionToDisplay(
                    GetDriveAttributeValue("Drive_Internal Card 2 Info.Version"), true);
                structureData.SerialNumber =
                    GetDriveAttributeValue("Drive_Internal Card 2 Info.SerialNumber");
                structureData.CheckSum = GetChecksumValueToDisplay(
                    GetDriveAttributeValue("Drive_Internal Card 2 Info.Checksum"));
                structureData.IsChild = true;
            }
            catch (Exception)
            {
                //Nothing to do.
            }

            return structureData;
        }

        /// <summary>
        /// Returns an empty array on any failure, otherwise characteristics, structure table and
        /// communication table in that order.
        /// </summary>
        protected override object[] DoExecute(params object[] arguments)
        {
            // Returned unchanged when anything below throws.
            object[] result = new object[0];
            try
            {
                // The collection initialiser adds these five headings, in column order, to the
                // Header list the model already holds.
                StructureTableData = new TopologyStructureTableDataModel
                {
                    Header =
                        {
                            Resources.Material,
                            Resources.Reference,
                            Resources.Version,
                            Resources.SerialNumber,
                            Resources.Checksum
                        }
                };
                // Three headings that match the Fieldbus, Material and Address cells of each
                // communication row.
                CommunicationTableData = new TopologyCommunicationTableDataModel()
                {
                    Header = { Resources.Fieldbus, Resources.Material, Resources.Address }
                };

                // Must run before the populate calls, since every row reads its values through the
                // identification parameter.
                SetIdentificationParameter();

                PopulateTopologyData();

                // Has no local catch, so an exception here abandons DoExecute and the empty array
                // is returned.
                PopulateTopologyCommunicationData();

                // The characteristics entry may still be null if serialising it failed.
                if (StructureTableData != null && CommunicationTableData != null)
                    result = new object[] { GetCharacteristicsData(), JObject.FromObject(StructureTableData), JObject.FromObject(CommunicationTableData) };
            }
            catch (Exception)
            {
             //Nothing to do.
            }

            return result;
        }

        protected string GetNominalCurrentLabel()
        {
            // The resource text is kept unless a string attribute is found at the subclass path.
            var label = Resources.Print_Nominal_Current;
            try
            {
                // Falls back to the resource label when the port or the attribute is missing or
                // not a string attribute.
                var attribute = ParameterManagerPort?.GetAttribute(NominalCurrentParameterPath()) as StringAttribute;
                if (attribute != null)
                    label = attribute.Value;
            }
            catch (Exception)
            {
               //Nothing to do.
            }

            return label;
        }

        protected string GetSupplyVoltageLabel()
        {
            // Same fallback as the current label: the resource text is kept unless a string
            // attribute is found.
            var label = Resources.Print_Supply_Voltage;
            try
            {
                var attribute = ParameterManagerPort?.GetAttribute(SupplyVoltageParameterPath()) as StringAttribute;
                if (attribute != null)
                    label = attribute.Value;
            }
            catch (Exception)
            {
                //Nothing to do.
            }

            return label;
        }

        protected virtual JObject GetCharacteristicsData()
        {
            // Stays null when serialisation throws, and DoExecute then returns null as the first
            // entry.
            JObject jsonData = null;
            try
            {
                jsonData = JObject.FromObject(CharacteristicsData);
            }
            catch (Exception)
            {
               //Nothing to do
            }

            return jsonData;
        }

        /// <summary>
        /// Order fixes the row order of the printed structure table: device and its boards first,
        /// display terminal last.
        /// </summary>
        protected virtual void PopulateTopologyData()
        {
            PopulateTopologyCharacteristicsData();
            PopulateTopologyStructureData();
            PopulateDisplayTerminalStructureData();
        }

        /// <summary>
        /// Virtual, so subclasses may read the identification parameter from another place.
        /// DoExecute calls it before any row is built.
        /// </summary>
        protected virtual void SetIdentificationParameter()
        {
            try
            {
                // A failed cast or missing element leaves the previous value, which may be null.
                DriveIdentificationParameter = ((DeviceBrick)SystemDeviceBrick)?.ParametersManager.GetElement(_pathCurrentDriveIdentification) as IParameter;
            }
            catch (Exception)
            {
              //Nothing to do
            }
        }

        protected virtual void PopulateTopologyStructureData()
        {
            try
            {
                // The table is null only when DoExecute did not create it, and in that case no
                // rows are added.
                if (StructureTableData != null)
                {
                    // Device row first with the boards after it; the board rows are marked as
                    // children and indented under it.
                    StructureTableData.StructureData.Add(GetDeviceStructureData());
                    StructureTableData.StructureData.Add(GetControlBoardStructureData());
                    StructureTableData.StructureData.Add(GetPowerBoardStructureData());
                    // If building this row throws, the catch below keeps the three rows already
                    // added and skips the rest.
                    StructureTableData.StructureData.Add(GetSafetyBoardStructureData());
                }
            }
            catch (Exception)
            {
                //Nothing to do.
            }
        }

        protected virtual void PopulateTopologyCommunicationData()
        {
            // Unlike the structure table, this has no catch of its own, so a throwing row builder
            // ends the whole export.
            if (CommunicationTableData != null)
            {
                // Serial row first, HMI row second. This order fixes the rows of the printed
                // communication table.
                CommunicationTableData.CommunicationData.Add(GetModbusSerialCommunicationData());
                CommunicationTableData.CommunicationData.Add(GetModbusHMICommunicationData());
            }
        }


        protected virtual void PopulateTopologyCharacteristicsData()
        {
            try
            {
                // The four headings line up with the reference, voltage, current and device name
                // values. The two middle headings may come from parameter attributes.
                CharacteristicsData = new TopologyCharacteristicsDataModel
                {
                    Header =
                        {
                            Resources.Reference,
                            GetSupplyVoltageLabel(),
                            GetNominalCurrentLabel(),
                            Resources.DeviceName
                        },
                    Reference = GetDriveAttributeValue(ReferencePath),
                    Voltage = GetDriveAttributeValue(SupplyVoltagePath),
                    NominalCurrent = GetDriveAttributeValue(NominalCurrentPath)
                };
                // Any exception here is swallowed after the characteristics object is already
                // built, so only the device name is lost.
                var deviceNameAttribute =
                    (((DeviceBrick)SystemDeviceBrick).extraDataParametersManager.GetElement(DeviceNamePath) as
                        IAttribute);
                // DeviceName is set only when the attribute exists, and otherwise keeps the
                // model's default.
                if (deviceNameAttribute != null)
                    CharacteristicsData.DeviceName = 
                           deviceNameAttribute?.AsString();
            }
            catch (Exception)
            {
                //Nothing to do.
            }
        }

        /// <summary>
        /// Runs after the board rows, so the display terminal comes last in the table.
        /// </summary>
        private void PopulateDisplayTerminalStructureData()
        {
            if (StructureTableData != null)
            {
                // The row builder has no catch, so an exception here goes up to DoExecute.
                StructureTableData?.StructureData.Add(GetDisplayTerminalStructureData());
            }
        }

        /// <summary>
        /// Safety board row, read from the attributes of internal card 8. It is marked as a child
        /// like the other boards.
        /// </summary>
        private StructureTableDataModel GetSafetyBoardStructureData()
        {
            return new StructureTableDataModel
            {
                Material = SafetyBoardDisplayName,
                Reference = GetDriveAttributeValue("Drive_Internal Card 8 Info.Reference"),
                Version = GetFirmwareVersionToDisplay(GetDriveAttributeValue("Drive_Internal Card 8 Info.Version"), true),
                SerialNumber =
                    GetDriveAttributeValue("Drive_Internal Card 8 Info.SerialNumber"),
                CheckSum =
                    GetChecksumValueToDisplay(GetDriveAttributeValue("Drive_Internal Card 8 Info.Checksum")),
                IsChild = true
            };
        }

        /// <summary>
        /// The HMI row takes its address from the display terminal address attribute.
        /// </summary>
        protected virtual CommunicationTableDataModel GetModbusHMICommunicationData()
        {
            return new CommunicationTableDataModel()
            {
                Fieldbus = Resources.ModbusHMIHeader,
                Material = MaterialType,
                Address = GetDriveAttributeValue(DisplayTerminalAddress)
            };
        }

        /// <summary>
        /// IsChild is left at its default, so the display terminal is a top-level row.
        /// </summary>
        private StructureTableDataModel GetDisplayTerminalStructureData()
        {
            return new StructureTableDataModel()
            {
                Material = Resources.DisplayTerminalHeader,
                Reference = GetDriveAttributeValue(DisplayTerminalReference),
                Version = GetFirmwareVersionToDisplay(GetDriveAttributeValue(DisplayTerminalVersion), false),
                SerialNumber = GetDriveAttributeValue(DisplayTerminalSerialNumber),
                CheckSum = GetChecksumValueToDisplay(GetDriveAttributeValue(DisplayTerminalChecksum))

            };
        }
        /// <summary>
        /// When the fieldbus attribute is empty or missing, the generic Modbus serial heading is
        /// used instead.
        /// </summary>
        protected virtual CommunicationTableDataModel GetModbusSerialCommunicationData()
        {
            // Null or empty selects the generic Modbus serial heading below.
            var fieldbus = GetDriveAttributeValue(ModbusSerialFieldbus);
            return new CommunicationTableDataModel()
            {
                Fieldbus = !string.IsNullOrEmpty(fieldbus) ? fieldbus : Resources.ModbusSerialHeader,
                Material = MaterialType,
                Address = GetDriveAttributeValue(ModbusSerialFieldbusAddress)
            };
        }
    }
}
