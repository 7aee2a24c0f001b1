/*
 * Reads identification data from a connected drive over its active protocol and writes it into the
 * topology identification parameter of the project model. UpdateTopologyData is the entry point.
 * It chooses the working or the current identification parameter, connects, and runs a fixed chain
 * of readers. Each reader sends ReadObjects or ReadParamsNonCons requests, decodes the returned
 * bytes into versions, serial numbers, references and fieldbus settings, and stores them through
 * UpdateInformationToProject. The readers share state through instance fields (the drive
 * reference, PWVU and product revision values, the three option board type codes, the RSTP strings
 * and the currentValues dictionary), so later steps rely on earlier ones having run, and the
 * protocol is disconnected in a finally block.
 */
using RENLAVO.FM;
using RENLAVO.SysDev;
using RENLAVO.SysDev.Architecture;
using RENLAVO.SysDev.System;
using DriveTransportServices.DriveTransportTypes;
using FortisDtmKernelPanels.TopologyPanel;
using ReferenceInfo = K2Dtm.Common.TopologyDataModel.ReferenceInfo;
using BriraTix.Properties;
using ParametersManager.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using ArchitectureLayer.Services;
using static BriraTix.Identification.ConstValues;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
namespace BriraTix.Identification
{
    /// <summary>
    /// Update Topology From Physical Class.
    /// </summary>
    [DefaultService(true)]
    public class FortisUpdateTopologyFromPhysical : UpdateTopologyFromPhysical
    {
        #region <<< DATA ATTRIBUTES >>>
        
        /// <summary>
        /// Indicates the path to the current system identification.
        /// </summary>
        private const string PATH_CURRENT_DRIVE_IDENTIFICATION = "MDL#Topology|CFG#Drive_Current|PRM#Drive_Identification";

        /// <summary>
        /// Indicates the path of the system identification in the "working hypothesis".
        /// </summary>
        private const string PATH_TEMP_DRIVE_IDENTIFICATION = "MDL#Topology|CFG#Drive_Temp|PRM#Drive_Identification";

        /// <summary>
        /// Indicates the path of the supported firmware versions
        /// </summary>
        private const string SUPPORTED_FIRMWARE = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_Firmware Version|PPT#SupportedValues";

        /// <summary>
        /// name of the attribute in the shared model for the drive firmware version.
        /// </summary>
        private const string ATTRIBUTE_DRIVE_VERSION = "Drive_Firmware Version";

        /// <summary>
        /// name of the attribute in the shared model for the drive reference.
        /// </summary>
        private const string ATTRIBUTE_DRIVE_REFERENCE = "Drive_Reference";

        /// <summary>
        /// name of the attribute in the shared model for the drive PWVU reference.
        /// </summary>
        private const string ATTRIBUTE_DRIVE_PWVU = "Drive_PWVU";

        /// <summary>
        /// name of the attribute in the shared model for the drive displayed reference.
        /// </summary>
        private const string ATTRIBUTE_DRIVE_DISPLAYED_REFERENCE = "Drive_Displayed Reference";

        /// <summary>
        /// name of the attribute in the shared model for the drive vendor name.
        /// </summary>
        private const string ATTRIBUTE_DRIVE_VENDOR_NAME = "Drive_VendorName";

        /// <summary>
        /// name of the attribute in the shared model for the serial number.
        /// </summary>
        private const string ATTRIBUTE_DRIVE_SERIAL_NUMBER = "Drive_Product serial number";

        /// <summary>
        /// name of the attribute in the shared model for the power board serial number.
        /// </summary>
        private const string ATTRIBUTE_POWER_BOARD_SERIAL_NUMBER = "Drive_Internal Card 2 Info.SerialNumber";

        /// <summary>
        /// name of the attribute in the shared model for the power board version.
        /// </summary>
        private const string ATTRIBUTE_POWER_BOARD_VERSION = "Drive_Internal Card 2 Info.Version";

        /// <summary>
        /// name of the attribute in the shared model for the control board serial number.
        /// </summary>
        private const string ATTRIBUTE_CONTROL_BOARD_SERIAL_NUMBER = "Drive_Internal Card 1 Info.SerialNumber";

        /// <summary>
        /// name of the attribute in the shared model for the control board version.
        /// </summary>
        private const string ATTRIBUTE_CONTROL_BOARD_VERSION = "Drive_Internal Card 1 Info.Version";

        /// <summary>
        /// name of the attribute in the shared model for the option board 1 serial number.
        /// </summary>
        private const string ATTRIBUTE_OPTION_BOARD_1_SERIAL_NUMBER = "Drive_Option Board 1 Info.SerialNumber";

        /// <summary>
        /// name of the attribute in the shared model for the option board 1 version.
        /// </summary>
        private const string ATTRIBUTE_OPTION_BOARD_1_VERSION = "Drive_Option Board 1 Info.Version";
        /// <summary>
        /// Attribute that receives the type code read for option board slot 1, written as decimal
        /// text, or 0 when the slot reads back empty.
        /// </summary>
        private const string ATTRIBUTE_OPTION_BOARD_O1CT = "Drive_O1CT";
        /// <summary>
        /// name of the attribute in the shared model for the option board 2 serial number.
        /// </summary>
        private const string ATTRIBUTE_OPTION_BOARD_2_SERIAL_NUMBER = "Drive_Option Board 2 Info.SerialNumber";

        /// <summary>
        /// name of the attribute in the shared model for the option board 2 version.
        /// </summary>
        private const string ATTRIBUTE_OPTION_BOARD_2_VERSION = "Drive_Option Board 2 Info.Version";
        /// <summary>
        /// Same as the slot 1 type attribute, for option board slot 2.
        /// </summary>
        private const string ATTRIBUTE_OPTION_BOARD_O2CT = "Drive_O2CT";
        /// <summary>
        /// Same as the slot 1 type attribute, for option board slot 3.
        /// </summary>
        private const string ATTRIBUTE_OPTION_BOARD_O3CT = "Drive_O3CT";
        /// <summary>
        /// name of the attribute in the shared model for the option board 3 version.
        /// </summary>
        private const string ATTRIBUTE_OPTION_BOARD_3_VERSION = "Drive_Option Board 3 Info.Version";

        /// <summary>
        /// name of the attribute in the shared model for the option board 3 serial number.
        /// </summary>
        private const string ATTRIBUTE_OPTION_BOARD_3_SERIAL_NUMBER = "Drive_Option Board 3 Info.SerialNumber";

        /// <summary>
        /// name of the attribute in the shared model for the VGP.
        /// </summary>
        private const string ATTRIBUTE_DRIVE_VGP = "Drive_VGP";

        /// <summary>
        /// path of the attribute in the full Supply Voltage
        /// </summary>
        private const string ATTRIBUTE_DRIVE_SUPPLY_VOLTAGE = "Drive_Supply Voltage";

        /// <summary>
        /// path of the attribute in the full Nominal Power
        /// </summary>
        private const string ATTRIBUTE_DRIVE_NOMINAL_POWER = "Drive_Nominal Power";

        /// <summary>
        /// path of the attribute in the full Nominal Current
        /// </summary>
        private const string ATTRIBUTE_DRIVE_NOMINAL_CURRENT = "Drive_Nominal Current";

        /// <summary>
        /// name of the attribute for the Drive Hardware type
        /// </summary>
        private const string ATTRIBUTE_HARDWARE_TYPE = "Drive_HardwareType";

        /// <summary>
        /// name of the attribute for the Drive Family
        /// </summary>
        private const string ATTRIBUTE_FAMILY = "Drive_Family";

        /// <summary>
        /// The device parameter model.
        /// </summary>
        private const string MODEL_PATH = "{0}#DEV#Drive#DeviceModule.CD.ParameterModel";

        /// <summary>
        /// The device parameters containing the PAN ID.
        /// </summary>
        private const string DEVICE_PARAMETERS = "DeviceParameters";

        /// <summary>
        /// The identifier of the RAM configuration.
        /// </summary>
        private const string RAM_CONFIGURATION = "RAM";

        /// <summary>
        /// The value attribute.
        /// </summary>
        private const string VALUE_ATTRIBUTE = "Value";

        /// <summary>
        ///  Ethernet board  firmware version
        /// </summary>
        private string ethernetCardVersionForRstp;

        /// <summary>
        ///  vgp version
        /// </summary>
        private string vgpVersionForRstp;

        /// <summary>
        /// Prefix of the power brick serial number attributes. UpdateBrickInformationToModel
        /// appends a brick number, and the trailing space separates the prefix from that number.
        /// </summary>
        private const string ATTR_PB_SERIALNO = "Drive_PB SerialNo ";

        /// <summary>
        /// Prefix of the power brick version attributes, completed with a brick number in the same
        /// way.
        /// </summary>
        private const string ATTR_PB_VERSION = "Drive_PB Version ";

        // Private fields
        private const string ATTR_AFE_SERIALNO = "Drive_AFE SerialNo ";

        /// <summary>
        /// AFE brick version prefix, completed with a brick number.
        /// </summary>
        private const string ATTR_AFE_VERSION = "Drive_AFE Version ";

        /// <summary>
        /// BU brick serial number prefix, completed with a brick number.
        /// </summary>
        private const string ATTR_BU_SERIALNO = "Drive_BU SerialNo ";

        /// <summary>
        /// BU brick version prefix, completed with a brick number.
        /// </summary>
        private const string ATTR_BU_VERSION = "Drive_BU Version ";
        /// <summary>
        /// Hold PWVU value.
        /// </summary>
        private ushort PWVUValue;

        /// <summary>
        /// Hold  Product Revision Type value.
        /// </summary>
        private ushort PRTValue;

        /// <summary>
        /// Set by GetDriveProductIdentification to whether the supported firmware list holds the
        /// drive version with a "_Shadow" suffix, and passed to the RSTP support service. It keeps
        /// its previous value when the supported firmware attribute is missing.
        /// </summary>
        private bool supportsFosh;

        /// <summary>
        /// Store the identification parameter
        /// </summary>
        private IParameter identificationParamter;

        /// <summary>
        /// Hold Drive Reference value.
        /// </summary>
        private string driveReference;

        /// <summary>
        /// Store the device brick
        /// </summary>
        private IDeviceBrick deviceBrick;

        /// <summary>
        /// Data used in the physical identification services.
        /// </summary>
        private IdentificationTools identificationTools;

        /// <summary>
        /// The regular expression to find if given device type is ATV9xx.
        /// </summary>
        private Regex regularExpForDeviceType;

        /// <summary>
        /// VGP of the device
        /// </summary>
        private short m_PhysicalDeviceVgp;
        /// <summary>
        /// EFW1 value
        /// </summary>
        private const string ATTRIBUTE_DRIVE_EFW1 = "Drive_EFW1";

        /// <summary>
        /// EFW1 parameter address value
        /// </summary>
        private const ushort EFW1_PARAMETER_ADD = 64474;

        /// <summary>
        /// Current FieldBus protocol in drive
        /// </summary>
        private const string ATTRIBUTE_DRIVE_FIELDBUS = "Drive_Fieldbus";

        /// <summary>
        /// Fieldbus address configured in drive
        /// </summary>
        private const ushort ADD_PARAMETER_ADD = 6001;

        /// <summary>
        /// Drive field bus address value
        /// </summary>
        private const string ATTRIBUTE_DRIVE_FIELDBUS_ADDRESS = "Drive_FieldbusAddress";

        /// <summary>
        /// Embedded Communication Fieldbus Protocol
        /// </summary>
        private const string ATTRIBUTE_DRIVE_EMBEDDED_COMM_FIELDBUS = "Drive_Embedded Card Fieldbus";

        /// <summary>
        /// Embedded Communication Fieldbus IP Address
        /// </summary>
        private const string ATTRIBUTE_DRIVE_EMBEDDED_COMM_FIELDBUS_ADDRESS = "Drive_Embedded Card Fieldbus Address";

        /// <summary>
        /// Option Board 1 Fieldbus Address
        /// </summary>
        private const string ATTRIBUTE_OB1_FIELDBUS_ADDRESS = "Drive_Option Board 1 Fieldbus Address";

        /// <summary>
        /// Option Board 1 Fieldbus Protocol
        /// </summary>
        private const string ATTRIBUTE_OB1_FIELDBUS = "Drive_Option Board 1 Fieldbus";

        /// <summary>
        /// Option Board 2 Fieldbus Address
        /// </summary>
        private const string ATTRIBUTE_OB2_FIELDBUS_ADDRESS = "Drive_Option Board 2 Fieldbus Address";

        /// <summary>
        /// Option Board 2 Fieldbus Protocol
        /// </summary>
        private const string ATTRIBUTE_OB2_FIELDBUS = "Drive_Option Board 2 Fieldbus";

        /// <summary>
        /// Option Board 3 Fieldbus Protocol
        /// </summary>
        private const string ATTRIBUTE_OB3_FIELDBUS = "Drive_Option Board 3 Fieldbus";

        /// <summary>
        /// name of the attribute in the shared model for the ethernet board version.
        /// </summary>
        private const string ATTRIBUTE_ETHERNET_BOARD_VERSION = "Drive_Internal Card 6 Info.Version";

        /// <summary>
        /// name of the attribute in the shared model for the ethernet board serial number.
        /// </summary>
        private const string ATTRIBUTE_ETHERNET_BOARD_SERIAL_NUMBER = "Drive_Internal Card 6 Info.SerialNumber";

        /// <summary>
        /// Drive_OCCT attribute
        /// </summary>
        private const string ATTRIBUTE_DRIVE_OCCT = "Drive_OCCT";

        /// <summary>
        /// Drive_DriveFirmware attribute
        /// </summary>
        private const string ATTRIBUTE_DRIVE_DRIVEFIRMWARE = "Drive_DriveFirmware";

        /// <summary>
        /// Parameter address whose value becomes the option board fieldbus address for the
        /// Profibus, DeviceNet and Powerlink type codes below.
        /// </summary>
        private const ushort ADRC_PARAMETER_ADD = 6601;

        /// <summary>
        /// Parameter address whose value becomes the option board fieldbus address for the three
        /// CANopen type codes.
        /// </summary>
        private const ushort ADCO_PARAMETER_ADD = 6051;

        /// <summary>
        /// Option board type codes, compared with the first two bytes of an option board object
        /// read big-endian. The three CANopen codes share one address parameter.
        /// </summary>
        private const ushort OB_CANOPEN_DAISY_CHAIN = 130;

        private const ushort OB_CANOPEN_OPEN_TERMINAL = 131;

        private const ushort OB_CANOPEN_SUBD9 = 17;

        private const ushort OB_DEVICENET = 18;

        private const ushort OB_PROFIBUS_DPV1 = 15;

        private const ushort OB_PROFIBUS_STRAIGHT_CONNECTOR = 52;

        /// <summary>
        /// Type code that triggers the EFW1 read for slot 1 and takes the slot's fieldbus address
        /// from the second IP object in slots 1 and 2.
        /// </summary>
        private const ushort OB_ETHERNETIP_MODBUSTCP = 135;

        private const ushort OB_PROFINET = 37;

        /// <summary>
        /// For this code in slot 1, the fieldbus address also comes from the second IP object.
        /// </summary>
        private const ushort OB_PROFINETV2 = 40;

        private const ushort OB_POWERLINK = 34;

        /// <remarks>
        ///  Path of the device name in the project information
        /// </remarks>
        private const string DEVICE_NAME_PATH = "MDL#Environment|CFG#ProjectInformation|ATB#DeviceName";

        /// <remarks>
        ///  Identifier of the extra data parameter model
        /// </remarks>
        private const string EXTRADATAPM = "FORTIS#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";

        /// <remarks>
        ///  Path of the DownGrade Compatibility OF Project
        /// </remarks>
        private const string DOWNGRADEDCOMPATH = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedCom|ATB#value";

        /// <remarks>
        ///  Indicates whether the device recovery mode is enabled
        /// </remarks>
        private bool _isDtrModeEnabled;

        /// <remarks>
        ///  Path of the DynamicTopologyChange
        /// </remarks>		
        private const string DYNAMICTOPOLOGYSUPPORTED = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#DynamicTopologySupported";

        /// <remarks>
        ///  Path of the Compatibility Mode of Project
        /// </remarks>		
        private const string COMPATIBILITYMODEPATH = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#CompatibilityMode|ATB#value";

        /// <remarks>
        ///  Path of the Forward Compatibility Mode of Project
        /// </remarks>		
        private const string ForwardCompatibility = "MDL#Environment|CFG#DeviceStates|PRM#ForwardCompatibility|ATB#value";

        /// <remarks>
        ///  Relative path of the reference filter configuration file
        /// </remarks>
        private const string _ReferenceFilterConfigurationFilePath = "data\\TopologyFiles\\ReferenceFilterConfiguration";

        /// <summary>
        /// Communication service that reads device objects by 16-bit identifier. The code below
        /// accepts a reply only when it has two elements, a bool and then a ReadObjectResult array.
        /// </summary>
        private const string ReadObjectsActionID = "ReadObjects";

        /// <summary>
        /// Service that reads parameters at non-consecutive addresses. The reply pairs a success
        /// flag with one ReadParamResult per requested address, in request order.
        /// </summary>
        private const string ReadParamsNonConsService = "ReadParamsNonCons";

        /// <summary>
        /// Identification attribute that UpdateCalSupportedStatus sets to "YES" or "NO".
        /// </summary>
        private const string CalSupportPath = "Drive_IsCALPolicySupported";

        /// <summary>
        /// Internal service, and the request string passed to it, that UpdateCalSupportedStatus
        /// uses to ask whether the drive supports CAL.
        /// </summary>
        private const string SecureConnectManagerServiceId = "SecureConnectManagerService";

        private const string IsCalSupportedInDrive = "IsCALSupportedInDrive";

        /// <summary>
        /// Maps fieldbus attribute names to display values gathered during GetCommunicationDetails,
        /// which writes them to the model at its end. Entries are only added when their key is
        /// absent, and nothing in this class removes them, so on later runs of the same instance a
        /// key keeps the first value stored for it.
        /// </summary>
        private  Dictionary<string, string> currentValues = new Dictionary<string, string>();

        private ushort commProtocol = 100;

        /// <summary>
        /// Compatibility mode values that, in downgraded communication, stop the physical VGP from
        /// being written to the project.
        /// </summary>
        private const string _DEVICE_INCONST_CMPT_MODE = "DEVICE_INCONSISTENT";
        private const string _DRIVE_SUPR_CMPT_MODE = "DRIVE_SUP";


        private const ushort CIP_SAFETY_MODULE_VGP = 9;

        #endregion
        #region <<< CONSTRUCTOR >>>

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="serviceOwner">The physical device managing this service.</param>
        public FortisUpdateTopologyFromPhysical(IDeviceBrick serviceOwner) : 
                base("UpdateTopologyFromPhysical", serviceOwner)
        {
            // The owner is also kept as deviceBrick for calls that need the brick itself, such as
            // service execution and GetParameterValue.
            deviceBrick = serviceOwner;
            // The pattern is unanchored, so IsMatch succeeds when the decoded type string contains
            // it anywhere.
            regularExpForDeviceType = new Regex("ATV9.*");
            // IdentificationTools is built on the same brick and supplies compatibility data, the
            // supported firmware list, the shadow suffix handling and the EFW1 read.
            identificationTools = new IdentificationTools(deviceBrick);
            // Read once at construction. In device recovery mode TestType accepts a device whose
            // type string doesn't match the pattern or can't be decoded, instead of rejecting it.
            _isDtrModeEnabled = ((DeviceBrick)systemDevice).ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#ApplicativeStates|ATB#DeviceRecoveryMode").AsBoolean();            
        }
        #endregion

        /// <summary>
        /// Returns false at once when the topology doesn't match and TestType rejects the device.
        /// Otherwise it runs the reader chain and returns the value of the last boolean step
        /// reached. A step returning false skips the later boolean steps, and an exception from any
        /// step is swallowed, so the method returns whatever result held at that moment.
        /// </summary>
        public override bool UpdateTopologyData(object[] updateTopoArguments)
        {
            bool result = false;
            CheckTopologyResponse checkTopologyResponse = null;
            bool dynamicTopologyUpdateRequired = false;
            // The arguments are nested: element 0 must itself be an object array of at least two
            // items, and its second item may be a CheckTopologyResponse. Any other shape leaves
            // the dynamic topology flag false.
            if (updateTopoArguments != null && updateTopoArguments.Length >= ONE)
            {
                object[] arguments = updateTopoArguments?[ZERO] as object[];
                if (arguments != null && arguments.Length >= TWO)
                {
                    if (arguments[ONE] is CheckTopologyResponse checkResponse)
                    {
                        checkTopologyResponse = checkResponse;
                    }
                }
            }
            if (checkTopologyResponse != null)
            {
                dynamicTopologyUpdateRequired = checkTopologyResponse.DynamicTopologyUpdateRequired;
            }
            ((IAttribute)kernel.ElementsProvider.GetElement<ParametersManagerBrick>(EXTRADATAPM).GetElement(DYNAMICTOPOLOGYSUPPORTED)).ChangeFrom(this, dynamicTopologyUpdateRequired);
            // A type test runs only when the topology is known not to match.
            // DynamicTopologySupported has just been written to the extra data model, so it is set
            // even when this check fails.
            if (!IsTopologyMatch && !TestType())
            {
                kernel.ServicesManager.NotifyError(ErrorLevel.Error, Properties.Resources.DTM_DEVICE_TYPE_MISMATCH);
                return false;
            }
            // A mismatching topology writes into the temporary (working hypothesis) identification
            // parameter, and a matching one refreshes the current one. The chosen parameter is the
            // target of every UpdateInformationToProject call below, and if it is null those
            // writes do nothing.
            bool refreshTopologyData = !IsTopologyMatch;
            if (refreshTopologyData)
            {
                this.identificationParamter = parametersManager.GetElement(PATH_TEMP_DRIVE_IDENTIFICATION) as IParameter;
            }
            else
            {
                this.identificationParamter = parametersManager.GetElement(PATH_CURRENT_DRIVE_IDENTIFICATION) as IParameter;
            }
            try
            {
                // Connects only when an active protocol exists; the finally block repeats this
                // check before Disconnect.
                if (protocolsManager != null &&  protocolsManager.GetActiveProtocol() != null)
                {
                    protocolsManager.Connect();
                }                
                // Word 13 of the compatibility block is stored as the PWVU value; missing or
                // shorter data leaves the field at its previous value. PWVU and the product
                // revision read next must be in place before GetDeviceInfo, because
                // UpdateReference uses both.
                ushort[] compatibilityData = this.identificationTools.ExecuteDeviceCompatibility();
                if (compatibilityData != null && compatibilityData.Length > 13)
                {
                    this.PWVUValue = compatibilityData[13];
                }
                // The value at parameter address 3009 is stored as the product revision type,
                // which UpdateReference compares with 0x81. A failed read yields 0.
                ushort prtReferenceAddress = 3009;
                this.PRTValue = this.GetParameterValue(prtReferenceAddress);
                // The control board step runs first for two reasons. It writes the control board
                // version that UpdateReference reads back from the identification parameter, and
                // it may set the downgraded communication flag that GetDeviceVgpInformation
                // checks.
                result = this.GetControlBoardInformation();
                if (result)
                {
                    result = this.GetDeviceInfo();
                }
                if (result)
                {
                    // Sets ethernetCardVersionForRstp and supportsFosh for the RSTP call at the
                    // end.
                    result = this.GetDriveProductIdentification();
                }
                if (result)
                {
                    // The VGP and CAL steps return nothing and can't stop the chain. The VGP step
                    // also fills vgpVersionForRstp.
                    this.GetDeviceVgpInformation(refreshTopologyData, dynamicTopologyUpdateRequired);
                }
                if (result)
                {
                    this.UpdateCalSupportedStatus();
                }
                if (result)
                {
                    result = this.GetPowerBoardInformation();
                }
                if (result)
                {
                    // 138, 139 and 140 are the object identifiers of option board slots 1 to 3.
                    // Each call stores that slot's type code in O1ctType, O2ctType or O3ctType.
                    result = this.GetOptionBoardInformation(138);
                }
                // Runs after slot 1 is read, since it needs O1ctType, and independently of result.
                if (this.identificationParamter != null)
                {
                    this.GetDeviceEthernetTypeFunctionActivatorInformation();
                }
                if (result)
                {
                    result = this.GetOptionBoardInformation(139);
                }
                if (result)
                {
                    result = this.GetOptionBoardInformation(140);
                }
                if (result)
                {
                    // Uses the driveReference set by GetDeviceInfo. It throws if the reference
                    // configuration file can't be opened or read, and the catch below then ends
                    // the chain.
                    result = this.GetDeviceCharacteristics();
                }
                if (result)
                {
                    result = this.GetDeviceName();
                }
                if (result)
                {
                    // Needs all three option board type codes, so it comes after the three slot
                    // reads.
                    result = this.GetCommunicationDetails();
                }
                if (result)
                {
                    // Also depends on driveReference, which UpdateMceName reads.
                    result = this.GetCabinetIdentification();
                }

                if (result)
                {
                    result = this.GetBrickInformation();
                }
                // If the device offers the RSTP support service, it receives the ethernet board
                // version, the VGP text and the shadow firmware flag gathered above. It runs even
                // when an earlier step returned false.
                if (deviceBrick != null && deviceBrick.SynchronousServiceExists("EthernetRstpSupportService"))
                {
                    deviceBrick.ExecuteSynchronousDeviceService("EthernetRstpSupportService", new object[] { this.ethernetCardVersionForRstp, this.vgpVersionForRstp, this.supportsFosh });
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (protocolsManager != null && protocolsManager.GetActiveProtocol() != null)
                {
                    protocolsManager.Disconnect();
                }
            }
            return result;
        }
        /// <summary>
        /// Option board type codes for slots 1 to 3, decoded big-endian from the first two bytes of
        /// objects 138 to 140. They start at zero and keep their last value when a slot reads back
        /// empty. They decide the EFW1 read, the address parameters requested and the protocol
        /// names recorded.
        /// </summary>
        private short O1ctType;
        private short O2ctType;
        private short O3ctType;
        /// <summary>
        /// Only when slot 1 holds the EtherNet/IP–Modbus TCP type code does this read the EFW1
        /// value through IdentificationTools and store it as invariant-culture decimal text. It
        /// always returns true.
        /// </summary>
        private bool GetDeviceEthernetTypeFunctionActivatorInformation()
        {
            if (O1ctType == OB_ETHERNETIP_MODBUSTCP)
            {
                ushort efw1AttrValue = identificationTools.GetEFW1ValueFromDrive();
                UpdateInformationToProject(ATTRIBUTE_DRIVE_EFW1, efw1AttrValue.ToString(CultureInfo.InvariantCulture));
            }

            return true;
        }

        /// <summary>
        /// Get Brick Information
        /// </summary>
        /// <returns></returns>
        private bool GetBrickInformation()
        {
            // Reads object 145, a list of brick entries, and then reads each listed brick object.
            // A missing, malformed or rejected reply leaves the dictionary empty, so no brick is
            // read. The method returns true in every case, so bricks never stop the chain.
            Dictionary<TopologyBoardType, List<ushort>> brickObjectIds = new Dictionary<TopologyBoardType, List<ushort>>();
            object[] readObjectRequestArguments = new object[1] { (ushort)145 };
            object[] readObjectResponse = protocolsManager.ExecuteCommunicationService("ReadObjects", readObjectRequestArguments);
            // Only a reply of two elements, a bool followed by a ReadObjectResult array, holding
            // exactly one ACCEPTED result is decoded.
            if (readObjectResponse != null && readObjectResponse.Length == 2 && readObjectResponse[0] is bool && readObjectResponse[1] is ReadObjectResult[])
            {
                ReadObjectResult[] readObjectRequestResults = (ReadObjectResult[])readObjectResponse[1];
                if (readObjectRequestResults != null && readObjectRequestResults.Length == 1)
                {
                    ReadObjectResult readObjectRequestResult = readObjectRequestResults[0];
                    if (readObjectRequestResult.result == eReadWriteObj.ACCEPTED)
                    {
                        var objectValue = readObjectRequestResult.value;
                        brickObjectIds = GetBrickInformationObjectIds(objectValue);
                    }
                }
            }
            if (brickObjectIds != null && brickObjectIds.Count > 0)
            {
                foreach (var bricks in brickObjectIds)
                {
                    foreach (var brickObjectID in bricks.Value)
                    {
                        ReadBrickInformation(bricks.Key, brickObjectID);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Reads one brick object and writes its serial number and version under numbered
        /// attributes. The offset held in versionIndex (10 for power bricks, 22 for AFE and BU
        /// bricks, 30 for any other type) goes to GetSerialNumber, and serialNumberIndex (50) goes
        /// to FormatVersionToString. A reply therefore needs at least that offset plus 20 bytes for
        /// a serial and more than 52 bytes for a version; otherwise those values come back empty.
        /// </summary>
        private void ReadBrickInformation(TopologyBoardType brickType, ushort idValue)
        {
            // Here SERIAL_NO_LENGTH is an offset of 50, unlike the 20-byte length constant with
            // the same name in GetSerialNumber.
            const int SERIAL_NO_LENGTH = 50;
            int versionIndex = 30;
            ushort brickObjectID = idValue;
            int serialNumberIndex = SERIAL_NO_LENGTH;
            switch (brickType)
            {
                case TopologyBoardType.AFE_BRICK:
                    versionIndex = 22;
                    break;
                case TopologyBoardType.POWER_BRICK:
                    versionIndex = 10;
                    break;
                case TopologyBoardType.BU_BRICK:
                    versionIndex = 22;
                    break;
            }

            object[] readObjectRequestArguments = new object[1] { brickObjectID };
            object[] readObjectResponse = protocolsManager.ExecuteCommunicationService("ReadObjects", readObjectRequestArguments);
            if (readObjectResponse != null && readObjectResponse.Length == TWO && readObjectResponse[ZERO] is bool && readObjectResponse[ONE] is ReadObjectResult[])
            {
                ReadObjectResult[] readObjectRequestResults = (ReadObjectResult[])readObjectResponse[ONE];
                if (readObjectRequestResults != null && readObjectRequestResults.Length == ONE)
                {
                    ReadObjectResult readObjectRequestResult = readObjectRequestResults[ZERO];
                    if (readObjectRequestResult.result == eReadWriteObj.ACCEPTED)
                    {
                        string serialNumber = GetSerialNumber(readObjectRequestResult, versionIndex);
                        string version = FormatVersionToString(readObjectRequestResult, serialNumberIndex);
                        UpdateBrickInformationToModel(brickType, brickObjectID, serialNumber, version);
                    }
                }
            }
        }

        /// <summary>
        /// Derives a brick number from the object identifier: the hexadecimal text without its
        /// first digit is parsed as a decimal number and incremented. For 0x3002 the text is
        /// "3002", "002" parses to 2, and the brick number is 3, so the names end in " 3". If the
        /// remainder holds a letter, as with 0x30A1, parsing fails and the number stays 0, without
        /// the increment.
        /// </summary>
        private void UpdateBrickInformationToModel(TopologyBoardType brickType, ushort brickObjectId, string serialNumber, string version)
        {
            var versionAttrName = string.Empty;
            var serialNoAttrName = string.Empty;
            // An identifier below 0x10 has one hex digit, so the remainder is empty and parsing
            // fails.
            string idString = brickObjectId.ToString("X").Substring(ONE);
            ushort id = ZERO;
            if (ushort.TryParse(idString, out id))
            {
                id++;
            }
            switch (brickType)
            {
                case TopologyBoardType.POWER_BRICK:
                    versionAttrName = ATTR_PB_VERSION + id.ToString();
                    serialNoAttrName = ATTR_PB_SERIALNO + id.ToString();
                    break;
                case TopologyBoardType.AFE_BRICK:
                    versionAttrName = ATTR_AFE_VERSION + id.ToString();
                    serialNoAttrName = ATTR_AFE_SERIALNO + id.ToString();
                    break;
                case TopologyBoardType.BU_BRICK:
                    versionAttrName = ATTR_BU_VERSION + id.ToString();
                    serialNoAttrName = ATTR_BU_SERIALNO + id.ToString();
                    break;
            }
            // The names stay empty for brick types outside the three handled, so nothing is
            // written for them.
            if (!string.IsNullOrEmpty(versionAttrName))
            {
                UpdateInformationToProject(versionAttrName, version);
            }
            if (!string.IsNullOrEmpty(serialNoAttrName))
            {
                UpdateInformationToProject(serialNoAttrName, serialNumber);
            }
        }

        /// <summary>
        /// Parses the list returned for object 145. Byte 0 is the entry count, and each entry is
        /// three bytes: a type byte followed by a big-endian 16-bit object identifier. For {2,
        /// POWER_BRICK, 0x30, 0x00, AFE_BRICK, 0x40, 0x01} the result maps POWER_BRICK to [0x3000]
        /// and AFE_BRICK to [0x4001]. A count larger than the data throws IndexOutOfRangeException.
        /// </summary>
        private Dictionary<TopologyBoardType, List<ushort>> GetBrickInformationObjectIds(byte[] configInfoResult)
        {
            int offset = ZERO;
            ushort valueCount = Convert.ToUInt16(configInfoResult[offset++]);
            Dictionary<TopologyBoardType, List<ushort>> boardIdentifiers = new Dictionary<TopologyBoardType, List<ushort>>();
            for (int i = ZERO; i < valueCount; i++, offset += TWO)
            {
                ushort type = Convert.ToUInt16(configInfoResult[offset++]);
                switch ((TopologyBoardType)type)
                {
                    case TopologyBoardType.POWER_BRICK:
                        if (!boardIdentifiers.ContainsKey(TopologyBoardType.POWER_BRICK))
                        {
                            boardIdentifiers.Add(TopologyBoardType.POWER_BRICK, new List<ushort>());
                        }
                        break;
                    case TopologyBoardType.AFE_BRICK:
                        if (!boardIdentifiers.ContainsKey(TopologyBoardType.AFE_BRICK))
                        {
                            boardIdentifiers.Add(TopologyBoardType.AFE_BRICK, new List<ushort>());
                        }
                        break;
                    case TopologyBoardType.BU_BRICK:
                        if (!boardIdentifiers.ContainsKey(TopologyBoardType.BU_BRICK))
                        {
                            boardIdentifiers.Add(TopologyBoardType.BU_BRICK, new List<ushort>());
                        }
                        break;
                    default:
                        // continue still runs the loop increment, which steps over this entry's
                        // two identifier bytes, so unknown types are skipped cleanly.
                        continue;
                }
                int id = ConvertToInt(new byte[] { configInfoResult[offset], configInfoResult[offset + ONE] });
                boardIdentifiers[(TopologyBoardType)(int)type].Add((ushort)id);
            }
            return boardIdentifiers;
        }

        /// <summary>
        /// checks the compatibility of the device type.
        /// </summary>
        /// <returns>returns true if the compatibility test is successful; otherwise false.</returns>
        private bool TestType()
        {
            // Decides whether an unmatched device may still be identified. It connects, reads the
            // drive compatibility data, which must hold more than three words, and turns the first
            // two words into a type string, two hex digits per character. It returns true only
            // when that string matches the device-type pattern and word 9 holds one of four listed
            // values, unless the user answers Yes to the mismatch dialog. Missing or short data
            // leaves the string empty and returns false.
            string testType = string.Empty;
            bool isCompatibilityMode = false;
            ushort[] compatibilityData = null;
            try
            {
                if (protocolsManager != null && protocolsManager.GetActiveProtocol() != null)
                {
                    protocolsManager.Connect();
                    compatibilityData = this.identificationTools.GetDriveCompatibilityData();
                }

                if (compatibilityData != null && compatibilityData.Length > 3)
                {
                    try
                    {
                        // Each word's hex text becomes character codes: 0x4142 gives "4142" and
                        // then "AB". A word whose hex text has an odd number of digits, such as
                        // 0x412, makes ConvertHexStringToString throw, and the catch below handles
                        // it.
                        for (ushort i = 0; i < 2; i++)
                        {
                            testType += this.ConvertHexStringToString(compatibilityData[i].ToString("X"));
                        }
                        //Check for dtm type and drive type are same or not
                        if (_isDtrModeEnabled && !regularExpForDeviceType.IsMatch(testType))
                        {
                            return true;   
                        }
                    }
                    catch (Exception)
                    {
                        // An undecodable type string is reported as unreadable outside recovery
                        // mode; in recovery mode the device is accepted.
                        if (!_isDtrModeEnabled)
                        {
                            this.kernel.ServicesManager.NotifyError(ErrorLevel.Error, Resources.REF_UNREADABLE);
                            return false;
                        }
                        return true;
                    }

                    // Word 9 must equal one of four fixed values for compatibility mode. Two of
                    // them, 26948 and 26956, also ask the user below.
                    isCompatibilityMode = compatibilityData.Length > 9 && (
                                          (compatibilityData[9] == 68) ||
                                          (compatibilityData[9] == 26948) ||
                                          (compatibilityData[9] == 76 ) ||
                                          (compatibilityData[9] == 26956));
                    // For these two values a Yes/No dialog is shown in the UI culture. Answering
                    // Yes clears compatibility mode, so TestType returns false and
                    // UpdateTopologyData reports a type mismatch.
                    if (compatibilityData.Length > 9 && ((compatibilityData[9] == 26948) || (compatibilityData[9] == 26956)))
                    {
                        if (kernel != null)
                        {
                            CultureInfo culture = this.kernel.ServicesManager.GetUICulture();
                            if (culture != null)
                            {
                                Resources.Culture = culture;
                            }
                            if (((DeviceBrick)systemDevice).functionManager.DisplayMessageDialogBox(new MsgConf(MsgIco.Exclamation, MsgStyle.YesNo, MsgBt.Yes, Resources.COMMAND_DISCONNECT_SAFETY_DIALOGBOX_TITLE), new List<string>() { Resources.Message_C1CTMismatch }) == MsgBt.Yes)
                            {
                                isCompatibilityMode = false;
                            }
                        }
                    }
                }
            }
            catch
            {
                // Connection or read failures are reported as unreadable. The return below then
                // uses whatever type string and flag were set before the exception.
                this.kernel.ServicesManager.NotifyError(ErrorLevel.Error, Resources.REF_UNREADABLE);
            }
            finally
            {
                // Return statements inside the try still pass through here, so every path that
                // connected also disconnects.
                if (protocolsManager != null && protocolsManager.GetActiveProtocol() != null)
                {
                    protocolsManager.Disconnect();
                }
            }
            return regularExpForDeviceType.IsMatch(testType) && isCompatibilityMode;
        }

        /// <summary>
        /// convert hex string to string.
        /// </summary>
        /// <param name="hexStr">hex string</param>
        /// <returns>returns the converted hex string to string.</returns>
        private string ConvertHexStringToString(string hexStr)
        {
            // Consumes the input two characters at a time and turns each pair, parsed as a base-16
            // byte, into a char, so the input must have an even length. An empty input gives an
            // empty string.
            StringBuilder str = new StringBuilder();
            str.Append(string.Empty);
            for (; hexStr.Length > 0; hexStr = hexStr.Substring(TWO, hexStr.Length - TWO))
            {
                str.Append(Convert.ToChar(Convert.ToUInt32(hexStr.Substring(0, TWO), SIXTEEN)).ToString());
            }

            return str.ToString();
        }

        /// <summary>
        /// Get the value of parameter by param address.
        /// </summary>
        /// <param name="ParamAddress">Paramter add</param>
        /// <returns>parameter value</returns>
        private ushort GetParameterValue(ushort ParamAddress)
        {
            // Reads one parameter through the device brick's own ProtocolsManager and returns it
            // as a ushort. It returns 0 when the reply is missing, has the wrong shape or doesn't
            // hold exactly one result, so a failed read can't be told apart from a stored zero.
            ushort value = ZERO;            
            object[] arguments = new object[1] { (ushort)ParamAddress };
            object[] results = deviceBrick.ProtocolsManager.ExecuteCommunicationService(ReadParamsNonConsService, arguments);
            if (results != null && results.Length != ZERO && results[ZERO] is bool && results[ONE] is ReadParamResult[])
            {
                ReadParamResult[] paramResults = (ReadParamResult[])results[ONE];
                if (paramResults != null && paramResults.Length == ONE)
                {
                    value = Convert.ToUInt16(paramResults[ZERO].value);
                }                
            }
            return value;
        }
        /// <summary>
        /// Reads the VGP from object 129 and decides whether to write it to the project. The
        /// decision depends on the downgraded communication flag, the dynamic topology flag,
        /// forward compatibility and, in downgraded mode, the compatibility mode. Nothing happens
        /// when the downgraded communication attribute is missing from the extra data model.
        /// </summary>
        private void GetDeviceVgpInformation(bool refreshTopologyData, bool dynamicTopologyRequired)
        {
            ParametersManagerBrick extraDataPM = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(EXTRADATAPM);
            IAttribute dncom = extraDataPM?.GetElement(DOWNGRADEDCOMPATH) as IAttribute;
            if (dncom != null)
            {
                var compatibilityModeAttr = extraDataPM?.GetElement(COMPATIBILITYMODEPATH) as IAttribute;
                object[] arguments = new object[1] { (ushort)129 };
                object[] results = protocolsManager.ExecuteCommunicationService("ReadObjects", arguments);
                if (results != null && results.Length == 2 && results[0] is bool && results[1] is ReadObjectResult[])
                {
                    ReadObjectResult[] readObjectResults = (ReadObjectResult[])results[1];
                    if (readObjectResults != null && readObjectResults.Length == 1)
                    {
                        byte[] result = readObjectResults[0].value;
                        short vgpValue;
                        // The first two bytes form a big-endian value that is parsed into a short
                        // through its decimal text. Values above 32767, such as bytes 0x80 0x00
                        // giving 32768, fail to parse, which leaves 0 and isParsable false;
                        // m_PhysicalDeviceVgp is assigned even then.
                        bool isParsable = short.TryParse(ConvertToInt(new byte[] { result[0], result[1] }).ToString(), out vgpValue);
                        m_PhysicalDeviceVgp = vgpValue;
                        var isDncom = dncom.AsBoolean();
                        // Normal communication: the VGP is kept for the RSTP call, and it is
                        // written only for a static topology without forward compatibility.
                        if (!isDncom)
                        {
                            if (isParsable)
                            {
                                this.vgpVersionForRstp = vgpValue.ToString();
                                if (!dynamicTopologyRequired && !CheckForwardCompatibility())
                                {
                                    UpdateInformationToProject(ATTRIBUTE_DRIVE_VGP, vgpValue);
                                }
                            }
                        }
                        else
                        {
                            // Downgraded communication: the VGP is written only when a dynamic
                            // topology update is required, forward compatibility is off and the
                            // compatibility mode is neither blocking value. vgpVersionForRstp
                            // isn't set on this path.
                            var compatMode = compatibilityModeAttr?.AsString();

                            if (isParsable && dynamicTopologyRequired && !CheckForwardCompatibility() && compatMode != _DEVICE_INCONST_CMPT_MODE && compatMode != _DRIVE_SUPR_CMPT_MODE)
                            {
                                UpdateInformationToProject(ATTRIBUTE_DRIVE_VGP, vgpValue);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Reads the forward compatibility flag from the extra data model; a missing attribute or
        /// system device counts as false.
        /// </summary>
        private bool CheckForwardCompatibility()
        {
            var forwardCompatiblityAttr = ((DeviceBrick)systemDevice)?.ExtraDataParametersManager.GetAttribute(ForwardCompatibility);
            return forwardCompatiblityAttr != null ? forwardCompatiblityAttr.AsBoolean() : false;
        }
        /// <summary>
        /// Combines two bytes big-endian: element 0 is shifted left EIGHT bits and element 1 is
        /// added, so {0x01, 0x2C} gives 300. The array needs at least two elements, and the result
        /// stays between 0 and 65535.
        /// </summary>
        public int ConvertToInt(byte[] inTwoBytePassword)
        {
            byte attr1 = inTwoBytePassword[ZERO];
            int attr2 = inTwoBytePassword[ONE];
            return (attr1 << EIGHT) + attr2;
        }
        /// <summary>
        /// Get the device characteristics.
        /// </summary>
        /// <returns>status of the execution.</returns>
        private bool GetDeviceCharacteristics()
        {
            // Finds the reference filter configuration file and looks up the drive reference in
            // it. When the data folder is zipped the file is extracted to isolated storage and the
            // first extracted path is used; otherwise it is resolved as an absolute data path. The
            // method returns true whenever a kernel exists. A failure to open or read the file
            // throws to the caller instead of returning false.
            bool isValidReference = false;
            string configFilePath = string.Empty;

            if (kernel != null)
            {
                if (kernel != null && kernel.FilesManager.DataFolderZipped)
                {
                    configFilePath = kernel.FilesManager.ExtractFileToIsoLatedStorage(_ReferenceFilterConfigurationFilePath)[ZERO];
                }
                else
                {
                    configFilePath = kernel.GetFullAbsoluteDataPath(null, _ReferenceFilterConfigurationFilePath);
                }
                this.GetReferenceDetails(this.driveReference, configFilePath);
                isValidReference = true;
            }
            return isValidReference;
        }

        /// <summary>
        /// Get the reference details such as drive power,drive current,drive supply.
        /// </summary>
        /// <param name="reference">drive displayed reference</param>
        private void GetReferenceDetails(string reference, string binaryConfigFilePath)
        {
            // Normalises the reference the same way as UpdateReference and deserialises the
            // reference collection, with ReferenceInfoBinder limiting which types may load. For
            // the matching entry it writes supply, power, current, hardware type and family. With
            // no match, or a null reference, only the family is written, as "Standard".
            bool isReferenceDetailsFound = false;

            if (reference != null)
            {
                // A reference ending in X1 to X5, or in "Z ", loses its last two characters, so
                // "ABC123X2" becomes "ABC123". A single trailing X or Z is dropped only for the
                // three listed prefixes.
                if (reference.EndsWith("X1") || reference.EndsWith("X2") || reference.EndsWith("X3") || reference.EndsWith("X4") || reference.EndsWith("X5") || reference.EndsWith("Z "))
                {
                    reference = reference.Remove((reference.Length - TWO));
                }
                else if (reference.EndsWith("X") || reference.EndsWith("Z"))
                {
                    if (reference.StartsWith("ATV960") || reference.StartsWith("ATV980") || reference.StartsWith("ATV993"))
                    {
                        reference = reference.Remove((reference.Length - ONE));
                    }
                }
                using (Stream stream = File.Open(binaryConfigFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    var binaryFormatter = new BinaryFormatter { Binder = new ReferenceInfoBinder() };
                    FamilyFirmwareReferenceInfoCollection referenceInfoCollection = binaryFormatter.Deserialize(stream) as FamilyFirmwareReferenceInfoCollection;
                    if (referenceInfoCollection != null)
                    {
                        // break leaves only the inner loop, so the search goes on in later
                        // families, and a later match writes its values over an earlier one.
                        foreach (var famFirmWareRefInfoCollObj in referenceInfoCollection.FamilyFirmWareReferenceInfoCollObj)
                        {
                            if (famFirmWareRefInfoCollObj != null)
                            {
                                foreach (var referenceInfo in famFirmWareRefInfoCollObj.ReferenceInfoCollection)
                                {
                                    if (referenceInfo != null && referenceInfo.Reference == reference)
                                    {
                                        UpdateRefernceDetails(referenceInfo);
                                        isReferenceDetailsFound = true;
                                        break;
                                    }
                                    else if (referenceInfo != null && referenceInfo.Reference.EndsWith("C") &&
                                        (referenceInfo.Reference.Remove(referenceInfo.Reference.Length - 1) == reference))
                                    {
                                        UpdateRefernceDetails(referenceInfo);
                                        isReferenceDetailsFound = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (!isReferenceDetailsFound)
            {
                UpdateInformationToProject(ATTRIBUTE_FAMILY, "Standard");
            }
        }
        /// <summary>
        /// Updates all reference Details
        /// </summary>
        /// <param name="referenceInfo">reference details Data</param>
        private void UpdateRefernceDetails(ReferenceInfo referenceInfo)
        {
            // Writes the reference table values into the identification attributes. Supply voltage
            // takes the single-phase value when present and the three-phase one otherwise, with
            // "/ThreePhase" appended in both cases.
            if (referenceInfo != null)
            {
                if (string.IsNullOrEmpty(referenceInfo.SinglePhase))
                {
                    UpdateInformationToProject(ATTRIBUTE_DRIVE_SUPPLY_VOLTAGE, referenceInfo.ThreePhase + @"/ThreePhase");
                }
                else
                {
                    UpdateInformationToProject(ATTRIBUTE_DRIVE_SUPPLY_VOLTAGE, referenceInfo.SinglePhase + @"/ThreePhase");
                }

                // The power format depends on the family. Standard always gets "Power/HP", for
                // example "7.5/10". The three APM families get whichever of the two values is
                // present, or both joined. Every other family gets Power alone.
                if (referenceInfo.Family == "Standard")
                {
                    UpdateInformationToProject(ATTRIBUTE_DRIVE_NOMINAL_POWER, referenceInfo.Power + "/" + referenceInfo.HP);
                }
                else if (referenceInfo.Family == "APMStandard" || referenceInfo.Family == "APMLowHarmonic" || referenceInfo.Family == "APMLStandard")
                {
                    if (string.IsNullOrEmpty(referenceInfo.HP))
                    {
                        UpdateInformationToProject(ATTRIBUTE_DRIVE_NOMINAL_POWER, referenceInfo.Power);
                    }
                    else if (string.IsNullOrEmpty(referenceInfo.Power))
                    {
                        UpdateInformationToProject(ATTRIBUTE_DRIVE_NOMINAL_POWER, referenceInfo.HP);
                    }
                    else
                    {
                        UpdateInformationToProject(ATTRIBUTE_DRIVE_NOMINAL_POWER, referenceInfo.Power + "/" + referenceInfo.HP);
                    }
                }
                else
                {
                    UpdateInformationToProject(ATTRIBUTE_DRIVE_NOMINAL_POWER, referenceInfo.Power);
                }

                UpdateInformationToProject(ATTRIBUTE_DRIVE_NOMINAL_CURRENT, referenceInfo.Current);
                // Families outside the list below leave the hardware type empty. MCE and
                // MCECompact share one resource text, and MultiDrive uses a fixed English string.
                string hardWareType = "";

                if (referenceInfo.Family == "Standard")
                {
                    hardWareType = Resources.Standard;
                }
                else if (referenceInfo.Family == "IP21")
                {
                    hardWareType = Resources.IP21_LHD;
                }
                else if (referenceInfo.Family == "IP55")
                {
                    hardWareType = Resources.IP55_Standard;
                }
                else if (referenceInfo.Family == "MCE")
                {
                    hardWareType = Resources.HighPerformance;
                }
                else if (referenceInfo.Family == "MCECompact")
                {
                    hardWareType = Resources.HighPerformance;
                }
                else if (referenceInfo.Family == "MCELHD")
                {
                    hardWareType = Resources.Regenerative;
                }
                else if (referenceInfo.Family == "APMStandard")
                {
                    hardWareType = Resources.APMSingleDrives;
                }
                else if (referenceInfo.Family == "APMLowHarmonic")
                {
                    hardWareType = Resources.APMLowHarmonicDrives;
                }
                else if (referenceInfo.Family == "APMLStandard")
                {
                    hardWareType = Resources.APMLiquidDrives;
                }
                else if (referenceInfo.Family == "MultiDrive")
                {
                    hardWareType = "MultiDrive Systems";
                }
                else if (referenceInfo.Family == "FSP")
                {
                    hardWareType = Resources.FSP;
                }

                UpdateInformationToProject(ATTRIBUTE_HARDWARE_TYPE, hardWareType);
                UpdateInformationToProject(ATTRIBUTE_FAMILY, referenceInfo.Family);
            }
        }

        /// <summary>
        /// Get the device name from the physical device.
        /// </summary>
        /// <returns>returns true if the operation was successful, otherwise false.</returns>
        private bool GetDeviceName()
        {
            // Reads object 6 and passes it to UpdateDeviceName. It returns true whenever exactly
            // one result arrives, whether or not anything in the model changed.
            bool result = false;
            object[] arguments = new object[1] { (ushort)6 };
            object[] results = protocolsManager.ExecuteCommunicationService("ReadObjects", arguments);
            if (results != null && results.Length == 2 && results[0] is bool && results[1] is ReadObjectResult[])
            {
                ReadObjectResult[] readObjectResults = (ReadObjectResult[])results[1];
                if (readObjectResults != null && readObjectResults.Length == 1)
                {
                    this.UpdateDeviceName(readObjectResults[0]);
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Get the information of product indentification.
        /// </summary>
        /// <returns>status of the execution.</returns>
        private bool GetDeviceInfo()
        {
            // Reads objects 0 and 1 in one request. The two results come back in request order,
            // vendor name first and product reference second, and both are needed for true.
            // UpdateReference sets driveReference, which later steps use.
            bool isDeviceInfoUpdated = false;
            object[] arguments = new object[2] { (ushort)0, (ushort)1 };
            object[] results = protocolsManager.ExecuteCommunicationService("ReadObjects", arguments);
            if (results != null && results.Length == 2 && results[0] is bool && results[1] is ReadObjectResult[])
            {
                ReadObjectResult[] readObjectResults = (ReadObjectResult[])results[1];
                if (readObjectResults != null && readObjectResults.Length == 2)
                {
                    this.UpdateVendorName(readObjectResults[0]);
                    ////read the product code, results[ONE] index contain produt code.
                    this.UpdateReference(readObjectResults[1]);
                    isDeviceInfoUpdated = true;
                }
            }
            return isDeviceInfoUpdated;
        }

        /// <summary>
        /// Update the drive reference,PWVU value in topology data.
        /// </summary>
        /// <param name="productCodeResult">reference value in form of an byte array</param>
        private void UpdateReference(ReadObjectResult productCodeResult)
        {
            // Decodes the reference as ASCII and produces two values. driveReference keeps the raw
            // text for display. The filtered value has its variant suffix removed by the same rule
            // as GetReferenceDetails. An empty or null value writes nothing and leaves
            // driveReference at its previous value.
            if (productCodeResult.value != null && productCodeResult.value.Length != 0)
            {
                string filterdReferenceValue = System.Text.Encoding.ASCII.GetString(productCodeResult.value);
                string binaryCardVersion = string.Empty;
                this.driveReference = filterdReferenceValue;
                if (filterdReferenceValue.EndsWith("X1") || filterdReferenceValue.EndsWith("X2") || filterdReferenceValue.EndsWith("X3") || filterdReferenceValue.EndsWith("X4") || filterdReferenceValue.EndsWith("X5") || filterdReferenceValue.EndsWith("Z "))
                {
                    filterdReferenceValue = filterdReferenceValue.Remove((filterdReferenceValue.Length - TWO));
                }
                else if (filterdReferenceValue.EndsWith("X") || filterdReferenceValue.EndsWith("Z"))
                {
                    if (filterdReferenceValue.StartsWith("ATV960") || filterdReferenceValue.StartsWith("ATV980") || filterdReferenceValue.StartsWith("ATV993"))
                    {
                        filterdReferenceValue = filterdReferenceValue.Remove((filterdReferenceValue.Length - ONE));
                    }
                }
                if (this.identificationParamter != null)
                {
                    // Reads back the control board version that GetControlBoardInformation wrote
                    // earlier in the same run. If the identification parameter is null, the
                    // version stays empty.
                    binaryCardVersion = this.identificationParamter.GetAttribute(ATTRIBUTE_CONTROL_BOARD_VERSION).AsString();
                }
                // A C is appended to both forms only under all four conditions: the control board
                // version is exactly "V1.2IE02", PWVU is 0, the product revision type is 0x81, and
                // the filtered reference doesn't end in F. GetReferenceDetails then looks up the
                // reference including that C.
                if (binaryCardVersion.Equals("V1.2IE02") && this.PWVUValue == ZERO && this.PRTValue == 0x81 && !filterdReferenceValue.EndsWith("F"))
                {
                    filterdReferenceValue = filterdReferenceValue + "C";
                    this.driveReference = this.driveReference + "C";
                }
                UpdateInformationToProject(ATTRIBUTE_DRIVE_REFERENCE, filterdReferenceValue);
                UpdateInformationToProject(ATTRIBUTE_DRIVE_DISPLAYED_REFERENCE, this.driveReference);
                UpdateInformationToProject(ATTRIBUTE_DRIVE_PWVU, this.PWVUValue);
            }
        }

        /// <summary>
        /// Update VendorName in topology data.
        /// </summary>
        /// <param name="vendorNameResult">The vendor name value.</param>
        private void UpdateVendorName(ReadObjectResult vendorNameResult)
        {
            // Writes the vendor name decoded as ASCII; an empty or null value leaves the attribute
            // unchanged.
            if (vendorNameResult.value != null && vendorNameResult.value.Length != 0)
            {
                string vendorName = System.Text.Encoding.ASCII.GetString(vendorNameResult.value);
                UpdateInformationToProject(ATTRIBUTE_DRIVE_VENDOR_NAME, vendorName);
            }
        }

        /// <summary>
        /// Update the device name in topology data.
        /// </summary>
        /// <param name="deviceNameResult">The device name value.</param>
        private void UpdateDeviceName(ReadObjectResult deviceNameResult)
        {
            // Skipped entirely when the kernel reports IsControlInterfacePlus; a null kernel
            // doesn't skip it. When the topology is initialised, the first 16 bytes are read as
            // eight PAN identifiers and written to PAN0 to PAN7. The whole value is also decoded
            // as ASCII and written as the project device name, and either change raises one
            // OnParameterChanged event.
            if (this.kernel is null || !this.kernel.IsControlInterfacePlus)
            {
                if (deviceNameResult.value != null)
                {
                    bool panIdsUpdated = false;
                    bool nameUpdated = false;
                    if (systemDevice.IsTopologyInitialized)
                    {
                        ushort[] panIds = new ushort[EIGHT];
                        byte[] result = new byte[SIXTEEN];
                        // Copies length bytes into a 16-byte buffer. A shorter reply leaves the
                        // rest zero, while a length above 16 makes Array.Copy throw.
                        Array.Copy(deviceNameResult.value, result, deviceNameResult.length);

                        int byteIndex = ZERO;
                        for (int i = ZERO; i < EIGHT; i++)
                        {
                            byte[] panArray = new byte[TWO];
                            // The inner loop stores the two bytes in reverse order before
                            // BitConverter.ToUInt16, so on a little-endian machine bytes 0x12 0x34
                            // give 0x1234, a big-endian reading.
                            for (int j = ONE; j >= ZERO; j--, byteIndex++)
                            {
                                panArray[j] = result[byteIndex];
                            }
                            ushort panValue = BitConverter.ToUInt16(panArray, ZERO);

                            panIds[i] = panValue;

                            var updated = this.UpdatePanIdToModel("PAN" + i.ToString(CultureInfo.InvariantCulture), panValue);

                            // Combined with OR, so one changed PAN is enough to notify.
                            panIdsUpdated |= updated;
                        }
                    }
                    // The ASCII decode covers the full reply, including the bytes just read as PAN
                    // identifiers.
                    var deviceName = System.Text.Encoding.ASCII.GetString(deviceNameResult.value);
                    if (((DeviceBrick)systemDevice).extraDataParametersManager != null)
                    {
                        IAttribute deviceNameAttr = ((DeviceBrick)systemDevice).extraDataParametersManager.GetElement(DEVICE_NAME_PATH) as IAttribute;
                        if (deviceNameAttr != null)
                        {
                            nameUpdated = deviceNameAttr.ChangeFrom(this, deviceName);
                        }
                    }

                    if (panIdsUpdated || nameUpdated)
                    {
                        this.NotifyToFDTOnParameterChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Updates PAN ID to the  model.
        /// </summary>
        /// <param name="paramId">The parameter to be updated.</param>
        /// <param name="paramValue">The value of the parameter.</param>
        /// <returns>true - if updated the value, false - otherwise.</returns>
        private bool UpdatePanIdToModel(string paramId, ushort paramValue)
        {
            // Writes one PAN value into the Value attribute of the named parameter, in the RAM
            // configuration of the DeviceParameters model. The parameter manager path is built
            // from the kernel domain identifier. It returns ChangeFrom's result, or false when the
            // manager, configuration, parameter or attribute is missing.
            bool updated = false;
            ParametersManagerBrick parametersManagerElement = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(string.Format(MODEL_PATH, kernel.DomainId));
            if (parametersManagerElement != null)
            {
                IConfiguration ramconfiguration = parametersManagerElement.GetModel(DEVICE_PARAMETERS).GetConfiguration(RAM_CONFIGURATION);
                if (ramconfiguration != null)
                {
                    IParameter parameter = ramconfiguration.GetParameter(paramId);
                    if (parameter != null && parameter.GetAttribute(VALUE_ATTRIBUTE) != null)
                    {
                        updated = parameter.GetAttribute(VALUE_ATTRIBUTE).ChangeFrom(this, paramValue);
                    }
                }
            }
            return updated;
        }

        private void NotifyToFDTOnParameterChanged()
        {
            // Raises the OnParameterChanged event with an empty XML element as payload.
            this.kernel.ServicesManager.NotifyEvent("OnParameterChanged", "<OnParameterChanged/>");
        }
        /// <summary>
        /// Obtain the serial number of device.
        /// </summary>
        /// <param name="readObjectResult">readObjectResult value</param>
        /// <param name="productSerialNumberIndex">productSerialNo index</param>
        /// <returns>returns the serial number in string</returns>
        private string GetSerialNumber(ReadObjectResult readObjectResult, int productSerialNumberIndex)
        {
            // Takes 20 bytes at the given offset as ASCII and trims NUL characters from both ends.
            // The result counts only when it consists of letters and digits and is at least 14
            // characters long. A reply too short for offset plus 20 bytes, a shorter serial, or
            // any other character such as a space gives an empty string.
            const int SERIAL_NO_LENGTH = 20;
            if (readObjectResult.value.Length >= productSerialNumberIndex + SERIAL_NO_LENGTH)
            {
                string serialNo = System.Text.Encoding.ASCII.GetString(readObjectResult.value, productSerialNumberIndex, SERIAL_NO_LENGTH).Trim('\0');
                Regex isAlphaNumeric = new Regex("^[a-zA-Z0-9]{0,20}$");
                if (isAlphaNumeric.Match(serialNo).Success && serialNo.Length >= 14)
                {
                    return serialNo;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// builds the firmware version and appends "IEXX"
        /// </summary>
        /// <param name="version">indentification text input</param>
        /// <returns>returns the build firmware version in form of string</returns>
        private string BuildFirmwareVersion(string version)
        {
            // Turns a four-character version text into "V", major, dot, minor and "IEXX", dropping
            // a leading zero from each two-digit half. "0213" gives "V2.13IEXX" and "1205" gives
            // "V12.5IEXX". Input shorter than four characters throws IndexOutOfRangeException, and
            // characters after the fourth are ignored.
            StringBuilder firppVersion = new StringBuilder("V");
            if ('0' != version[ZERO])
            {
                firppVersion.Append(version[0]);
            }
            firppVersion.Append(version[ONE]).Append(".");
            if ('0' != version[TWO])
            {
                firppVersion.Append(version[TWO]);
            }
            firppVersion.Append(version[THREE]).Append("IEXX");
            return firppVersion.ToString();
        }
        /// <summary>
        /// Gets the drive product identification.
        /// </summary>
        /// <returns>returns true if product identification is updated else false</returns>
        private bool GetDriveProductIdentification()
        {
            // Sends three reads before inspecting any reply: object 128 for the product serial
            // number, 135 for the ethernet board version and serial, and 2 for the drive firmware
            // version. Each reply is handled on its own, but true is returned only when all three
            // arrived with exactly one result.
            bool isProductIdentificationUpdated = false;
            bool isEthernetBoardVersionUpdated = false;
            bool isDriveVersionUpdated = false;

            object[] controlBoardVersionArgument = new object[1] { (ushort)128 };
            object[] ethernetBoardVersionArgument = new object[1] { (ushort)135 };
            object[] driveFirmwareVersionArgument = new object[1] { (ushort)2 };
            object[] controlBoardVersionResults = protocolsManager.ExecuteCommunicationService("ReadObjects", controlBoardVersionArgument);
            object[] ethernetBoardVersionResults = protocolsManager.ExecuteCommunicationService("ReadObjects", ethernetBoardVersionArgument);
            object[] driveFirmwareVersionResults = protocolsManager.ExecuteCommunicationService("ReadObjects", driveFirmwareVersionArgument);
            if (controlBoardVersionResults != null && controlBoardVersionResults.Length == 2 && controlBoardVersionResults[ZERO] is bool && controlBoardVersionResults[ONE] is ReadObjectResult[])
            {
                ReadObjectResult[] readControlBoardObjectResults = (ReadObjectResult[])controlBoardVersionResults[ONE];
                if (readControlBoardObjectResults != null && readControlBoardObjectResults.Length == ONE)
                {
                    // The product serial sits at offset 14 of object 128.
                    string serialNo = this.GetSerialNumber((ReadObjectResult)readControlBoardObjectResults[ZERO], 14);
                    if (string.IsNullOrEmpty(serialNo))
                    {
                        serialNo = "";
                    }
                    UpdateInformationToProject(ATTRIBUTE_DRIVE_SERIAL_NUMBER, serialNo);
                    isProductIdentificationUpdated = true;
                }
            }
            if (ethernetBoardVersionResults != null && ethernetBoardVersionResults.Length == 2 && ethernetBoardVersionResults[0] is bool && ethernetBoardVersionResults[1] is ReadObjectResult[])
            {
                ReadObjectResult[] readEthernetBoardObjectResults = (ReadObjectResult[])ethernetBoardVersionResults[ONE];
                if (readEthernetBoardObjectResults != null && readEthernetBoardObjectResults.Length == 1)
                {
                    // Also sets ethernetCardVersionForRstp as a side effect.
                    string ethernetBoardVersionValue = this.FormatFirmwareVersionToString(readEthernetBoardObjectResults[ZERO], FOUR);
                    if (string.IsNullOrEmpty(ethernetBoardVersionValue))
                    {
                        ethernetBoardVersionValue = "";
                    }
                    UpdateInformationToProject(ATTRIBUTE_ETHERNET_BOARD_VERSION, ethernetBoardVersionValue);

                    string ethernetBoardSerialNumber = this.GetSerialNumber((ReadObjectResult)readEthernetBoardObjectResults[ZERO], 30);
                    if (string.IsNullOrEmpty(ethernetBoardSerialNumber))
                    {
                        ethernetBoardSerialNumber = "";
                    }
                    UpdateInformationToProject(ATTRIBUTE_ETHERNET_BOARD_SERIAL_NUMBER, ethernetBoardSerialNumber);
                    isEthernetBoardVersionUpdated = true;
                }
            }

            if (driveFirmwareVersionResults != null && driveFirmwareVersionResults.Length == 2 && driveFirmwareVersionResults[0] is bool && driveFirmwareVersionResults[1] is ReadObjectResult[])
            {
                ReadObjectResult[] readDriveFirmwareObjectResults = (ReadObjectResult[])driveFirmwareVersionResults[ONE];
                if (readDriveFirmwareObjectResults != null && readDriveFirmwareObjectResults.Length == 1)
                {
                    string driveFirmwareVersion = System.Text.Encoding.ASCII.GetString(readDriveFirmwareObjectResults[0].value);
                    // The firmware object is ASCII text in the four-character form that
                    // BuildFirmwareVersion expects.
                    string driveVersion = BuildFirmwareVersion(driveFirmwareVersion);
                    if (string.IsNullOrEmpty(driveVersion))
                    {
                        driveVersion = "";
                    }
                    IAttribute supportedFirmware = deviceBrick.ParametersManager.GetAttribute(SUPPORTED_FIRMWARE);
                    if (supportedFirmware != null)
                    {
                        List<string> supportedFirmwareList = this.identificationTools.GetSupportedFirmwareList();
                        // When neither the plain nor the shadow version is listed, the drive
                        // version is replaced by the last entry after sorting with
                        // CompareFirmwareVersions.
                        supportsFosh = supportedFirmwareList.Contains(driveVersion + "_Shadow");
                        if (!supportedFirmwareList.Contains(driveVersion) && !supportedFirmwareList.Contains(driveVersion + "_Shadow"))
                        {
                            supportedFirmwareList.Sort(IdentificationTools.CompareFirmwareVersions);
                            driveVersion = supportedFirmwareList[supportedFirmwareList.Count - 1];
                        }
                    }
                    // IdentificationTools may add a shadow suffix to the version. A null result
                    // leaves the attribute as it was but still counts as updated.
                    driveVersion = this.identificationTools?.GetDriveVersionWithSuffixShadow(driveVersion);
                    if (driveVersion != null)
                    {
                        UpdateInformationToProject(ATTRIBUTE_DRIVE_VERSION, driveVersion);
                    }
                    isDriveVersionUpdated = true;
                }
            }
            return isProductIdentificationUpdated && isEthernetBoardVersionUpdated && isDriveVersionUpdated;
        }

        /// <summary>
        /// Reads object 130 and writes the control board version from offset 4 and the serial from
        /// offset 30. When the project lists supported firmware and no entry contains characters 1
        /// to 3 of the version (for example "3.2" from "V3.2IE1A"), the version is replaced by the
        /// last supported entry after sorting. In that case the downgraded communication flag in
        /// the extra data model is also set to true.
        /// </summary>
        private bool GetControlBoardInformation()
        {
            bool isControlBoardInformationUpdated = false;
            object[] arguments = new object[ONE] { (ushort)130 };
            object[] results = protocolsManager.ExecuteCommunicationService("ReadObjects", arguments);
            if (results != null && results.Length == TWO && results[ZERO] is bool && results[ONE] is ReadObjectResult[])
            {
                ReadObjectResult[] readObjectResults = (ReadObjectResult[])results[ONE];
                if (readObjectResults != null && readObjectResults.Length == ONE)
                {
                    string controlBoardVersion = FormatVersionToString(readObjectResults[0], FOUR);
                    if (string.IsNullOrEmpty(controlBoardVersion))
                    {
                        controlBoardVersion = "";
                    }
                    // If supported FW list does not contain versions
                    if ((IAttribute)deviceBrick.ParametersManager.GetAttribute(SUPPORTED_FIRMWARE) != null)
                    {
                        var supportedFirmwareList = this.identificationTools.GetSupportedFirmwareList();
                        if (!string.IsNullOrEmpty(controlBoardVersion) && controlBoardVersion.Length >= FOUR && !supportedFirmwareList.Any(x => x.Contains(controlBoardVersion.Substring(ONE, THREE))))
                        {
                            supportedFirmwareList.Sort(IdentificationTools.CompareFirmwareVersions);
                            controlBoardVersion = supportedFirmwareList[supportedFirmwareList.Count - ONE];
                            if (kernel.ElementsProvider.ContainsElement(EXTRADATAPM))
                            {
                                var pm = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(EXTRADATAPM);
                                if (pm != null)
                                {
                                    IAttribute downGradedCompatibility = (IAttribute)pm.GetElement(DOWNGRADEDCOMPATH);
                                    if (downGradedCompatibility != null)
                                    {
                                        downGradedCompatibility.ChangeFrom(this, true);
                                    }
                                }
                            }
                        }
                    }

                    UpdateInformationToProject(ATTRIBUTE_CONTROL_BOARD_VERSION, controlBoardVersion);

                    string serialNumber = this.GetSerialNumber((ReadObjectResult)readObjectResults[ZERO], 30);
                    if (string.IsNullOrEmpty(serialNumber))
                    {
                        serialNumber = "";
                    }
                    UpdateInformationToProject(ATTRIBUTE_CONTROL_BOARD_SERIAL_NUMBER, serialNumber);
                    isControlBoardInformationUpdated = true;
                }
            }
            return isControlBoardInformationUpdated;
        }

        /// <summary>
        /// Reads object 131 and writes the power board version from offset 4 and the serial from
        /// offset 30, using empty strings when they can't be decoded. Returns false only when the
        /// reply is missing or isn't a single result.
        /// </summary>
        private bool GetPowerBoardInformation()
        {
            bool isPowerBoardInformationUpdated = false;
            object[] arguments = new object[ONE] { (ushort)131 };
            object[] results = this.protocolsManager.ExecuteCommunicationService("ReadObjects", arguments);
            if (results != null && results.Length == TWO && results[ZERO] is bool && results[ONE] is ReadObjectResult[])
            {
                ReadObjectResult[] readObjectResults = (ReadObjectResult[])results[ONE];
                if (readObjectResults != null && readObjectResults.Length == ONE)
                {
                    string powerBoardVersion = this.FormatVersionToString(readObjectResults[0], 4);
                    if (string.IsNullOrEmpty(powerBoardVersion))
                    {
                        powerBoardVersion = "";
                    }

                    UpdateInformationToProject(ATTRIBUTE_POWER_BOARD_VERSION, powerBoardVersion);

                    string serialNumber = GetSerialNumber(readObjectResults[0], 30);
                    if (string.IsNullOrEmpty(serialNumber))
                    {
                        serialNumber = "";
                    }
                    UpdateInformationToProject(ATTRIBUTE_POWER_BOARD_SERIAL_NUMBER, serialNumber);
                    isPowerBoardInformationUpdated = true;
                }
            }
            return isPowerBoardInformationUpdated;
        }

        /// <summary>
        /// Get the option board information.
        /// </summary>
        /// <returns>status of the execution.</returns>
        private bool GetOptionBoardInformation(ushort optionBoardIdentification)
        {
            // Reads one option board slot and stores the board type code for it: the first two
            // bytes, taken big-endian. A non-zero type writes the type, the version from offset 4
            // and the serial from offset 10. An empty reply writes 0 and empty strings, and a zero
            // type with data writes nothing. Returns true for any reply of the expected
            // two-element shape, and false otherwise or when an exception is caught.
            bool isOptionBoardInformationUpdated = false;
            object[] arguments = new object[1] { optionBoardIdentification };
            try
            {
                object[] results = protocolsManager.ExecuteCommunicationService(ReadObjectsActionID, arguments);

                if (results != null && results.Length == 2 && results[0] is bool && results[1] is ReadObjectResult[])
                {
                    ReadObjectResult[] readObjectResults = (ReadObjectResult[])results[1];
                    if (readObjectResults != null && readObjectResults.Length == ONE)
                    {
                        if (readObjectResults[0].value != null && readObjectResults[ZERO].value.Length != ZERO)
                        {
                            // The bytes are swapped before BitConverter.ToInt16, so on a
                            // little-endian machine {0x00, 0x87} gives 135.
                            short defaultOBOffset = BitConverter.ToInt16(new byte[] { readObjectResults[0].value[ONE], readObjectResults[0].value[0] }, 0);
                            if (optionBoardIdentification == 138)
                            {
                                O1ctType = defaultOBOffset;
                            }
                            else if (optionBoardIdentification == 139)
                            {
                                O2ctType = defaultOBOffset;
                            }
                            else if (optionBoardIdentification == 140)
                            {
                                O3ctType = defaultOBOffset;
                            }

                            if (defaultOBOffset != ZERO)
                            {
                                string optionBoardVersion = FormatVersionToString(readObjectResults[0], FOUR);
                                if (string.IsNullOrEmpty(optionBoardVersion))
                                {
                                    optionBoardVersion = "";
                                }

                                string serialNumber = GetSerialNumber(readObjectResults[ZERO], 10);
                                if (string.IsNullOrEmpty(serialNumber))
                                {
                                    serialNumber = "";
                                }
                                if (optionBoardIdentification == 138)
                                {
                                    UpdateInformationToProject(ATTRIBUTE_OPTION_BOARD_O1CT, defaultOBOffset.ToString());
                                    UpdateInformationToProject(ATTRIBUTE_OPTION_BOARD_1_VERSION, optionBoardVersion);
                                    UpdateInformationToProject(ATTRIBUTE_OPTION_BOARD_1_SERIAL_NUMBER, serialNumber);
                                }
                                else if (optionBoardIdentification == 139)
                                {
                                    UpdateInformationToProject(ATTRIBUTE_OPTION_BOARD_O2CT, defaultOBOffset.ToString());
                                    UpdateInformationToProject(ATTRIBUTE_OPTION_BOARD_2_VERSION, optionBoardVersion);
                                    UpdateInformationToProject(ATTRIBUTE_OPTION_BOARD_2_SERIAL_NUMBER, serialNumber);

                                }
                                else if (optionBoardIdentification == 140)
                                {
                                    UpdateInformationToProject(ATTRIBUTE_OPTION_BOARD_O3CT, defaultOBOffset.ToString());
                                    UpdateInformationToProject(ATTRIBUTE_OPTION_BOARD_3_VERSION, optionBoardVersion);
                                    UpdateInformationToProject(ATTRIBUTE_OPTION_BOARD_3_SERIAL_NUMBER, serialNumber);
                                }
                            }
                        }
                        else
                        {
                            if (optionBoardIdentification == 138)
                            {
                                UpdateInformationToProject(ATTRIBUTE_OPTION_BOARD_O1CT, 0);
                                UpdateInformationToProject(ATTRIBUTE_OPTION_BOARD_1_VERSION, string.Empty);
                                UpdateInformationToProject(ATTRIBUTE_OPTION_BOARD_1_SERIAL_NUMBER, string.Empty);
                            }
                            else if (optionBoardIdentification == 139)
                            {
                                UpdateInformationToProject(ATTRIBUTE_OPTION_BOARD_O2CT, 0);
                                UpdateInformationToProject(ATTRIBUTE_OPTION_BOARD_2_VERSION, string.Empty);
                                UpdateInformationToProject(ATTRIBUTE_OPTION_BOARD_2_SERIAL_NUMBER, string.Empty);

                            }
                            else if (optionBoardIdentification == 140)
                            {
                                UpdateInformationToProject(ATTRIBUTE_OPTION_BOARD_O3CT, 0);
                                UpdateInformationToProject(ATTRIBUTE_OPTION_BOARD_3_VERSION, string.Empty);
                                UpdateInformationToProject(ATTRIBUTE_OPTION_BOARD_3_SERIAL_NUMBER, string.Empty);
                            }
                        }

                    }
                    isOptionBoardInformationUpdated = true;
                }
            }
            catch (Exception)
            {
            }
            return isOptionBoardInformationUpdated;
        }

        /// <summary>
        /// format serial number in form of string
        /// </summary>
        /// <param name="readObjectResult">holds the object which needs to be converted</param>
        /// <param name="productSerialNumberIndex">serial number of the product</param>
        /// <returns>returns the formated serial number in string form</returns>
        private string FormatSerialNumberToString(ReadObjectResult readObjectResult, int productSerialNumberIndex)
        {
            string serialNumber = "";
            //The product identification/serial number     
            byte[] serial = new byte[EIGHT];
            if (readObjectResult.value == null)
            {
                return serialNumber;
            }
            if (readObjectResult.value.Length <= productSerialNumberIndex + SEVEN)
            {
                return serialNumber;
            }

            for (int i = ZERO; i < EIGHT; i++)
            {
                serial[i] = readObjectResult.value[productSerialNumberIndex];
                productSerialNumberIndex++;
            }
            StringBuilder @out = new StringBuilder();
            @out.Append("XX");
            @out.Append(' ');

            @out.Append("X");
            byte byte3 = (byte)(serial[THREE] & 0x0F);
            @out.Append(byte3.ToString("X"));
            @out.Append(' ');

            byte byte5 = serial[FOUR];
            byte byte4High = (byte)((byte)(byte5 >> FOUR) & 0x0F);
            byte byte4Low = (byte)(byte5 & 0x0F);
            @out.Append(byte4High.ToString("X"));
            @out.Append(byte4Low.ToString("X"));
            @out.Append(' ');
            byte byte7 = serial[FIVE];
            byte byte5High = (byte)((byte)(byte7 >> FOUR) & 0x0F);
            byte byte5Low = (byte)(byte7 & 0x0F);
            @out.Append(byte5High.ToString("X"));
            @out.Append(byte5Low.ToString("X"));
            byte byte9 = serial[SIX];
            byte byte6High = (byte)((byte)(byte9 >> FOUR) & 0x0F);
            byte byte6Low = (byte)(byte9 & 0x0F);
            @out.Append(byte6High.ToString("X"));
            @out.Append(' ');
            @out.Append(byte6Low.ToString("X"));
            byte byte15 = serial[SEVEN];
            byte byte7High = (byte)((byte)(byte15 >> FOUR) & 0x0F);
            byte byte7Low = (byte)(byte15 & 0x0F);
            @out.Append(byte7High.ToString("X"));
            @out.Append(byte7Low.ToString("X"));
            serialNumber = @out.ToString();
            return serialNumber;
        }

        /// <summary>
        /// formats the version in form of string. It appends firmware suffix
        /// </summary>
        /// <param name="results">holds the object which needs to be converted</param>
        /// <param name="productVersionIndex">product version of the device</param>
        /// <returns>returns the firmware version in string form</returns>
        private string FormatFirmwareVersionToString(ReadObjectResult results, int productVersionIndex)
        {
            // Uses one byte at the given offset, split into two hex digits, so 0x2B gives
            // "V2.BIEXX". It also stores the same digits in decimal for the RSTP call, here
            // "2.11". The reply must be longer than offset plus two bytes; otherwise an empty
            // string is returned and the RSTP field keeps its earlier value.
            string version = "";
            if (results.value != null && results.value.Length > productVersionIndex + TWO)
            {
                byte risc = results.value[productVersionIndex];

                byte riscHigh = (byte)((byte)(risc >> FOUR) & 0x0F);
                byte riscLow = (byte)(risc & 0x0F);

                this.ethernetCardVersionForRstp = riscHigh.ToString() + "." + riscLow.ToString();
                version = "V" + riscHigh.ToString("X") + "." + riscLow.ToString("X") + "IEXX";
            }
            return version;
        }

        /// <summary>
        /// formats the version in form of string
        /// </summary>
        /// <param name="results">holds the object which needs to be converted</param>
        /// <param name="productVersionIndex">product version of the device</param>
        /// <returns>returns the version in form string</returns>
        private string FormatVersionToString(ReadObjectResult results, int productVersionIndex)
        {
            // Splits the byte at the offset and the next one into hex digits, so bytes 0x32 and
            // 0x1A give "V3.2IE1A". It needs more than offset plus two bytes and otherwise returns
            // an empty string.
            string version = "";
            if (results.value != null && results.value.Length > productVersionIndex + TWO)
            {
                byte risc = results.value[productVersionIndex];
                byte dsp = results.value[productVersionIndex + ONE];
                byte riscHigh = (byte)((byte)(risc >> FOUR) & 0x0F);
                byte riscLow = (byte)(risc & 0x0F);
                byte dspHigh = (byte)((byte)(dsp >> FOUR) & 0x0F);
                byte dspLow = (byte)(dsp & 0x0F);
                //V x.yyIE tv/uv
                version = "V" + riscHigh.ToString("X") + "."
                                 + riscLow.ToString("X") + "IE"
                                 + dspHigh.ToString("X") + dspLow.ToString("X");
            }
            return version;
        }

        /// <summary>
        /// Get the communication details.
        /// </summary>
        /// <returns>status of the execution</returns>
        private bool GetCommunicationDetails()
        {
            // Reads the fieldbus address parameters chosen from the option board types, records
            // them in currentValues along with the IP addresses and protocol names, then writes
            // every entry to the model. It returns true when the reply has the expected
            // two-element shape, even if its success flag is false, and the later steps run
            // whatever the reply.
            bool isCommunicationDetailsUpdated = false;
            object[] parametersNonConsecutive = this.GetOptionBoardAddressParametersToRead();
            object[] results = this.protocolsManager.ExecuteCommunicationService(ReadParamsNonConsService, parametersNonConsecutive);
            if (results != null && results.Length == 2 && results[0] is bool)
            {
                if ((bool)results[0])
                {
                    // The cast assumes a success reply carries a ReadParamResult array; any other
                    // type would throw to UpdateTopologyData's catch.
                    ReadParamResult[] readParamResults = (ReadParamResult[])results[1];
                    if (readParamResults != null)
                    {
                        this.UpdateCurrentParamValues(readParamResults, parametersNonConsecutive);
                    }
                }
                isCommunicationDetailsUpdated = true;
            }
            this.ReadIpAddress();
            this.UpdateCommunicationProtocolInfo(ATTRIBUTE_OB1_FIELDBUS, this.O1ctType);
            this.UpdateCommunicationProtocolInfo(ATTRIBUTE_OB2_FIELDBUS, this.O2ctType);
            this.UpdateCommunicationProtocolInfo(ATTRIBUTE_OB3_FIELDBUS, this.O3ctType);
            this.UpdateCommunicationDetailsToTopologyModel();
            return isCommunicationDetailsUpdated;
        }

        private bool GetCabinetIdentification()
        {
            // Reads parameters 3741 and 2031 as the OCCT and power type values; a failed read
            // leaves both at 0. The MCE name is derived from them and driveReference, and OCCT is
            // written. Any exception, including one from a null reference in UpdateMceName, makes
            // the method return false.
            bool isCabinetIdentificationComplete = false;
            try
            {
                short occtValue = 0;
                short pwtValue = 0;
                object[] parametersNonConsecutive = new object[2] { (ushort)3741, (ushort)2031 };
                object[] results = this.protocolsManager.ExecuteCommunicationService(ReadParamsNonConsService, parametersNonConsecutive);
                if (results != null && results.Length == 2 && results[0] is bool && (bool)results[0])
                {
                    ReadParamResult[] readParamResults = (ReadParamResult[])results[1];
                    if (readParamResults != null && readParamResults.Length == 2)
                    {
                        occtValue = (short)readParamResults[ZERO].value;
                        pwtValue = (short)readParamResults[ONE].value;
                    }
                }
                this.UpdateMceName(occtValue, pwtValue, this.driveReference);
                UpdateInformationToProject(ATTRIBUTE_DRIVE_OCCT, occtValue);
                isCabinetIdentificationComplete = true;
            }
            catch (Exception)
            {
                isCabinetIdentificationComplete = false;
            }
            return isCabinetIdentificationComplete;
        }

        private void UpdateMceName(short occtValue, short pwtValue, string reference)
        {
            // Sets the MCE name in the temporary MCE identification, not in the identification
            // parameter. The checks run in sequence, and each hit overwrites the previous one.
            // OCCT 1 picks a name by reference prefix, writing an empty name for any other prefix.
            // OCCT 2 gives the floor-standing name. Power type 0x1B, 0x1C or 0x1D with its
            // matching prefix gives an APM name. Nothing is written when no check matches.
            var mceNameAttr = this.parametersManager?.GetElement("MDL#Topology|CFG#MCE_Temp|PRM#MCE_Identification|ATB#MCE_Name") as IAttribute;
            var mceName = string.Empty;
            if (mceNameAttr != null)
            {
                if (occtValue == 0x0001)
                {
                    if (reference.StartsWith("ATV96"))
                    {
                        mceName = "MCE Compact Drive";
                    }
                    else if (reference.StartsWith("ATV98"))
                    {
                        mceName = "MCE Low harmonic drive";
                    }
                    else if (reference.StartsWith("ATV99"))
                    {
                        mceName = "MCE Multi Drive";
                    }
                    mceNameAttr.ChangeFrom(this, mceName);
                }
                if (occtValue == 0x0002)
                {
                    mceName = "Floor Standing Drive";
                    mceNameAttr.ChangeFrom(this, mceName);
                }
                if (pwtValue == 0x001B && reference.StartsWith("ATV9A0"))
                {
                    mceName = "APM Standard Module";
                    mceNameAttr.ChangeFrom(this, mceName);
                }
                if (pwtValue == 0x001C && reference.StartsWith("ATV9B0"))
                {
                    mceName = "APM Low Harmonic";
                    mceNameAttr.ChangeFrom(this, mceName);
                }
                if (pwtValue == 0x001D && reference.StartsWith("ATV9L0"))
                {
                    mceName = "APM Liquid";
                    mceNameAttr.ChangeFrom(this, mceName);
                }
            }
        }

        private void UpdateCommunicationDetailsToTopologyModel()
        {
            // Writes every gathered fieldbus entry; names the identification parameter lacks are
            // skipped by UpdateInformationToProject.
            if (currentValues != null && currentValues.Count > ZERO)
            {
                foreach (KeyValuePair<string, string> pair in currentValues)
                {
                    UpdateInformationToProject(pair.Key, pair.Value);
                }
            }
        }

        private object[] GetOptionBoardAddressParametersToRead()
        {
            // Builds the address list for ReadParamsNonCons. The drive fieldbus address parameter
            // always comes first, followed by the CANopen or ADRC address parameter when slot 1 or
            // 2 holds a matching board. Each address is added at most once, because Contains
            // compares boxed ushorts by value. For Profibus DP-V1 in slot 1 and CANopen in slot 2,
            // the list is 6001, 6601, 6051.
            List<object> addresses = new List<object>();
            addresses.Add(ADD_PARAMETER_ADD);
            switch ((ushort)O1ctType)
            {
                case OB_CANOPEN_SUBD9:
                case OB_CANOPEN_DAISY_CHAIN:
                case OB_CANOPEN_OPEN_TERMINAL:
                    addresses.Add(ADCO_PARAMETER_ADD);
                    break;
                case OB_PROFIBUS_DPV1:
                case OB_DEVICENET:
                case OB_POWERLINK:
                case OB_PROFIBUS_STRAIGHT_CONNECTOR:
                    addresses.Add(ADRC_PARAMETER_ADD);
                    break;
            }

            // Slot 2 uses the same mapping, except that Powerlink isn't included.
            switch ((ushort)O2ctType)
            {
                case OB_PROFIBUS_STRAIGHT_CONNECTOR:
                case OB_DEVICENET:
                case OB_PROFIBUS_DPV1:
                    if (!addresses.Contains(ADRC_PARAMETER_ADD))
                    {
                        addresses.Add(ADRC_PARAMETER_ADD);
                    }
                    break;
            }
            switch ((ushort)O2ctType)
            {
                case OB_CANOPEN_SUBD9:
                case OB_CANOPEN_OPEN_TERMINAL:
                case OB_CANOPEN_DAISY_CHAIN:
                    if (!addresses.Contains((ushort)ADCO_PARAMETER_ADD))
                    {
                        addresses.Add((ushort)ADCO_PARAMETER_ADD);
                    }
                    break;
            }

            return addresses.ToArray();
        }

        private void ReadIpAddress()
        {
            // Reads objects 769 and 770 and formats each one, from byte offset 1, as a dotted
            // address. The first becomes the embedded card fieldbus address. The second is stored
            // as the slot 1 or slot 2 fieldbus address when that slot holds the EtherNet/IP–Modbus
            // TCP board, and for slot 1 also when it holds Profinet V2.
            object[] requestIdArguments = new object[] { (ushort)769, (ushort)770 };
            object[] requestIdResponse = protocolsManager.ExecuteCommunicationService("ReadObjects", requestIdArguments);
            if (requestIdResponse != null && requestIdResponse.Length == TWO && requestIdResponse[ZERO] is bool && requestIdResponse[ONE] is ReadObjectResult[])
            {
                ReadObjectResult[] requestIdResults = (ReadObjectResult[])requestIdResponse[ONE];

                if (requestIdResults != null && requestIdResults.Length == ConstValues.TWO)
                {
                    string ipAddress = GetIp(requestIdResults[ZERO], ONE);
                    string subnet = GetIp(requestIdResults[ONE], ONE);

                    if (!currentValues.ContainsKey(ATTRIBUTE_DRIVE_EMBEDDED_COMM_FIELDBUS_ADDRESS))
                    {
                        currentValues.Add(ATTRIBUTE_DRIVE_EMBEDDED_COMM_FIELDBUS_ADDRESS, ipAddress);
                    }
                    if (O1ctType == OB_ETHERNETIP_MODBUSTCP && !currentValues.ContainsKey(ATTRIBUTE_OB1_FIELDBUS_ADDRESS))
                    {
                        currentValues.Add(ATTRIBUTE_OB1_FIELDBUS_ADDRESS, subnet);
                    }
                    if (O2ctType == OB_ETHERNETIP_MODBUSTCP && !currentValues.ContainsKey(ATTRIBUTE_OB2_FIELDBUS_ADDRESS))
                    {
                        currentValues.Add(ATTRIBUTE_OB2_FIELDBUS_ADDRESS, subnet);
                    }
                    if (O1ctType == OB_PROFINETV2 && !currentValues.ContainsKey(ATTRIBUTE_OB1_FIELDBUS_ADDRESS))
                    {
                        currentValues.Add(ATTRIBUTE_OB1_FIELDBUS_ADDRESS, subnet);
                    }
                }
            }
        }

        private string GetIp(ReadObjectResult result, int ipAddressIndex)
        {
            // Joins the four bytes starting at the index, in decimal, separated by dots. A null
            // value gives an empty string, and fewer than index plus four bytes throws.
            string ip = string.Empty;
            if (result.value != null)
            {
                ushort value1 = result.value[ipAddressIndex];
                ushort value2 = result.value[ipAddressIndex + ONE];
                ushort value3 = result.value[ipAddressIndex + TWO];
                ushort value4 = result.value[ipAddressIndex + THREE];
                ip = value1.ToString() + "." + value2.ToString() + "." + value3.ToString() + "." + value4.ToString();
            }
            return ip;
        }

        private void UpdateCommunicationProtocolInfo(string path, short optionBoardId)
        {
            // Records the protocol display name for a slot's board type. A zero type, type 0x0010
            // and any unlisted type record nothing, and an existing entry for the path is never
            // replaced.
            if (optionBoardId != ZERO)
            {
                switch ((ushort)optionBoardId)
                {
                    case 0x0010:
                        {
                            return;
                        }
                    case OB_CANOPEN_SUBD9:
                    case OB_CANOPEN_DAISY_CHAIN:
                    case OB_CANOPEN_OPEN_TERMINAL:
                        {
                            if (!currentValues.ContainsKey(path))
                            {
                                currentValues.Add(path, Resources.CanOpen);
                            }
                            break;
                        }
                    case OB_DEVICENET:
                        {
                            if (!currentValues.ContainsKey(path))
                            {
                                currentValues.Add(path, Resources.DeviceNet);
                            }
                            break;
                        }
                    case OB_PROFIBUS_DPV1:
                    case OB_PROFIBUS_STRAIGHT_CONNECTOR:
                        {
                            if (!currentValues.ContainsKey(path))
                            {
                                currentValues.Add(path, Resources.Profibus);
                            }
                            break;
                        }
                    case OB_ETHERNETIP_MODBUSTCP:
                        {
                            string str = Resources.EthernetIp + "/" + Resources.ModbusTcp;
                            if (!currentValues.ContainsKey(path))
                            {
                                currentValues.Add(path, str);
                            }
                            break;
                        }
                    case OB_PROFINET:
                        {
                            if (!currentValues.ContainsKey(path))
                            {
                                currentValues.Add(path, Resources.ProfinetV1);
                            }
                            break;
                        }
                    case OB_PROFINETV2:
                        {
                            if (!currentValues.ContainsKey(path))
                            {
                                currentValues.Add(path, Resources.ProfinetV2);
                            }
                            break;
                        }
                    case OB_POWERLINK:
                        {
                            if (!currentValues.ContainsKey(path))
                            {
                                currentValues.Add(path, Resources.Powerlink);
                            }
                            break;
                        }
                }

            }
        }
        private void UpdateCurrentParamValues(ReadParamResult[] nonConsecutiveParameterValues, object[] parametersRead)
        {
            // Always records the drive communication name and the embedded card fieldbus name. It
            // then pairs each result with the address requested at the same index, so the reply
            // must hold exactly one result per requested address or the values are ignored.
            if (!currentValues.ContainsKey(ATTRIBUTE_DRIVE_FIELDBUS))
            {
                currentValues.Add(ATTRIBUTE_DRIVE_FIELDBUS, Resources.DriveCommunication);
            }
            if (!currentValues.ContainsKey(ATTRIBUTE_DRIVE_EMBEDDED_COMM_FIELDBUS))
            {
                currentValues.Add(ATTRIBUTE_DRIVE_EMBEDDED_COMM_FIELDBUS, this.GetFieldBusName());
            }
            if (nonConsecutiveParameterValues != null && nonConsecutiveParameterValues.Length == parametersRead.Length)
            {
                for (int i = ZERO; i < parametersRead.Length; i++)
                {
                    ushort address = (ushort)nonConsecutiveParameterValues[i].value;
                    switch ((ushort)parametersRead[i])
                    {
                        case ADD_PARAMETER_ADD:
                            {
                                // A drive fieldbus address of 0 is recorded as "248"; any other
                                // value as its decimal text.
                                var result = address == 0 ? "248" : address.ToString(CultureInfo.InvariantCulture);
                                if (!currentValues.ContainsKey(ATTRIBUTE_DRIVE_FIELDBUS_ADDRESS))
                                {
                                    currentValues.Add(ATTRIBUTE_DRIVE_FIELDBUS_ADDRESS, result);
                                }
                                break;
                            }
                        // One CANopen address value serves both slots when both hold CANopen
                        // boards.
                        case ADCO_PARAMETER_ADD:
                            {

                                if ((O1ctType == OB_CANOPEN_DAISY_CHAIN || O1ctType == OB_CANOPEN_OPEN_TERMINAL || O1ctType == OB_CANOPEN_SUBD9) && !currentValues.ContainsKey(ATTRIBUTE_OB1_FIELDBUS_ADDRESS))
                                {
                                    currentValues.Add(ATTRIBUTE_OB1_FIELDBUS_ADDRESS, address.ToString(CultureInfo.InvariantCulture));
                                }

                                if ((O2ctType == OB_CANOPEN_DAISY_CHAIN || O2ctType == OB_CANOPEN_OPEN_TERMINAL || O2ctType == OB_CANOPEN_SUBD9) && !currentValues.ContainsKey(ATTRIBUTE_OB2_FIELDBUS_ADDRESS))
                                {
                                    currentValues.Add(ATTRIBUTE_OB2_FIELDBUS_ADDRESS, address.ToString(CultureInfo.InvariantCulture));
                                }
                                break;
                            }

                        case ADRC_PARAMETER_ADD:
                            {
                                if (O1ctType == OB_PROFIBUS_DPV1 || O1ctType == OB_DEVICENET || O1ctType == OB_PROFIBUS_STRAIGHT_CONNECTOR || O1ctType == OB_POWERLINK)
                                {
                                    if (!currentValues.ContainsKey(ATTRIBUTE_OB1_FIELDBUS_ADDRESS))
                                    {
                                        currentValues.Add(ATTRIBUTE_OB1_FIELDBUS_ADDRESS, address.ToString(CultureInfo.InvariantCulture));
                                    }
                                }
                                if (O2ctType == OB_PROFIBUS_DPV1 || O2ctType == OB_DEVICENET || O2ctType == OB_PROFIBUS_STRAIGHT_CONNECTOR)
                                {
                                    if (!currentValues.ContainsKey(ATTRIBUTE_OB2_FIELDBUS_ADDRESS))
                                    {
                                        currentValues.Add(ATTRIBUTE_OB2_FIELDBUS_ADDRESS, address.ToString(CultureInfo.InvariantCulture));
                                    }
                                }
                                break;
                            }
                    }
                }
            }


        }
        private string GetFieldBusName()
        {
            // Defaults to the combined EtherNet/IP and Modbus TCP name. When the project's current
            // communication protocol identifier equals the first listed identifier, ignoring case,
            // only the Modbus TCP name is used; when it equals the second, only EtherNet/IP.
            string value = Resources.EthernetIp + "/" + Resources.ModbusTcp;
            var currentCommAttr = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(EXTRADATAPM).parameterManagerPort.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#CurrentCommProtocol");
            if (currentCommAttr != null)
            {
                string projecProtocol = currentCommAttr.AsString();
                if (string.Equals(projecProtocol, "59629a41-285f-11db-a98b-0800200c9a66", StringComparison.InvariantCultureIgnoreCase))
                {
                    value = Resources.ModbusTcp;
                }
                else if (string.Equals(projecProtocol, "6CD80F51-019D-4e60-AEAC-B10144943B4B", StringComparison.InvariantCultureIgnoreCase))
                {
                    value = Resources.EthernetIp;
                }
            }
            return value;

        }
        private void UpdateCalSupportedStatus()
        {
            // Asks the secure connect manager internal service whether the drive supports CAL and
            // writes "YES" or "NO". A null kernel, services manager or reply writes "NO"; element
            // 0 of a reply must be a boolean or the cast throws.
            int isCalSupportedInDriveIndex = ZERO;
            bool isCalsuported = false;

            var results = kernel?.ServicesManager?.ExecuteInternalService(SecureConnectManagerServiceId, new object[] { IsCalSupportedInDrive });

            if (results != null)
            {
                isCalsuported = (bool)results[isCalSupportedInDriveIndex];
            }

            if (isCalsuported)
            {
                UpdateInformationToProject(CalSupportPath, "YES");
            }
            else
            {
                UpdateInformationToProject(CalSupportPath, "NO");
            }
        }

        /// <summary>
        /// Is Current project supports cal or not
        /// </summary>
        /// <returns></returns>
        private bool IsCurrentProjectSupportsCal()
        {
            return m_PhysicalDeviceVgp == CIP_SAFETY_MODULE_VGP;
        }

        /// <summary>
        /// Shared writer for every identification value. It looks up the attribute by name in the
        /// identification parameter chosen by UpdateTopologyData and changes it with this service
        /// as the source. A null parameter or an unknown attribute name makes the call do nothing,
        /// without error.
        /// </summary>
        private void UpdateInformationToProject(string attributeName, object value)
        {
            if (this.identificationParamter != null)
            {
                IAttribute attribute = this.identificationParamter.GetAttribute(attributeName);
                if (attribute != null)
                {
                    attribute.ChangeFrom(this, value);
                }
            }
        }

        /// <summary>
        /// Restricts the types that can be read from the reference configuration file.
        /// </summary>
        private sealed class ReferenceInfoBinder : SerializationBinder
        {
            /// <summary>
            /// Resolves the type named in the stream from its type and assembly names. It throws
            /// SerializationException when the type can't be found or isn't allowed, which aborts
            /// the deserialisation in GetReferenceDetails.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type == null || !IsAllowed(type))
                {
                    throw new SerializationException("Unexpected type in reference configuration: " + typeName);
                }
                return type;
            }

            /// <summary>
            /// Arrays are judged by their element type. Then any type from the assembly of
            /// FamilyFirmwareReferenceInfoCollection passes, as do primitives, enums, string,
            /// decimal, DateTime, Guid and types in namespaces starting with System.Collections. So
            /// List&lt;string&gt; passes, while a dictionary with a Type argument fails because of
            /// that argument.
            /// </summary>
            private static bool IsAllowed(Type type)
            {
                if (type.IsArray)
                {
                    return IsAllowed(type.GetElementType());
                }
                // A generic type whose arguments are all allowed still has to pass the checks
                // below, so a generic type outside the reference assembly and System.Collections
                // fails.
                if (type.IsGenericType && type.GetGenericArguments().Any(argument => !IsAllowed(argument)))
                {
                    return false;
                }
                if (type.Assembly == typeof(FamilyFirmwareReferenceInfoCollection).Assembly)
                {
                    return true;
                }
                return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(Guid)
                    || (type.Namespace != null && type.Namespace.StartsWith("System.Collections", StringComparison.Ordinal));
            }
        }

        #region <<< ENUM >>>
        /// <summary>
        /// TopologyBoardType
        /// </summary>
        private enum TopologyBoardType
        {
            /// <summary>
            /// Values come from ConstValues. GetBrickInformationObjectIds compares each brick
            /// entry's type byte with them and keeps only POWER_BRICK, AFE_BRICK and BU_BRICK; the
            /// other members are never read there.
            /// </summary>
            INTERNAL_CARD = ONE,

            OPTION_MODULE = TWO,

            POWER_BRICK = THREE,

            AFE_BRICK = FOUR,

            BU_BRICK = FIVE,

            CABINET = SIX
        }
        #endregion
    }
}
