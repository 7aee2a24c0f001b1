/*
 * Builds the rows of the printed topology table from the drive identification attributes in the
 * "Drive_Current" sub-configuration. Rows are added in a fixed sequence of titled groups:
 * characteristics, structure (panel, device, control board, power board, embedded comm, option
 * slots A to C) and configurations. The value-less title rows carry one of the two gray color
 * constants. Two helpers read the extra-data parameter manager, looked up by full id: one for the
 * device name and one for the device logo path. The brand image path is a constant.
 */
using System.Collections.Generic;
using System.Reflection;
using BriraTix.Properties;
using ParametersManager.Architecture;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.System;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Parameters;

namespace BriraTix.DataToPrint
{
    /// <summary>
    /// Class PrintTopology
    /// Builds the topology table to print with explicit titles.
    /// </summary>
    public class PrintTopology : GetTopologyTableToPrint
    {
        private const string _BRAND_IMAGE_PATH = @"Fortis\BrandLogoForPrinting.gif";
        private const string _BITMAP_FOlDER_PATH = @"Bitmaps\";
        /// <summary>
        /// Full id used to fetch the extra-data parameter manager in both DriveImagePath and
        /// GetDeviceName.
        /// </summary>
        private const string _EXTRADATA_PM_FULL_ID = "FORTIS#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
        private const string _DEVICE_LOGO_BITMAPPATH_ATTRIBUTE = @"MDL#LocalizableDatas|CFG#DeviceView.IdentificationPanel|ATB#identificationPanel.deviceLogo.bitmapPath";

        /// <summary>
        /// Passed as the third argument on top-level section rows. The lighter value below marks
        /// sub-group rows.
        /// </summary>
        private const string _COLOR_LIGHTGRAY = "#C0C0C0";
        private const string _COLOR_LIGHTLIGHTGRAY = "#F0F0F0";
        /// <summary>
        /// Suffix checked on the firmware version string before it is printed.
        /// </summary>
        private const string ShadowFamily = "Shadow";

        /// <summary>
        /// Initializes a new instance of the <see cref="PrintTopology"/> class.
        /// </summary>
        /// <param name="serviceOwner">The service owner.</param>
        public PrintTopology(IDeviceBrick serviceOwner) : base(serviceOwner)
        {}

        /// <summary>
        /// Gets the topology descriptors.
        /// </summary> 
        protected override IList<TopologyDescriptor> TopologyDescriptors
        {
            get
            {
                // Without this sub-configuration no table is built, and the getter returns null
                // instead of an empty list.
                var currentConfiguration = m_topologyConfig.GetSubConfiguration("Drive_Current");
                if (currentConfiguration == null)
                {
                    return null;
                }

                // Every drive row below reads a named attribute of this single parameter. The
                // option board slots also take their version from it, not from their own
                // identification parameters.
                var driveIdentificationParameter = currentConfiguration.GetParameter("Drive_Identification");

                var tds = new List<TopologyDescriptor>();

                // Characteristics
                tds.Add(new TopologyDescriptor(Resources.Print_Characteristics, string.Empty, _COLOR_LIGHTGRAY));
                // Each row pairs a localized label from Resources with the attribute value as a
                // string. The displayed reference is reused as the value of the Device group row
                // at 760.
                tds.Add(new TopologyDescriptor(Resources.Print_Reference, driveIdentificationParameter.GetAttribute("Drive_Displayed Reference").AsString()));
                tds.Add(new TopologyDescriptor(Resources.Print_Hardware_Type, driveIdentificationParameter.GetAttribute("Drive_HardwareType").AsString()));
                tds.Add(new TopologyDescriptor(Resources.Print_Supply_Voltage, driveIdentificationParameter.GetAttribute("Drive_Supply Voltage").AsString()));
                tds.Add(new TopologyDescriptor(Resources.Print_Nominal_Power, driveIdentificationParameter.GetAttribute("Drive_Nominal Power").AsString()));
                tds.Add(new TopologyDescriptor(Resources.Print_Nominal_Current, driveIdentificationParameter.GetAttribute("Drive_Nominal Current").AsString()));
                // Empty when the extra-data manager or its device name attribute is missing.
                tds.Add(new TopologyDescriptor(Resources.Print_Device_Name, GetDeviceName()));

                // Structure
                tds.Add(new TopologyDescriptor(Resources.Print_Structure, string.Empty, _COLOR_LIGHTGRAY));

                // Panel
                tds.Add(new TopologyDescriptor(Resources.Apm_Panel_Serial_Number, string.Empty, _COLOR_LIGHTLIGHTGRAY));
                // The panel serial number is the only row in the Panel group.
                tds.Add(new TopologyDescriptor(Resources.Print_Serial_Number, driveIdentificationParameter.GetAttribute("Drive_APM Panel Serial Number").AsString()));

                // Device
                tds.Add(new TopologyDescriptor(Resources.Print_Device, driveIdentificationParameter.GetAttribute("Drive_Displayed Reference").AsString(), _COLOR_LIGHTLIGHTGRAY));
                // Product serial number, fieldbus and address rows all belong to the Device group
                // opened just above.
                tds.Add(new TopologyDescriptor(Resources.Print_Serial_Number, driveIdentificationParameter.GetAttribute("Drive_Product serial number").AsString()));
                // Fdb
                tds.Add(new TopologyDescriptor(Resources.Print_Filedbus, driveIdentificationParameter.GetAttribute("Drive_Fieldbus").AsString()));
                tds.Add(new TopologyDescriptor(Resources.Print_Address, driveIdentificationParameter.GetAttribute("Drive_FieldbusAddress").AsString()));
                // Version

                var productVersion = driveIdentificationParameter.GetAttribute("Drive_Firmware Version").AsString();
                // Example: "V1.2_Shadow" ends with "Shadow", so the helper trims it before the
                // Version row is added. Any other version is printed as read.
                if (productVersion.EndsWith(ShadowFamily))
                {
                    productVersion = GetFirmwareRemovingShadow(productVersion);
                }
                tds.Add(new TopologyDescriptor(Resources.Print_Version, productVersion));

                // Control board
                tds.Add(new TopologyDescriptor(Resources.ControlBoardHeader, string.Empty, _COLOR_LIGHTLIGHTGRAY));
                // The control board rows come from the "Internal Card 1" attributes. The power
                // board rows below come from "Internal Card 2".
                tds.Add(new TopologyDescriptor(Resources.Print_Serial_Number, driveIdentificationParameter.GetAttribute("Drive_Internal Card 1 Info.SerialNumber").AsString()));
                tds.Add(new TopologyDescriptor(Resources.Print_Version, driveIdentificationParameter.GetAttribute("Drive_Internal Card 1 Info.Version").AsString()));

                // Power board
                tds.Add(new TopologyDescriptor(Resources.PowerBoardHeader, string.Empty, _COLOR_LIGHTLIGHTGRAY));
                tds.Add(new TopologyDescriptor(Resources.Print_Serial_Number, driveIdentificationParameter.GetAttribute("Drive_Internal Card 2 Info.SerialNumber").AsString()));
                tds.Add(new TopologyDescriptor(Resources.Print_Version, driveIdentificationParameter.GetAttribute("Drive_Internal Card 2 Info.Version").AsString()));

                // Embedded Comm
                // Fdb
                tds.Add(new TopologyDescriptor(Resources.Print_Embedded_Comm, string.Empty, _COLOR_LIGHTLIGHTGRAY));
                tds.Add(new TopologyDescriptor(Resources.Print_Filedbus, driveIdentificationParameter.GetAttribute("Drive_Embedded Card Fieldbus").AsString()));
                tds.Add(new TopologyDescriptor(Resources.Print_Address, driveIdentificationParameter.GetAttribute("Drive_Embedded Card Fieldbus Address").AsString()));
                // The embedded comm version comes from the "Internal Card 6" attributes, while its
                // fieldbus and address use the embedded card attributes.
                tds.Add(new TopologyDescriptor(Resources.Print_Version, driveIdentificationParameter.GetAttribute("Drive_Internal Card 6 Info.Version").AsString()));

                // Slot A
                var optionBoardAConfiguration = currentConfiguration.GetSubConfiguration("OB1_Current");
                // A slot block is added only when the sub-configuration and its identification
                // parameter both exist and the reference and vendor name are both non-empty. An
                // empty slot adds no rows.
                if (optionBoardAConfiguration != null)
                {
                    var optionBoardAParameter = optionBoardAConfiguration.GetParameter("OB1_Identification");
                    if (optionBoardAParameter != null)
                    {
                        var optionBoardAName = optionBoardAParameter.GetAttribute("OB1_Name").AsString();
                        var optionBoardAReference = optionBoardAParameter.GetAttribute("OB1_Reference").AsString();
                        var optionBoardAVendorName = optionBoardAParameter.GetAttribute("OB1_VendorName").AsString();

                        if (!string.IsNullOrEmpty(optionBoardAReference) && !string.IsNullOrEmpty(optionBoardAVendorName))
                        {
                            // The board name is the value of the slot's group row. The version row
                            // reads "Option Board 1" from the drive identification parameter.
                            tds.Add(new TopologyDescriptor(Resources.Print_Slot_A, optionBoardAName, _COLOR_LIGHTLIGHTGRAY));
                            tds.Add(new TopologyDescriptor(Resources.Print_Reference, optionBoardAReference));
                            tds.Add(new TopologyDescriptor(Resources.Print_Version, driveIdentificationParameter.GetAttribute("Drive_Option Board 1 Info.Version").AsString()));
                        }
                    }
                }

                // Slot B
                var optionBoardBConfiguration = currentConfiguration.GetSubConfiguration("OB2_Current");
                if (optionBoardBConfiguration != null)
                {
                    var optionBoardBParameter = optionBoardBConfiguration.GetParameter("OB2_Identification");
                    if (optionBoardBParameter != null)
                    {
                        var optionBoardBName = optionBoardBParameter.GetAttribute("OB2_Name").AsString();
                        var optionBoardBReference = optionBoardBParameter.GetAttribute("OB2_Reference").AsString();
                        var optionBoardBVendorName = optionBoardBParameter.GetAttribute("OB2_VendorName").AsString();

                        if (!string.IsNullOrEmpty(optionBoardBReference) && !string.IsNullOrEmpty(optionBoardBVendorName))
                        {
                            // Same rule as slot A, using the OB2 attributes and "Option Board 2"
                            // for the version.
                            tds.Add(new TopologyDescriptor(Resources.Print_Slot_B, optionBoardBName, _COLOR_LIGHTLIGHTGRAY));
                            tds.Add(new TopologyDescriptor(Resources.Print_Reference, optionBoardBReference));
                            tds.Add(new TopologyDescriptor(Resources.Print_Version, driveIdentificationParameter.GetAttribute("Drive_Option Board 2 Info.Version").AsString()));
                        }
                    }
                }

                // Slot C
                var optionBoardCConfiguration = currentConfiguration.GetSubConfiguration("OB3_Current");
                if (optionBoardCConfiguration != null)
                {
                    var optionBoardCParameter = optionBoardCConfiguration.GetParameter("OB3_Identification");
                    if (optionBoardCParameter != null)
                    {
                        var optionBoardCName = optionBoardCParameter.GetAttribute("OB3_Name").AsString();
                        var optionBoardCReference = optionBoardCParameter.GetAttribute("OB3_Reference").AsString();
                        var optionBoardCVendorName = optionBoardCParameter.GetAttribute("OB3_VendorName").AsString();

                        if (!string.IsNullOrEmpty(optionBoardCReference) && !string.IsNullOrEmpty(optionBoardCVendorName))
                        {
                            // Same rule as slot A, using the OB3 attributes and "Option Board 3"
                            // for the version.
                            tds.Add(new TopologyDescriptor(Resources.Print_Slot_C, optionBoardCName, _COLOR_LIGHTLIGHTGRAY));
                            tds.Add(new TopologyDescriptor(Resources.Print_Reference, optionBoardCReference));
                            tds.Add(new TopologyDescriptor(Resources.Print_Version, driveIdentificationParameter.GetAttribute("Drive_Option Board 3 Info.Version").AsString()));
                        }
                    }
                }

                // Configurations
                tds.Add(new TopologyDescriptor(Resources.Print_Configurations, string.Empty, _COLOR_LIGHTGRAY));
                // The software release is the version of the assembly that contains this class.
                tds.Add(new TopologyDescriptor(Resources.Print_Software_Release, Assembly.GetExecutingAssembly().GetName().Version.ToString()));

                return tds;
            }
        }

        private string GetFirmwareRemovingShadow(string firmware)
        {
            var shadowText = "_" + ShadowFamily;
            // Removes the length of "_Shadow", 7 characters, from the end. For example,
            // "V1.2_Shadow" (11 characters) gives Substring(0, 4), which is "V1.2".
            return firmware.Substring(0,firmware.Length - shadowText.Length);
        }

        /// <summary>
        /// Gets the brand image path.
        /// </summary>
        protected override string BrandImagePath
        {
            get
            {
                return _BRAND_IMAGE_PATH;
            }
        }

        /// <summary>
        /// Gets the drive image path.
        /// </summary>
        protected override string DriveImagePath
        {
            get
            {
                // The base path is kept as the fallback when the extra-data manager or the logo
                // attribute is missing.
                var bitmapPath = base.DriveImagePath;

                var extraDataPm = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(_EXTRADATA_PM_FULL_ID);
                if (extraDataPm != null)
                {
                    var deviceLogoBitmapPath = extraDataPm.parameterManagerPort.GetAttribute(_DEVICE_LOGO_BITMAPPATH_ATTRIBUTE);
                    if (deviceLogoBitmapPath != null)
                    {
                        // The displayed value has every "Bitmaps\" occurrence removed, so
                        // "Bitmaps\x.gif" becomes "x.gif".
                        bitmapPath = deviceLogoBitmapPath.AsDisplayedValue().Replace(_BITMAP_FOlDER_PATH, string.Empty);
                    }
                }

                return bitmapPath;
            }
        }

        private string GetDeviceName()
        {
            // Stays empty if the manager lookup or the DeviceName attribute returns null, so the
            // Device Name row still prints.
            var deviceName = string.Empty;
            var extraDataPm = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(_EXTRADATA_PM_FULL_ID);
            if (extraDataPm != null)
            {
                var deviceNameAttribute = extraDataPm.parameterManagerPort.GetAttribute(@"MDL#Environment|CFG#ProjectInformation|ATB#DeviceName");
                if (deviceNameAttribute != null)
                {
                    deviceName = deviceNameAttribute.AsString();
                }
            }
            return deviceName;
        }
    }
}
