/*
 * Builds the rows of a printed topology report for a drive: each read of TopologyDescriptors
 * rebuilds a flat list of TopologyDescriptor rows from the "Drive_Current" sub-configuration of
 * the inherited topology configuration. Header rows carry an empty value and a gray color, with
 * the lighter gray for second-level groups, while data rows pair a localized label with an
 * attribute value of the Drive_Identification parameter. Sections follow a fixed order:
 * characteristics, structure (soft starter, boards, keypad), a communication header, then
 * configurations. Supply voltage and nominal current labels come from the device parameter model
 * when it is found, and the logo path and device name come from an extra-data parameter model
 * looked up through the inherited kernel.
 */
namespace AtsBasicSystemServices.DataToPrint
{
    using System;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using AtsBasicDtmConstants;
    using AtsBasicSystemServices.Properties;
    using RENLAVO.SysDev.Architecture;
    using RENLAVO.SysDev.System;
    using ParametersManager.Architecture;
    using ParametersManager.Valorizations.Attributes;
    using ParametersManager.Valorizations.Configurations;
    using ParametersManager.Valorizations.Parameters;

    /// <summary>
    /// Handles the report of the topology.
    /// </summary>
    public class PrintTopology : GetTopologyTableToPrint
    {
        #region attributes

        // Path for the Brand logo image
        private const string _BRAND_IMAGE_PATH = @"AtsBasic\BrandLogoForPrinting.gif";

        // folder of the bitmaps inside the device
        private const string _BITMAP_FOlDER_PATH = @"Bitmaps\";

        // module full id of the PM that holds the extra data of the device (device name, device image)
        private const string _EXTRADATA_PM_FULL_ID = "AtsBasic#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";

        // full id of the attribute that gives the bitmap of the device to use
        private const string _DEVICE_LOGO_BITMAPPATH_ATTRIBUTE = "MDL#LocalizableDatas|CFG#DeviceView.IdentificationPanel|ATB#identificationPanel.deviceLogo.bitmapPath";

        // color used for the headers at first level
        private const string _COLOR_LIGHTGRAY = "#C0C0C0";

        // color used for the rows at second level
        private const string _COLOR_LIGHTLIGHTGRAY = "#F0F0F0";
        /// <summary>
        /// Attribute ids of the Drive_Identification parameter that AddCharacteristicsDataToPrint
        /// reads for its data rows.
        /// </summary>
        private const string Drive_Hardware_Type = "Drive_HardwareType";
        private const string Drive_Supply_Voltage = "Drive_Supply Voltage";
        private const string Drive_Nominal_Power = "Drive_Nominal Power";
        private const string Drive_Nominal_Current = "Drive_Nominal Current";
        /// <summary>
        /// Cached by GetDeviceParametersManagerPort after the first successful lookup; while no
        /// matching brick is found it stays null, and every call searches the bricks again.
        /// </summary>
        private IParametersManagerPort _deviceParametersManagerPort;

        // Drive Identification configuration
        private IParameter _driveIdentification;

        // Data organized in a hierarchic way.
        private List<TopologyDescriptor> _topologyDescriptorsList;
        #endregion

        #region properties

        /// <summary>
        /// Gets the topology descriptors.
        /// </summary>
        protected override IList<TopologyDescriptor> TopologyDescriptors
        {
            get
            {
                // Population stops at the first exception, for example when GetAttribute returns
                // null for an id and AsString is called on it. The rows added before that point
                // stay in the list, because the list field is assigned before any row is added.
                try
                {
                    // The list is replaced with a new instance on every get, so each read reflects
                    // the current attribute values, and a list obtained earlier is not updated.
                    this.PopulateTopologyDescriptorsList();
                }
                catch (Exception)
                {
                    // ignore the exception and return the list built so far
                }

                // May hold only part of the report after a failure, or no rows at all when
                // "Drive_Current" is missing.
                return this._topologyDescriptorsList;
            }
        }

        /// <summary>
        /// Gets the Brand path.
        /// </summary>
        /// <value>
        /// The path of the Brand logo image.
        /// </value>
        protected override string BrandImagePath
        {
            get
            {
                return _BRAND_IMAGE_PATH;
            }
        }

        /// <summary>
        /// Gets the path of the device image.
        /// </summary>
        protected override string DriveImagePath
        {
            get
            {
                // The base class path is kept when the extra-data model or its logo attribute is
                // absent.
                string value = base.DriveImagePath;
                var paramManagerBrick = this.kernel.ElementsProvider.GetElement<ParametersManagerBrick>(_EXTRADATA_PM_FULL_ID);
                if (paramManagerBrick != null)
                {
                    var logoImageAttribute = paramManagerBrick.parameterManagerPort.GetAttribute(_DEVICE_LOGO_BITMAPPATH_ATTRIBUTE);
                    if (logoImageAttribute != null)
                    {
                        // Every occurrence of "Bitmaps\" is removed, not only a leading one, so
                        // "Bitmaps\logo.gif" becomes "logo.gif".
                        value = logoImageAttribute.AsDisplayedValue().Replace(_BITMAP_FOlDER_PATH, string.Empty);
                    }
                }

                return value;
            }
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="PrintTopology" /> class.
        /// Default constructor.
        /// </summary>
        /// <param name="serviceOwner">The owner.</param>
        public PrintTopology(IDeviceBrick serviceOwner)
           : base(serviceOwner)
        {
        }

        /// <summary>
        /// Resets the list, then fills it section by section. When the "Drive_Current"
        /// sub-configuration is missing, nothing is added and _driveIdentification keeps its value
        /// from an earlier call.
        /// </summary>
        private void PopulateTopologyDescriptorsList()
        {
            _topologyDescriptorsList = new List<TopologyDescriptor>();
            IConfiguration driveIdentifictionConfig = this.m_topologyConfig.GetSubConfiguration("Drive_Current");
            if (driveIdentifictionConfig != null)
            {
                // Stored in a field because each Add method reads its attributes. It must be set
                // before those methods run, and they add nothing while it is null, except
                // AddConfigurationsDataToPrint, which checks only the list.
                _driveIdentification =
                    driveIdentifictionConfig.GetParameter("Drive_Identification");
                AddCharacteristicsDataToPrint();
                AddStructureTableDataToPrint();
                AddCommunicationTableDataToPrint();
                // Runs last, so its rows are lost if any earlier section throws.
                AddConfigurationsDataToPrint();
            }
        }

        private string GetDeviceName()
        {
            string strAttribute = string.Empty;
            var paramManagerBrick = this.kernel.ElementsProvider.GetElement<ParametersManagerBrick>(_EXTRADATA_PM_FULL_ID);
            // The null-conditional call leaves deviceName null when the extra-data brick is
            // missing, and the method then returns an empty string.
            IAttribute deviceName = paramManagerBrick?.parameterManagerPort.GetAttribute("MDL#Environment|CFG#ProjectInformation|ATB#DeviceName");
            if (deviceName != null)
            {
                strAttribute = deviceName.AsString();

                // Truncate Device Name from '\0' char
                if (strAttribute.Contains("\0"))
                {
                    // The attribute can hold a NUL-padded buffer, and only the text before the
                    // first '\0' is kept, so "ATS01\0\0" gives "ATS01".
                    string[] splittedDeviceName = strAttribute.Split('\0');
                    if (splittedDeviceName.Length>0)
                    {
                        strAttribute = splittedDeviceName[0];
                    }
                }
            }

            return strAttribute;
        }

        // This method is used because it exists 2 different values for the DiscreteParameter in the micro files but only one for the VariableSpeed (SinusoidalParameter).
        private string GetNominalCurrentLabel()
        {
            // The resource text is used when the device model is not found, when it has no
            // LongLabel for NCD, or when that attribute is not a StringAttribute, because the as
            // cast yields null.
            string nominalCurrentLabel = Resource.Print_Nominal_Current;
            var ldlAttribute = this.GetDeviceParametersManagerPort()?.GetAttribute("MDL#DeviceParameters|CFG#RAM|PRM#NCD|ATB#LongLabel") as StringAttribute;
            if (ldlAttribute != null)
            {
                nominalCurrentLabel = ldlAttribute.Value;
            }

            return nominalCurrentLabel;
        }

        // This method is used because it exists 2 different values for the DiscreteParameter in the micro files but only one for the VariableSpeed (SinusoidalParameter).
        private string GetSupplyVoltageLabel()
        {
            // The same fallback rule as the nominal current label, applied to the LongLabel of
            // SCAL.
            string supplyVoltageLabel = Resource.Print_Supply_Voltage;
            var ldlAttribute = this.GetDeviceParametersManagerPort()?.GetAttribute("MDL#DeviceParameters|CFG#RAM|PRM#SCAL|ATB#LongLabel") as StringAttribute;
            if (ldlAttribute != null)
            {
                supplyVoltageLabel = ldlAttribute.Value;
            }

            return supplyVoltageLabel;
        }

        private IParametersManagerPort GetDeviceParametersManagerPort()
        {
            // The lookup runs only until a port is cached. A null kernel or elements provider
            // leaves the result null without throwing.
            if (_deviceParametersManagerPort == null)
            {
                // get the bricks (ParamMan bricks) that connect to the DB
                IEnumerable<ParametersManagerBrick> elements = this.kernel?.ElementsProvider?.GetElements<ParametersManagerBrick>();
                if (elements != null)
                {
                    foreach (ParametersManagerBrick element in elements)
                    {
                        // The first brick whose PMId matches is taken, and the search stops there.
                        if (element.parameterManagerPort.PMId.Equals("AtsBasic#DEV#Drive#DeviceModule.CD.ParameterModel"))
                        {
                            _deviceParametersManagerPort = element.parameterManagerPort;
                            break;
                        }
                    }
                }
            }

            return _deviceParametersManagerPort;
        }

        private void AddCharacteristicsDataToPrint()
        {
            // Both guards matter: the list is null only before the first populate, and the
            // parameter is null when "Drive_Identification" is not in the configuration.
            if (_driveIdentification != null && this._topologyDescriptorsList != null)
            {
                _topologyDescriptorsList.Add(new TopologyDescriptor(Resource.Print_Characteristics, string.Empty, _COLOR_LIGHTGRAY));
                // No row checks GetAttribute for null, so a missing id throws and ends the report
                // at this row through the catch in TopologyDescriptors.
                _topologyDescriptorsList.Add(new TopologyDescriptor(Resource.Print_Reference, _driveIdentification.GetAttribute("Drive_Reference").AsString()));
                _topologyDescriptorsList.Add(new TopologyDescriptor(Resource.Print_Hardware_Type, _driveIdentification.GetAttribute(Drive_Hardware_Type).AsString()));
                // This label may come from the device model rather than the resource file, while
                // the value still comes from Drive_Identification.
                _topologyDescriptorsList.Add(new TopologyDescriptor(GetSupplyVoltageLabel(), _driveIdentification.GetAttribute(Drive_Supply_Voltage).AsString()));
                _topologyDescriptorsList.Add(new TopologyDescriptor(Resource.Print_Nominal_Power, _driveIdentification.GetAttribute(Drive_Nominal_Power).AsString()));
                _topologyDescriptorsList.Add(new TopologyDescriptor(GetNominalCurrentLabel(), _driveIdentification.GetAttribute(Drive_Nominal_Current).AsString()));
            }
        }

        private void AddStructureTableDataToPrint()
        {
            if (_driveIdentification != null && this._topologyDescriptorsList != null)
            {
                // The board groups (soft starter, control, power, optional safety) come before the
                // embedded keypad group, which reads card 3.
                _topologyDescriptorsList.Add(new TopologyDescriptor(Resource.Print_Structure, string.Empty, _COLOR_LIGHTGRAY));
                AddSoftStarterInternalCardInfo();

                _topologyDescriptorsList.Add(new TopologyDescriptor(Resource.Embedded_Keypad, string.Empty, _COLOR_LIGHTLIGHTGRAY));
                _topologyDescriptorsList.Add(new TopologyDescriptor(Resource.Print_Reference, _driveIdentification.GetAttribute("Drive_Internal Card 3 Info.Reference").AsString()));
                // Passing true strips the first character of the stored version instead of
                // applying the pattern match.
                _topologyDescriptorsList.Add(new TopologyDescriptor(Resource.Print_Version, ConvertVersionToSimpleFormat(_driveIdentification.GetAttribute("Drive_Internal Card 3 Info.Version").AsString(), true)));
                _topologyDescriptorsList.Add(new TopologyDescriptor(Resource.Print_Serial_Number, _driveIdentification.GetAttribute("Drive_Internal Card 3 Info.SerialNumber").AsString()));
                _topologyDescriptorsList.Add(new TopologyDescriptor(Resource.Print_Checksum, _driveIdentification.GetAttribute("Drive_Internal Card 3 Info.Checksum").AsString()));
            }
        }

        private void AddSoftStarterInternalCardInfo()
        {
            if (_driveIdentification != null && this._topologyDescriptorsList != null)
            {
                // Unlike the other group headers, this header row carries the drive reference as
                // its value.
                _topologyDescriptorsList.Add(new TopologyDescriptor(Resource.Print_SoftStarter, _driveIdentification.GetAttribute("Drive_Reference").AsString(), _COLOR_LIGHTLIGHTGRAY));
                _topologyDescriptorsList.Add(new TopologyDescriptor(Resource.Print_Serial_Number, _driveIdentification.GetAttribute("Drive_Product serial number").AsString()));
                // Passing false extracts the first numeric part with the regular expression rather
                // than dropping the first character.
                _topologyDescriptorsList.Add(new TopologyDescriptor(Resource.Print_Version, ConvertVersionToSimpleFormat(_driveIdentification.GetAttribute("Drive_Display Firmware Version").AsString(), false)));
                _topologyDescriptorsList.Add(new TopologyDescriptor(Resource.Print_ControlBoardHeader, string.Empty, _COLOR_LIGHTLIGHTGRAY));
                _topologyDescriptorsList.Add(new TopologyDescriptor(Resource.Print_Reference, _driveIdentification.GetAttribute("Drive_Internal Card 1 Info.Reference").AsString()));
                _topologyDescriptorsList.Add(new TopologyDescriptor(Resource.Print_Version, ConvertVersionToSimpleFormat(_driveIdentification.GetAttribute("Drive_Internal Card 1 Info.Version").AsString(), true)));
                _topologyDescriptorsList.Add(new TopologyDescriptor(Resource.Print_Serial_Number, _driveIdentification.GetAttribute("Drive_Internal Card 1 Info.SerialNumber").AsString()));
                _topologyDescriptorsList.Add(new TopologyDescriptor(Resource.Print_Checksum, _driveIdentification.GetAttribute("Drive_Internal Card 1 Info.Checksum").AsString()));
                _topologyDescriptorsList.Add(new TopologyDescriptor(Resource.Print_PowerBoardHeader, string.Empty, _COLOR_LIGHTLIGHTGRAY));
                _topologyDescriptorsList.Add(new TopologyDescriptor(Resource.Print_Reference, _driveIdentification.GetAttribute("Drive_Internal Card 2 Info.Reference").AsString()));
                _topologyDescriptorsList.Add(new TopologyDescriptor(Resource.Print_Version, ConvertVersionToSimpleFormat(_driveIdentification.GetAttribute("Drive_Internal Card 2 Info.Version").AsString(), true)));
                _topologyDescriptorsList.Add(new TopologyDescriptor(Resource.Print_Serial_Number, _driveIdentification.GetAttribute("Drive_Internal Card 2 Info.SerialNumber").AsString()));
                _topologyDescriptorsList.Add(new TopologyDescriptor(Resource.Print_Checksum, _driveIdentification.GetAttribute("Drive_Internal Card 2 Info.Checksum").AsString()));

                // The safety board group, read from card 8, is skipped when the drive reference is
                // in CommonConstants.safetyBoardNotSupportedReference.
                if (!CommonConstants.safetyBoardNotSupportedReference.Contains(_driveIdentification.GetAttribute("Drive_Reference").AsString()))
                {
                    _topologyDescriptorsList.Add(new TopologyDescriptor(Resource.Print_SafetyBoardHeader, string.Empty, _COLOR_LIGHTLIGHTGRAY));
                    _topologyDescriptorsList.Add(new TopologyDescriptor(Resource.Print_Reference, _driveIdentification.GetAttribute("Drive_Internal Card 8 Info.Reference").AsString()));
                    _topologyDescriptorsList.Add(new TopologyDescriptor(Resource.Print_Version, ConvertVersionToSimpleFormat(_driveIdentification.GetAttribute("Drive_Internal Card 8 Info.Version").AsString(), true)));
                    _topologyDescriptorsList.Add(new TopologyDescriptor(Resource.Print_Serial_Number, _driveIdentification.GetAttribute("Drive_Internal Card 8 Info.SerialNumber").AsString()));
                    _topologyDescriptorsList.Add(new TopologyDescriptor(Resource.Print_Checksum, _driveIdentification.GetAttribute("Drive_Internal Card 8 Info.Checksum").AsString()));
                }
            }
        }

        private void AddCommunicationTableDataToPrint()
        {
            if (_driveIdentification != null && this._topologyDescriptorsList != null)
            {
                // The communication section adds only its header row, with no data rows under it.
                _topologyDescriptorsList.Add(new TopologyDescriptor(Resource.Print_CommunicationHeader, string.Empty, _COLOR_LIGHTGRAY));
            }
        }

        private void AddConfigurationsDataToPrint()
        {
            if (this._topologyDescriptorsList != null)
            {
                _topologyDescriptorsList.Add(new TopologyDescriptor(Resource.Print_Configurations, string.Empty, _COLOR_LIGHTGRAY));
                System.Reflection.Assembly assemblyInfo = System.Reflection.Assembly.GetExecutingAssembly();                
                _topologyDescriptorsList.Add(new TopologyDescriptor(Resource.Print_Software_Release, assemblyInfo.GetName().Version.ToString()));
                _topologyDescriptorsList.Add(new TopologyDescriptor(Resource.Print_Device_Name, this.GetDeviceName()));
            }
        }

        /// <summary>
        /// A null or empty input gives an empty string in both modes.
        /// </summary>
        private string ConvertVersionToSimpleFormat(string completeFirmwareVersion, bool isChild = false)
        {
            string firmwareVersion = string.Empty;
            // Matches digits, an optional single dot, then optional digits, so "FW 2.14 b7" yields
            // "2.14" and "3.0.1" yields "3.0".
            Regex regularExpression = new Regex(@"\d+[.]{0,1}\d*");
            if (!string.IsNullOrEmpty(completeFirmwareVersion))
            {
                // In child mode the first character is removed, so "V1.2" becomes "1.2". Otherwise
                // the first match is taken, and a string without digits gives an empty string,
                // because a failed Match has an empty value.
                firmwareVersion = isChild ? completeFirmwareVersion.Remove(0, 1) : regularExpression.Match(completeFirmwareVersion).ToString();
            }

            return firmwareVersion;
        }
    }
}
