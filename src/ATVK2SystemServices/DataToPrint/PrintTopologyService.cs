/*
 * Builds the rows of a printable topology table for a drive. Each read of TopologyDescriptors
 * rebuilds the list from the "Drive_Current" sub-configuration of m_topologyConfig. It caches the
 * drive and optional slot-A option-board identification parameters in fields, and the Add helpers
 * then read those fields. Rows are appended in a fixed order: characteristics, structure,
 * communication, configurations. Grey rows head sections, light-grey rows head blocks, and the
 * remaining rows pair a label with a value. The brand image path is a constant; the drive image
 * path comes from the extra-data parameter manager element, with the base path as fallback.
 */
using ATVK2SystemServices.Properties;
using RENLAVO.SysDev.Architecture;
using RENLAVO.SysDev.System;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace ATVK2SystemServices.DataToPrint
{
    public class PrintTopologyService : GetTopologyTableToPrint
    {
        #region Private attributes

        /// <summary>
        /// Replaced by a new list on every read of TopologyDescriptors; null until the first read.
        /// </summary>
        private List<TopologyDescriptor> _topologyDescriptorsList;
        /// <summary>
        /// Read from "Drive_Identification" on each populate. When it is null, the characteristics,
        /// structure and communication sections are left out entirely.
        /// </summary>
        private ParametersManager.Valorizations.Parameters.IParameter _driveIdentification;
        /// <summary>
        /// Hex colour passed as the third TopologyDescriptor argument for section headers;
        /// ColorLightgray marks the block headers inside a section.
        /// </summary>
        private const string ColorGrey = "#C0C0C0";
        private const string ColorLightgray = "#F0F0F0";
        /// <summary>
        /// Removed from the configured bitmap path in DriveImagePath. For example,
        /// "Bitmaps\\logo.gif" becomes "logo.gif".
        /// </summary>
        private const string BitmapFolderPath = "Bitmaps\\";
        private const string Brand_Image_Path = "ATVK2\\BrandLogoForPrinting.gif";
        private const string DeviceLogoBitmapPathAttribute = "MDL#LocalizableDatas|CFG#DeviceView.IdentificationPanel|ATB#identificationPanel.deviceLogo.bitmapPath";
        
        // Absolute identification paths of the data to print
        private const string ReferencePath = "Drive_Reference";
        /// <summary>
        /// Attribute names read from _driveIdentification for the characteristics and drive rows.
        /// </summary>
        private const string SupplyVoltagePath = "Drive_Supply Voltage";
        private const string NominalCurrentPath = "Drive_Nominal Current";
        private const string NominalPowerPath = "Drive_Nominal Power";
        private const string DisplayFirmwarePath = "Drive_Display Firmware Version";

        // Embedded tables absolute identification paths
        private const string EmbeddedCardAdd = "Drive_Embedded Card Fieldbus Address";
        /// <summary>
        /// An empty value for this attribute or the HMI one prints the fixed text "248" instead of
        /// a blank address.
        /// </summary>
        private const string FieldbusAdd = "Drive_FieldbusAddress";
        private const string FieldbusHmiAdd = "Drive_Internal Card 7 Info.Address";
        /// <summary>
        /// When null, the slot-A block in the structure table and the option-card block in the
        /// communication table are omitted.
        /// </summary>
        private ParametersManager.Valorizations.Parameters.IParameter _optionBoard1Identification;

        // Drive images attributes
        private string ExtradataPmFullId = "K2#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";

        /// <summary>
        /// Option-board names that count as communication cards. An OB1_Name equal to one of these
        /// resource strings adds an option-card block; List.Contains compares exactly and
        /// case-sensitively.
        /// </summary>
        private readonly List<string> _communicationOptionCard = new List<string> { Resources.BACnetIP, Resources.EtherNetIP, Resources.PROFINET };

        #endregion

        #region Constructor

        public PrintTopologyService(IDeviceBrick serviceOwner) : base(serviceOwner)
        {
            // Do nothing.
        }

        #endregion

        /// <summary>
        /// Gets the topology descriptors list contaniner.
        /// </summary>
        protected override IList<TopologyDescriptor> TopologyDescriptors
        {
            // The list is created before anything that can throw, so an exception returns the rows
            // added so far. For example, a null m_topologyConfig gives an empty list. A missing
            // main configuration also gives an empty list, without any exception.
            get
            {
                try
                {
                    PopulateTopologyDescriptorsList();
                }
                catch (Exception)
                {
                    // Do nothing.
                }

                return _topologyDescriptorsList;
            }
        }

        /// <summary>
        /// This property allows to get the brand image path.
        /// </summary>
        protected override string BrandImagePath
        {
            get { return Brand_Image_Path; }
        }

        /// <summary>
        /// This property allows to get the device image path.
        /// </summary>
        protected override string DriveImagePath
        {
            get
            {
                // Starting from the base path means a missing element, a missing attribute or an
                // exception below keeps the base value.
                var driveImagePath = base.DriveImagePath;
                try
                {
                    // The element is looked up by its full id on every read of the property, so
                    // the value is not cached.
                    var parametersManagerBrick = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(ExtradataPmFullId);
                    if (parametersManagerBrick != null)
                    {
                        var attribute = parametersManagerBrick.parameterManagerPort.GetAttribute(DeviceLogoBitmapPathAttribute);
                        if (attribute != null)
                        {
                            // The displayed value with the bitmap folder prefix removed becomes
                            // the image path, replacing the base default.
                            driveImagePath = attribute.AsDisplayedValue().Replace(BitmapFolderPath, string.Empty);
                        }
                    }
                }
                catch (Exception)
                {
                    // Nothing to do.
                }

                return driveImagePath;
            }
        }

        #region Specific methods

        /// <summary>
        /// This method allows to populate the topology descriptors list container in order to get the needed data for the TableToPrint.
        /// </summary>
        private void PopulateTopologyDescriptorsList()
        {
            // Instantiate the topology descriptors list container.
            _topologyDescriptorsList = new List<TopologyDescriptor>();

            // Retrieve the main chracteristic configurations.
            var mainConfiguration = m_topologyConfig.GetSubConfiguration("Drive_Current");
            // If the main configuration is missing, no rows are added, and both cached
            // identification fields keep the values from the previous read.
            if (mainConfiguration != null)
            {
                // Retrieve the drive identification.
                _driveIdentification = mainConfiguration.GetParameter("Drive_Identification");

                // Retrieve the option board identification configuration and identification.
                _optionBoard1Identification = null;
                var optionBoard1SubConfiguration = mainConfiguration.GetSubConfiguration("OB1_Current");
                if (optionBoard1SubConfiguration != null)
                {
                    // Retrieve the identification parameter.
                    var ob1Identification = optionBoard1SubConfiguration.GetParameter("OB1_Identification");
                    if (ob1Identification != null)
                    {
                        // This field is cleared on every read, so only an option board present
                        // on the current read is printed.
                        _optionBoard1Identification = ob1Identification;
                    }
                }

                // Add the main characteristics data to print to the container.
                AddCharacteristicsDataToPrint();

                // Add the topology tables data to print to the container.
                AddStructureTableDataToPrint();
                // The order of these calls is the order of the sections on the printout; the
                // configurations section must come last.
                AddCommunicationTableDataToPrint();

                // Add the configurations data to print to the container.
                AddConfigurationsDataToPrint();
            }
        }

        /// <summary>
        /// This method is used to add the data to print from the Characteristics table to the container.
        /// </summary>
        private void AddCharacteristicsDataToPrint()
        {
            // Need to chack any item has associated.
            if (_driveIdentification == null || _topologyDescriptorsList == null)
            {
                // Returning here omits the whole section instead of printing an empty one.
                return;
            }

            _topologyDescriptorsList.Add(new TopologyDescriptor(Resources.CharacteristicsHeader, string.Empty, ColorGrey));
            // GetAttribute results are not null-checked. If a path returns null, AsString throws,
            // population stops, and the getter returns the rows added so far.
            _topologyDescriptorsList.Add(new TopologyDescriptor(Resources.Reference, _driveIdentification.GetAttribute(ReferencePath).AsString()));
            // The hardware type is a fixed resource text, not a value read from the drive.
            _topologyDescriptorsList.Add(new TopologyDescriptor(Resources.HardwareType, Resources.StandardDrive));
            _topologyDescriptorsList.Add(new TopologyDescriptor(Resources.SupplyVoltage, _driveIdentification.GetAttribute(SupplyVoltagePath).AsString()));
            _topologyDescriptorsList.Add(new TopologyDescriptor(Resources.NominalPower, _driveIdentification.GetAttribute(NominalPowerPath).AsString()));
            _topologyDescriptorsList.Add(new TopologyDescriptor(Resources.NominalCurrent, _driveIdentification.GetAttribute(NominalCurrentPath).AsString()));
        }

        /// <summary>
        /// This method is used to add the Structure table data to print to the container.
        /// </summary>
        private void AddStructureTableDataToPrint()
        {
            // Function to add the Structure table.
            if (_driveIdentification == null || _topologyDescriptorsList == null)
            {
                return;
            }

            // The VSD blocks are added before the display-terminal block, so they print first
            // within the structure section.
            _topologyDescriptorsList.Add(new TopologyDescriptor(Resources.StructureHeader, string.Empty, ColorGrey));

            //Function to add the VSD Internal Card Info Part of Structure Table 
            AddVsdInternalCardInfo();
            
            _topologyDescriptorsList.Add(new TopologyDescriptor(Resources.DisplayTerminalHeader, string.Empty, ColorLightgray));
            // Internal card 7 fills the display-terminal block; AddVsdInternalCardInfo uses cards
            // 1, 2 and 6.
            _topologyDescriptorsList.Add(new TopologyDescriptor(Resources.Reference, _driveIdentification.GetAttribute("Drive_Internal Card 7 Info.Reference").AsString()));
            _topologyDescriptorsList.Add(new TopologyDescriptor(Resources.Version, _driveIdentification.GetAttribute("Drive_Internal Card 7 Info.Version").AsString()));
            _topologyDescriptorsList.Add(new TopologyDescriptor(Resources.SerialNumber, _driveIdentification.GetAttribute("Drive_Internal Card 7 Info.SerialNumber").AsString()));
            _topologyDescriptorsList.Add(new TopologyDescriptor(Resources.Checksum, _driveIdentification.GetAttribute("Drive_Internal Card 7 Info.Checksum").AsString()));
            if (_optionBoard1Identification != null)
            {
                // OB1_Name is the value of the light-grey slot-A header, and the four rows below
                // use the option board's own attributes.
                _topologyDescriptorsList.Add(new TopologyDescriptor(Resources.SlotA, _optionBoard1Identification.GetAttribute("OB1_Name").AsString(), ColorLightgray));
                _topologyDescriptorsList.Add(new TopologyDescriptor(Resources.Reference, _optionBoard1Identification.GetAttribute("OB1_Reference").AsString()));
                _topologyDescriptorsList.Add(new TopologyDescriptor(Resources.Version, _optionBoard1Identification.GetAttribute("OB1_Version").AsString()));
                _topologyDescriptorsList.Add(new TopologyDescriptor(Resources.SerialNumber, _optionBoard1Identification.GetAttribute("OB1_SerialNumber").AsString()));
                _topologyDescriptorsList.Add(new TopologyDescriptor(Resources.Checksum, _optionBoard1Identification.GetAttribute("OB1_Checksum").AsString()));
            }
        }

        /// <summary>
        /// This method is used to add the embedded VSD Internal Card parameters
        /// </summary>
        private void AddVsdInternalCardInfo()
        {
            if (_driveIdentification == null || _topologyDescriptorsList == null)
            {
                return;
            }
            // The drive reference appears both here and in the characteristics section.
            _topologyDescriptorsList.Add(new TopologyDescriptor(Resources.VariableSpeedDrive, _driveIdentification.GetAttribute(ReferencePath).AsString(), ColorLightgray) );
            // The serial-number row for the drive itself is always printed blank.
            _topologyDescriptorsList.Add(new TopologyDescriptor(Resources.SerialNumber, string.Empty));
            // This version row shows the display firmware version attribute.
            _topologyDescriptorsList.Add(new TopologyDescriptor(Resources.Version, _driveIdentification.GetAttribute(DisplayFirmwarePath).AsString()));
            _topologyDescriptorsList.Add(new TopologyDescriptor(Resources.ControlBoardHeader, string.Empty, ColorLightgray));
            _topologyDescriptorsList.Add(new TopologyDescriptor(Resources.Reference, _driveIdentification.GetAttribute("Drive_Internal Card 1 Info.Reference").AsString()));
            _topologyDescriptorsList.Add(new TopologyDescriptor(Resources.Version, _driveIdentification.GetAttribute("Drive_Internal Card 1 Info.Version").AsString()));
            _topologyDescriptorsList.Add(new TopologyDescriptor(Resources.SerialNumber, _driveIdentification.GetAttribute("Drive_Internal Card 1 Info.SerialNumber").AsString()));
            _topologyDescriptorsList.Add(new TopologyDescriptor(Resources.Checksum, _driveIdentification.GetAttribute("Drive_Internal Card 1 Info.Checksum").AsString()));
            _topologyDescriptorsList.Add(new TopologyDescriptor(Resources.PowerBoardHeader, string.Empty, ColorLightgray));
            _topologyDescriptorsList.Add(new TopologyDescriptor(Resources.Reference, _driveIdentification.GetAttribute("Drive_Internal Card 2 Info.Reference").AsString()));
            _topologyDescriptorsList.Add(new TopologyDescriptor(Resources.Version, _driveIdentification.GetAttribute("Drive_Internal Card 2 Info.Version").AsString()));
            _topologyDescriptorsList.Add(new TopologyDescriptor(Resources.SerialNumber, _driveIdentification.GetAttribute("Drive_Internal Card 2 Info.SerialNumber").AsString()));
            _topologyDescriptorsList.Add(new TopologyDescriptor(Resources.Checksum, _driveIdentification.GetAttribute("Drive_Internal Card 2 Info.Checksum").AsString()));
            
            _topologyDescriptorsList.Add(new TopologyDescriptor(Resources.EmbeddedCommBoardHeader, string.Empty, ColorLightgray));
            _topologyDescriptorsList.Add(new TopologyDescriptor(Resources.Reference, _driveIdentification.GetAttribute("Drive_Internal Card 6 Info.Reference").AsString()));
            _topologyDescriptorsList.Add(new TopologyDescriptor(Resources.Version, _driveIdentification.GetAttribute("Drive_Internal Card 6 Info.Version").AsString()));
            _topologyDescriptorsList.Add(new TopologyDescriptor(Resources.SerialNumber, _driveIdentification.GetAttribute("Drive_Internal Card 6 Info.SerialNumber").AsString()));
            _topologyDescriptorsList.Add(new TopologyDescriptor(Resources.Checksum, _driveIdentification.GetAttribute("Drive_Internal Card 6 Info.Checksum").AsString()));
        }

        /// <summary>
        /// This method is used to add the Communication table data to print to the container.
        /// </summary>
        private void AddCommunicationTableDataToPrint()
        {
            // Function to add the Communication table.
            if (_driveIdentification == null || _topologyDescriptorsList == null)
            {
                return;
            }

            _topologyDescriptorsList.Add(new TopologyDescriptor(Resources.CommunicationHeader, string.Empty, ColorGrey));
            _topologyDescriptorsList.Add(new TopologyDescriptor(Resources.EmbeddedBACnet, string.Empty, ColorLightgray));
            _topologyDescriptorsList.Add(new TopologyDescriptor(Resources.Material, Resources.VariableSpeedDrive));
            // A null or empty embedded-card address prints "OFF". The attribute is looked up
            // twice, once for the test and once for the printed value.
            _topologyDescriptorsList.Add(new TopologyDescriptor(Resources.Address, string.IsNullOrEmpty(_driveIdentification.GetAttribute(EmbeddedCardAdd).AsString()) ? "OFF" : _driveIdentification.GetAttribute(EmbeddedCardAdd).AsString()));
            _topologyDescriptorsList.Add(new TopologyDescriptor(Resources.ModbusFieldbus, string.Empty, ColorLightgray));
            _topologyDescriptorsList.Add(new TopologyDescriptor(Resources.Material, Resources.VariableSpeedDrive));
            // Same fallback rule as the HMI address below: an empty value prints "248".
            _topologyDescriptorsList.Add(new TopologyDescriptor(Resources.Address, string.IsNullOrEmpty(_driveIdentification.GetAttribute(FieldbusAdd).AsString()) ? "248" : _driveIdentification.GetAttribute(FieldbusAdd).AsString()));
            _topologyDescriptorsList.Add(new TopologyDescriptor(Resources.ModbusHMI, string.Empty, ColorLightgray));
            _topologyDescriptorsList.Add(new TopologyDescriptor(Resources.Material, Resources.VariableSpeedDrive));
            _topologyDescriptorsList.Add(new TopologyDescriptor(Resources.Address, string.IsNullOrEmpty(_driveIdentification.GetAttribute(FieldbusHmiAdd).AsString()) ? "248" : _driveIdentification.GetAttribute(FieldbusHmiAdd).AsString()));

            // Without an option board, the communication table ends after the three embedded
            // blocks.
            if (_optionBoard1Identification == null)
            {
                return;
            }

            var obName = _optionBoard1Identification.GetAttribute("OB1_Name").AsString();
            // Only names listed in _communicationOptionCard add the option-card block, and its
            // address row is always blank.
            if (_communicationOptionCard.Contains(obName))
            {
                _topologyDescriptorsList.Add(new TopologyDescriptor(Resources.OptionCard, obName, ColorLightgray));
                _topologyDescriptorsList.Add(new TopologyDescriptor(Resources.Material, Resources.OptionCard));
                _topologyDescriptorsList.Add(new TopologyDescriptor(Resources.Address, string.Empty));
            }
        }

        /// <summary>
        /// This method is used to get the DeviceName from the Extradata PM, which would be stored in the .hv file.
        /// </summary>
        private string GetDeviceName()
        {
            // Stays empty when the element or the attribute is missing; the ?. on the next line
            // makes attribute null when the element lookup fails.
            var devicename = string.Empty;
            var parametersManagerBrick = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(ExtradataPmFullId);
            var attribute = parametersManagerBrick?.parameterManagerPort.GetAttribute("MDL#Environment|CFG#ProjectInformation|ATB#DeviceName");
            if (attribute != null)
            {
                devicename = attribute.AsString();
                // device name is stored with Unicode0 at the end in the .hv file, so the string is split by 0.
                if (devicename.Contains("\0"))
                {
                    // For example, "Pump1\0\0" splits into "Pump1", "" and "", and only the first
                    // piece is kept.
                    var arrayString = devicename.Split('\0');
                    if (arrayString.Length > 0)
                    {

                        devicename = arrayString[0];
                    }
                }
            }
            return devicename;
        }

        /// <summary>
        /// This metod is used to add the data to print from the Configurations table to the container.
        /// </summary>
        private void AddConfigurationsDataToPrint()
        {
            // Unlike the other sections, this one does not need _driveIdentification. It is
            // printed whenever the main configuration exists.
            if (_topologyDescriptorsList == null)
            {
                return;
            }

            _topologyDescriptorsList.Add(new TopologyDescriptor(Resources.ConfigurationsHeader, string.Empty, ColorGrey));
            // The software release is this assembly's version (Major.Minor.Build.Revision), not a
            // value read from the drive.
            _topologyDescriptorsList.Add(new TopologyDescriptor(Resources.SoftwareRelease, Assembly.GetExecutingAssembly().GetName().Version.ToString()));
            // The device name comes from the extra-data parameter manager and prints as an empty
            // string when unavailable.
            _topologyDescriptorsList.Add(new TopologyDescriptor(Resources.DeviceName, GetDeviceName()));
        }

        #endregion
    }
}
