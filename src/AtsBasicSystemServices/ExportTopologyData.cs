/*
 * Adapts the shared topology export to this drive. It points the display-terminal fields at the
 * internal card 3 info attributes, appends an embedded keypad row to the structure table, and
 * replaces a Modbus HMI communication row with an open-style Modbus row. Each override lets the
 * base fill its table first and then edits the result in place, so the edits depend on the rows
 * the base produced. Failures in the structure and communication edits are swallowed, which leaves
 * whatever the base built.
 */
using System;
using System.Linq;
using Tools;
using CommonDtmServices;
using CommonDtmServices.ExportTopology;
using RENLAVO.SysDev.Architecture;
using GUIDeviceLibrary;
using CommonParameterTemplates;
namespace AtsBasicSystemServices
{
    public class ExportTopologyData : ExportTopologyDataService
    {
        #region Private Variables

        private readonly SystemDeviceBrick _systemDeviceBrick;

        private const string ServiceId = "ExportTopologyData";

        private const string SoftStarter = "Soft Starter";

        #endregion

        protected override string SafetyBoardDisplayName => Properties.Resource.Print_SafetyBoardHeader;

        #region Constructor

        public ExportTopologyData(ArchitectureLayer.Services.IServiceOwner serviceOwner) : base(serviceOwner) {
            _systemDeviceBrick = serviceOwner as SystemDeviceBrick;
        }

        #endregion

        #region Overriden Methods

        // No parameter holds these labels here: the base keeps its resource labels.
        protected override string SupplyVoltageParameterPath() => string.Empty;

        protected override string NominalCurrentParameterPath() => string.Empty;

        /// <summary>
        /// These paths are the same attribute names that GetEmbeddedKeypadStructureData reads for
        /// the keypad row.
        /// </summary>
        protected override string DisplayTerminalAddress
            => "Drive_Internal Card 3 Info.Address";

        protected override string DisplayTerminalReference
            => "Drive_Internal Card 3 Info.Reference";

        protected override string DisplayTerminalVersion
            => "Drive_Internal Card 3 Info.Version";

        protected override string DisplayTerminalSerialNumber
            => "Drive_Internal Card 3 Info.SerialNumber";

        protected override string DisplayTerminalChecksum
            => "Drive_Internal Card 3 Info.Checksum";

        protected override void PopulateTopologyStructureData() {
            try
            {
                base.PopulateTopologyStructureData();
                if (StructureTableData.StructureData != null) { 
                    // When the first row's reference is in the not-supported list, the last row
                    // the base added is dropped before the keypad row goes in. An empty list
                    // throws on index 0, and the catch leaves the table without a keypad row.
                    if (AtsBasicDtmConstants.CommonConstants.safetyBoardNotSupportedReference.Contains(StructureTableData.StructureData[0].Reference)) {
                        StructureTableData.StructureData.RemoveAt(StructureTableData.StructureData.Count - 1);
                    }                
                    StructureTableData.StructureData.Add(GetEmbeddedKeypadStructureData());                
            } }
            catch (Exception) {}
            
        }

        protected override void PopulateTopologyCommunicationData() {
            try
            {
                base.PopulateTopologyCommunicationData();
                if (CommunicationTableData != null && CommunicationTableData.CommunicationData.Count >= 1)
                {
                    // Only the first row whose fieldbus equals "Modbus HMI", ignoring case, is
                    // matched.
                    var modbusHMIIndex = CommunicationTableData.CommunicationData.FindIndex(data => string.Equals(data.Fieldbus, "Modbus HMI", StringComparison.OrdinalIgnoreCase));

                    if (modbusHMIIndex != -1)
                    {
                        var modbusPos2Data = new CommunicationTableDataModel
                        {
                            Fieldbus = Properties.Resource.ModbusOpenStyle,
                            Material = MaterialType,
                            Address = GetDriveAttributeValue("Drive_Fieldbus_OpenStyleAddress"),
                        };
                        // Assigning by index keeps the row's position in the table instead of
                        // appending a new one.
                        CommunicationTableData.CommunicationData[modbusHMIIndex] = modbusPos2Data;
                    }
                }
            }
            catch (Exception)
            {

            }
            
        }


        protected override void PopulateTopologyData() {
            base.PopulateTopologyData();
            // Drops the last structure row unconditionally and outside any try block, so an empty
            // list here throws ArgumentOutOfRangeException to the caller.
            StructureTableData.StructureData.RemoveAt(StructureTableData.StructureData.Count - 1);
        }

        #endregion

        /// <summary>
        /// Builds a child row from the card 3 info attributes. Version and checksum pass through
        /// the base's display formatters, while reference and serial number are shown as read.
        /// </summary>
        private StructureTableDataModel GetEmbeddedKeypadStructureData() => new StructureTableDataModel {
            Material = Properties.Resource.Embedded_Keypad,
            Reference = GetDriveAttributeValue("Drive_Internal Card 3 Info.Reference"),
            Version = GetFirmwareVersionToDisplay(GetDriveAttributeValue("Drive_Internal Card 3 Info.Version"), true),
            SerialNumber = GetDriveAttributeValue("Drive_Internal Card 3 Info.SerialNumber"),
            CheckSum = GetChecksumValueToDisplay(GetDriveAttributeValue("Drive_Internal Card 3 Info.Checksum")),
            IsChild = true
        };

    }
}
