/*
 * Builds the exported topology tables for the drive on top of ExportTopologyEmbeddedBoard: each
 * override runs the base step and then adjusts its output, such as dropping one structure row,
 * adding an OB1 option board row, filling empty communication addresses with defaults and building
 * a fixed-layout characteristics model. OB1 values all come from _ob1IdentificationParameter,
 * which SetIdentificationParameter fills; until then it is null and every OB1 field reads as null.
 * PopulateTopologyCharacteristicsData stores its model in a field that GetCharacteristicsData
 * serializes later, so their order decides whether filled or blank values are exported. Most
 * overrides catch and discard exceptions, keeping whatever was built before the failure.
 */
using System;
using System.Collections.Generic;
using AtvK2DtmConstants;
using ArchitectureLayer.Services;
using ATVK2SystemServices.Properties;
using CommonDtmServices.ExportTopology;
using RENLAVO.SysDev.Architecture;
using K2Dtm.Common;
using K2Dtm.Common.TopologyDataModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;

namespace ATVK2SystemServices.Topology
{
    public class ExportTopologyData : ExportTopologyEmbeddedBoard
    {
        #region Fields

        /// <summary>
        /// Starts as an empty model made in the constructor and is replaced by
        /// PopulateTopologyCharacteristicsData; GetCharacteristicsData serializes whichever
        /// instance is held when it runs.
        /// </summary>
        private K2TopologyCharacteristicsDataModel _k2TopologyCharacteristicsDataModel;

        // Path to the parameters
        private const string DeviceNamePath = "MDL#Environment|CFG#ProjectInformation|ATB#DeviceName";

        /// <summary>
        /// Material label given to the OB1 communication row, but only when the OB1 name is one of
        /// the communication option cards.
        /// </summary>
        private const string OptionCard = "Option Card";

        /// <summary>
        /// These are attribute names handed to GetDriveAttributeValue when the characteristics
        /// model is filled, not full parameter paths.
        /// </summary>
        private const string ReferencePath = "Drive_Reference";
        private const string SupplyVoltagePath = "Drive_Supply Voltage";
        private const string NominalCurrentPath = "Drive_Nominal Current";
        private const string NominalPowerPath = "Drive_Nominal Power";

        /// <summary>
        /// OB1 Identification parameter
        /// </summary>
        private IParameter _ob1IdentificationParameter;

        /// <summary>
        /// Null when the service owner is not a SystemDeviceBrick; GetIdentificationParameter then
        /// hits a null reference inside its try block and returns null.
        /// </summary>
        private readonly SystemDeviceBrick _systemDeviceBrick;

        #endregion

        #region Overrides

        protected override string MaterialType => "Variable Speed Drive";

        #endregion

        #region Constants

        #region Parameters' Paths

        // OB card
        private readonly string _pathCurrentOb1Identification = "MDL#Topology|CFG#Drive_Current|CFG#OB1_Current|PRM#OB1_Identification|";

        #endregion Parameters' Paths

        #region Attributes' Paths

        // OB1
        private const string Ob1NamePath = "OB1_Name";
        /// <summary>
        /// Attribute names looked up on the OB1 identification parameter itself, not resolved as
        /// full paths.
        /// </summary>
        private const string Ob1ReferencePath = "OB1_Reference";
        private const string Ob1VersionPath = "OB1_Version";
        private const string Ob1Checksum = "OB1_Checksum";
        private const string Ob1SerialNumber = "OB1_SerialNumber";

        #endregion Attributes' Paths

        #region Others

        /// <summary>
        /// Option card names, read from the resources at construction, that count as communication
        /// cards; only an OB1 name equal to one of them fills the option card communication row.
        /// </summary>
        private readonly List<string> _communicationOptionCard = new List<string>() { Resources.BACnetIP, Resources.EtherNetIP, Resources.PROFINET };

        #endregion Others

        #endregion

        #region C'Tor

        /// <summary>
        /// Initializes a new instance of the <see cref="ExportTopologyData"/> class.
        /// </summary>
        /// <param name="serviceOwner">The service owner.</param>
        public ExportTopologyData(IServiceOwner serviceOwner) : base(serviceOwner)
        {
            _k2TopologyCharacteristicsDataModel = new K2TopologyCharacteristicsDataModel();
            _systemDeviceBrick = serviceOwner as SystemDeviceBrick;
        }

        #endregion

        #region Parameters

        /// <summary>
        /// Returns an empty string in place of a parameter path;
        /// PopulateTopologyCharacteristicsData reads the supply voltage through SupplyVoltagePath
        /// instead.
        /// </summary>
        protected override string SupplyVoltageParameterPath()
        {
            return string.Empty;
        }

        /// <summary>
        /// Returns an empty string in place of a path; the characteristics nominal current is read
        /// through NominalCurrentPath instead.
        /// </summary>
        protected override string NominalCurrentParameterPath()
        {
            return string.Empty;
        }

        #endregion

        #region Methods

        #region Structure

        /// <summary>
        /// Populates the topology structure data.
        /// </summary>
        /// <remarks>
        ///     Structure Checksum (unless option A is present), CardReference, CommunicationCardChecksum, CommunicationCardSerialNumber
        /// and CommunicationCardVersion are not needed as already included in their corresponding device's data
        /// </remarks>
        protected override void PopulateTopologyStructureData()
        {
            try
            {
                base.PopulateTopologyStructureData();
                // Drops the fourth entry (index 3) of the base-built structure list; with fewer
                // than four entries RemoveAt throws, the catch discards it and the list stays as
                // the base left it.
                base.StructureTableData.StructureData.RemoveAt(3);
            }
            catch (System.Exception ex)
            {
            }
        }

        /// <summary>
        /// Populate topology data with all the information for each device
        /// </summary>
        protected override void PopulateTopologyData()
        {
            try
            {
                base.PopulateTopologyData();
                // The OB1 row is appended after the base rows; if the base call throws, the OB1
                // row is not appended.
                PopulateOptionBoardDetails();
            }
            catch (System.Exception ex)
            {
            }
        }

        #endregion Structure

        #region Communication

        protected override CommunicationTableDataModel GetEmbeddedBoardCommunicationData()
        {
            CommunicationTableDataModel embeddedBoardCommunicationData = null;
            try
            {
                embeddedBoardCommunicationData = base.GetEmbeddedBoardCommunicationData();
                // A null or empty address becomes "OFF". If the base returns null, reading Address
                // throws, the catch discards it and null is returned.
                embeddedBoardCommunicationData.Address = string.IsNullOrEmpty(embeddedBoardCommunicationData.Address) ? "OFF" : embeddedBoardCommunicationData.Address;
            }
            catch (System.Exception ex)
            {
            }
            return embeddedBoardCommunicationData;
        }

        protected override CommunicationTableDataModel GetModbusSerialCommunicationData()
        {
            CommunicationTableDataModel modbusSerialCommunicationData = null;
            try
            {
                modbusSerialCommunicationData = base.GetModbusSerialCommunicationData();
                // A null or empty Modbus serial address becomes "248"; a null base result ends in
                // a null return, as in the embedded board method.
                modbusSerialCommunicationData.Address = string.IsNullOrEmpty(modbusSerialCommunicationData.Address) ? "248" : modbusSerialCommunicationData.Address;
            }
            catch (System.Exception ex)
            {
            }
            return modbusSerialCommunicationData;
        }

        protected override CommunicationTableDataModel GetModbusHMICommunicationData()
        {
            CommunicationTableDataModel modbusHMICommunicationData = null;
            try
            {
                modbusHMICommunicationData= base.GetModbusHMICommunicationData();
                // The HMI Modbus address gets the same "248" default when null or empty.
                modbusHMICommunicationData.Address = string.IsNullOrEmpty(modbusHMICommunicationData.Address) ? "248" : modbusHMICommunicationData.Address;
            }
            catch (System.Exception ex)
            {
            }
            return modbusHMICommunicationData;
        }

        /// <summary>
        /// Populates the topology communication data.
        /// </summary>
        /// <remarks>Adds the communication data of the option card.</remarks>
        protected override void PopulateTopologyCommunicationData()
        {
            try
            {
                base.PopulateTopologyCommunicationData();

                #region Communication data for Option Card

                // The option card row is added only when the base built a communication table, and
                // it is added even when OB1 is not a communication card, in which case it is an
                // empty model.
                if (base.CommunicationTableData != null)
                {
                    base.CommunicationTableData.CommunicationData.Add(PopulateOptionBoardCommunicationData(_ob1IdentificationParameter, Ob1NamePath));
                }

                #endregion Communication data for Option Card
            }
            catch (System.Exception ex)
            {
            }
        }

        #endregion Communication

        #region Characteristics

        /// <summary>
        /// Populate the topology characteristics
        /// </summary>
        /// <remarks>Skip all characteristics which are not applicable for ATV.</remarks>
        protected override void PopulateTopologyCharacteristicsData()
        {
            // A new model is built on each call, so repeated calls never accumulate header
            // entries.
            var k2TopologyCharacteristicsDataModel = new K2TopologyCharacteristicsDataModel();
            k2TopologyCharacteristicsDataModel.Header.Add(Resources.Reference);
            k2TopologyCharacteristicsDataModel.Header.Add(GetSupplyVoltageLabel());
            k2TopologyCharacteristicsDataModel.Header.Add(GetNominalCurrentLabel());
            k2TopologyCharacteristicsDataModel.Header.Add(Resources.DeviceName);
            k2TopologyCharacteristicsDataModel.Header.Add(Resources.NominalPower);
            k2TopologyCharacteristicsDataModel.Header.Add(Resources.HardwareType);

            // Values are read from drive attributes by name, while the device name comes from the
            // extra-data parameters through GetDeviceName.
            k2TopologyCharacteristicsDataModel.Reference = GetDriveAttributeValue(ReferencePath);
            k2TopologyCharacteristicsDataModel.Voltage = GetDriveAttributeValue(SupplyVoltagePath);
            k2TopologyCharacteristicsDataModel.NominalCurrent = GetDriveAttributeValue(NominalCurrentPath);
            k2TopologyCharacteristicsDataModel.DeviceName = GetDeviceName(DeviceNamePath);
            k2TopologyCharacteristicsDataModel.NominalPower = GetDriveAttributeValue(NominalPowerPath);
            // Hardware type is a fixed text, not read from the device.
            k2TopologyCharacteristicsDataModel.HardwareType = "Standard Drive Wall Mounting";
            // Kept for GetCharacteristicsData, which reads this field rather than receiving the
            // model as an argument.
            this._k2TopologyCharacteristicsDataModel = k2TopologyCharacteristicsDataModel;
        }

        #endregion Characteristics

        protected override JObject GetCharacteristicsData()
        {
            // Serializes the stored model and moves its second and third properties to the end,
            // leaving the others in place; for properties A, B, C, D, E the result is A, D, E, B,
            // C.
            JObject characteristicsData = JObject.FromObject(_k2TopologyCharacteristicsDataModel);
            JToken characteristicsDataHeader1 = characteristicsData.First.Next;
            JToken characteristicsDataHeader2 = characteristicsData.First.Next.Next;

            // The JProperty casts supply the names needed to remove the two tokens, and the tokens
            // taken earlier are then re-added after removal.
            JProperty propertyInfo = (JProperty)characteristicsData.First.Next;
            JProperty propertyInfo2 = (JProperty)characteristicsData.First.Next.Next;
            string key = propertyInfo.Name;
            string key2 = propertyInfo2.Name;
            characteristicsData.Remove(key);
            characteristicsData.Remove(key2);
            characteristicsData.Add(characteristicsDataHeader1);
            characteristicsData.Add(characteristicsDataHeader2);
            return characteristicsData;
        }

        protected override void SetIdentificationParameter()
        {
            // Runs the base identification setup inside GetIdentificationParameter and caches the
            // OB1 identification parameter used by the structure and communication rows.
            _ob1IdentificationParameter = GetIdentificationParameter(_pathCurrentOb1Identification);
        }


        #region Option Boards

        /// <summary>
        /// Gets the first option board details.
        /// </summary>
        private void PopulateOptionBoardDetails()
        {
            // Without a structure table no OB1 row is added.
            if (base.StructureTableData != null)
            {
                base.StructureTableData.StructureData.Add(GetOptionBoardStructureData(_ob1IdentificationParameter, Ob1NamePath, Ob1ReferencePath, Ob1VersionPath, Ob1SerialNumber, Ob1Checksum));
            }
        }

        #region Identification parameters

        /// <summary>
        /// Gets the identification parameter
        /// </summary>
        private IParameter GetIdentificationParameter(string path)
        {
            IParameter identificationParameter = null;
            try
            {
                // The override replaces the base SetIdentificationParameter, so the base setup
                // runs here; without this call it would not run at all.
                base.SetIdentificationParameter();
                // Null when the element at path is missing or is not an IParameter; any exception
                // also leaves it null.
                identificationParameter = this._systemDeviceBrick.ParametersManager.GetElement(path) as IParameter;
            }
            catch (Exception exc)
            {
            }
            return identificationParameter;
        }


        /// <summary>
        /// Gets the option board attribute value.
        /// </summary>
        /// <param name="identificationParameter">The identification parameter.</param>
        /// <param name="attributeName">Name of the attribute.</param>
        private string GetOptionBoardAttributeValue(IParameter identificationParameter, string attributeName)
        {
            // Returns null when the parameter is null or has no attribute of that name.
            var attribute = identificationParameter?.GetAttribute(attributeName);
            return attribute?.AsString();
        }

        #endregion Identification parameters

        #region Data

        /// <summary>
        /// Gets the option board structure data.
        /// </summary>
        /// <param name="identificationParameter">The identification parameter.</param>
        /// <param name="namePath">The name path.</param>
        /// <param name="referencePath">The reference path.</param>
        /// <param name="versionPath">The version path.</param>
        /// <param name="serialNumberPath">The serial number path.</param>
        /// <param name="checksumPath">The checksum path.</param>
        /// <returns></returns>
        private StructureTableDataModel GetOptionBoardStructureData(IParameter identificationParameter, string namePath, string referencePath, string versionPath, string serialNumberPath, string checksumPath)
        {
            // Each field is null when its attribute is missing; version and checksum pass through
            // the base display helpers, the version with true as second argument.
            return new StructureTableDataModel
            {
                Material = GetOptionBoardAttributeValue(identificationParameter, namePath),
                Reference = GetOptionBoardAttributeValue(identificationParameter, referencePath),
                Version = GetFirmwareVersionToDisplay(GetOptionBoardAttributeValue(identificationParameter, versionPath), true),
                SerialNumber = GetOptionBoardAttributeValue(identificationParameter, serialNumberPath),
                CheckSum = GetChecksumValueToDisplay(GetOptionBoardAttributeValue(identificationParameter, checksumPath))
            };
        }

        /// <summary>
        /// Populates the option board communication data.
        /// </summary>
        /// <param name="identificationParameter">The identification parameter.</param>
        /// <param name="namePath">The name path.</param>
        /// <returns></returns>
        private CommunicationTableDataModel PopulateOptionBoardCommunicationData(IParameter identificationParameter, string namePath)
        {
            // List.Contains compares strings exactly, so a null name or one differing in case
            // leaves the returned model empty.
            var obName = GetOptionBoardAttributeValue(identificationParameter, namePath);
            var optionCardData = new CommunicationTableDataModel();
            if (_communicationOptionCard.Contains(obName))
            {
                optionCardData = new CommunicationTableDataModel
                {
                    Fieldbus = obName,
                    Material = OptionCard
                };
            }
            return optionCardData;
        }

        #endregion Data

        #endregion Option Boards

        /// <summary>
        /// Gets the name of the device.
        /// </summary>
        /// <param name="deviceNamePath">The device name path.</param>
        private string GetDeviceName(string deviceNamePath)
        {
            string deviceName = null;

            //The reason of using SystemDeviceBrick instead of following similar approaches in other services is 
            // we are supporting IOManager which provides device name extra data.
            IAttribute attribute = SystemDeviceBrick.extraDataParametersManager.GetElement(deviceNamePath) as IAttribute;
            // Stays null when the element is missing or is not an IAttribute.
            if (attribute != null)
            {
                deviceName = attribute.AsString();
            }
            return deviceName;
        }
        #endregion Methods
    }
}
