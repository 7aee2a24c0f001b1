/*
 * Connects a drive's identification and topology data to an HMI panel by translating between
 * parameter-model attributes and UI messages. InitializePresenter must run first. It resolves the
 * parameter-manager bricks and the system device, caches the attributes it watches and subscribes
 * change handlers. It also registers linker keys and seeds display attributes such as logos,
 * VGP/PWVU addresses and multi-configuration icons; ReleasePresenter undoes the links and
 * subscriptions. Afterwards attribute and linker changes are pushed to the HMI through
 * SendInfoToHMI, while HMI requests arrive through TreatCurrentRequest and are answered from
 * cached state such as the drive family. A device name received from the linker is also packed
 * into eight 16-bit PAN words and written to the drive parameters.
 */
namespace FortisDtmKernelPresenters.InformationTopologyPanel
{
    #region using

    using System;
    using System.Collections.Generic;
    using System.Text;

    using ArchitectureLayer.Architecture;

    using CommonDtmShared.PanelBuilder;

    using KernelInterfaces.Techno;

    using RENLAVO.FM.Architecture;
    using RENLAVO.SysDev.Architecture;

    using FortisParametersManager;

    using ParametersManager.Architecture;
    using ParametersManager.Valorizations.Attributes;
    using ParametersManager.Valorizations.Parameters;

    using UIMessagesLibrary.UISpecificMessages;
    using CommonDtmPresenter.PanelBuilder;
    using CommonDtmShared;
    using CommonParametersManager;
    using CommonParameterTemplates;

    using CommonDtmComponent.CommonDtmParameterManager;
    #endregion

    /// <summary>
    /// Fortis Information Presenter
    /// </summary>
    public class FortisInformationBusinessPresenter : ApmBaseBusinessPresenter
    {
        #region Fortis Information Topology Variables

        /// <summary>
        /// Resolved in InitializePresenter by narrowing the drive parameter-model brick with as, so
        /// it is null when that brick is not a FortisParametersManagerBrick.
        /// UpdateTheConfImageIcons uses it only to list the configurations to enable.
        /// </summary>
        private FortisParametersManagerBrick _fortisParametersManagerBrick;
        private const string LOCATE_HELP_DOCUMENT_PANEL = "HelpDocument";
        /// <summary>
        /// Attribute whose string value is compared, case-sensitively, with "YES" and "NO" to
        /// decide whether the registration status is shown, cleared or left alone on the HMI.
        /// </summary>
        private const string SynchronizedAttributeParametersManagerPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";
        /// <summary>
        /// ChangePANValue joins this with a word index from 0 to 7 and VALUE_PATH, giving paths
        /// such as MDL#DeviceParameters|CFG#RAM|PRM#PAN0|ATB#Value, one for each device-name word.
        /// </summary>
        private string DHCP_DEVICE_NAME_PATH = "PRM#PAN";
        private string VALUE_PATH = "|ATB#Value";
        private const string SHOW_OPTION_BOARD_HELP = "ShowOptionBoardHelp";

        /// <summary>
        /// Backing field of the ParametersManagerBrick property. It is set back to null when a
        /// topology is applied, so the next access to the property looks up the drive brick again.
        /// </summary>
        private ParametersManagerBrick parameterManagerBrick;
        /// <summary>
        /// Port of this domain's system ExtraData parameter model. Every applicative-state and
        /// project-information attribute cached below comes from it, and the logo updates read
        /// their bitmap attributes from it.
        /// </summary>
        private IParametersManagerPort parametersManager;
        /// <summary>
        /// Drive family attribute, read from the system device near the end of InitializePresenter.
        /// While it is null, IsAPMSupported, CheckIfProfisafeAllowedReference and IsShadowDrive
        /// return false, and IsMCEDrive returns true.
        /// </summary>
        private IAttribute deviceFamily;
        private const string FIRMWARE_VERSION_LIST = "FIRMWARE_VERSION_LIST";
        private const string REFERENCES_LIST = "REFERENCES_LIST";
        /// <summary>
        /// Appended to the kernel's domain id to look up the system device brick.
        /// </summary>
        private const string SYSTEM_DEVICE_PATH = "#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice";
        /// <summary>
        /// Prefix that addresses the system device's parameter model. It ends with '|' so that a
        /// model path can follow it directly.
        /// </summary>
        private const string TOPOLOGY_PROVIDER_PATH = "FORTIS#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel|";
        /// <summary>
        /// The unique 4-digit attribute only triggers registration refreshes. The registered code
        /// path supplies the value reported in RegistrationStatusInfo.
        /// </summary>
        private const string Unique4DigitPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#Unique4Dig";
        private const string RegisteredUnique4DigitPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#RegisteredUnique4Dig";
        /// <summary>
        /// Current Drive Path
        /// </summary>
        private const string PATH_CURRENT_DRIVE_IDENTIFICATION = TOPOLOGY_PROVIDER_PATH + "MDL#Topology|CFG#Drive_Current|PRM#Drive_Identification|";
        /// <summary>
        /// Last device name received through the DEVICE_NAME_PATH link. It is null when the linked
        /// value was not a string.
        /// </summary>
        private string m_DeviceName;
        /// <summary>
        /// DTM version attribute of the ExtraData model, overwritten by the SetDTMVersion action.
        /// </summary>
        private IAttribute dtmVersion;
        /// <summary>
        /// Device status attribute. Its text must name a DeviceStatusDrive member, because
        /// GetAPMRegistrationInfo parses it with Enum.Parse.
        /// </summary>
        private IAttribute deviceStatusAttribute;
        private IAttribute unique4digitAttribute;
        private IAttribute RegisteredUnique4DigitAttribute;

        /// <summary>
        /// Synchronized attribute
        /// </summary>
        public IAttribute syncAttribute;

        /// <summary>
        /// DeviceStatus Attribute Path
        /// </summary>
        private const string DeviceStatusPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#DeviceStatusPanelBuilder";
        /// <summary>
        /// The drive identification paths below are linked to HMI keys in
        /// LinkInformationTopologyInterface. Each one resolves to one ATB# attribute under
        /// PATH_CURRENT_DRIVE_IDENTIFICATION.
        /// </summary>
        private const string SUPPLY_VOLTAGE_PATH = PATH_CURRENT_DRIVE_IDENTIFICATION + "ATB#Drive_Supply Voltage";
        private const string NOMINAL_POWER_PATH = PATH_CURRENT_DRIVE_IDENTIFICATION + "ATB#Drive_Nominal Power";
        private const string NOMINAL_CURRENT_PATH = PATH_CURRENT_DRIVE_IDENTIFICATION + "ATB#Drive_Nominal Current";
        private const string REFERENCE_PATH = PATH_CURRENT_DRIVE_IDENTIFICATION + "ATB#Drive_Reference";
        private const string FIRMWARE_VERSION_PATH = PATH_CURRENT_DRIVE_IDENTIFICATION + "ATB#Drive_Firmware Version";
        private const string HWTYPE_PATH = PATH_CURRENT_DRIVE_IDENTIFICATION + "ATB#Drive_HardwareType";
        private const string PRODUCT_SERIALNUMBER_PATH = PATH_CURRENT_DRIVE_IDENTIFICATION + "ATB#Drive_Product serial number";
        private const string APM_PANEL_SERIALNUMBER_PATH = PATH_CURRENT_DRIVE_IDENTIFICATION + "ATB#Drive_APM Panel Serial Number";
        private const string VENDORNAME_PATH = PATH_CURRENT_DRIVE_IDENTIFICATION + "ATB#Drive_VendorName";
        private const string FIELDBUS_PATH = PATH_CURRENT_DRIVE_IDENTIFICATION + "ATB#Drive_Fieldbus";
        private const string FIELDBUS_ADDRESS_PATH = PATH_CURRENT_DRIVE_IDENTIFICATION + "ATB#Drive_FieldbusAddress";
        /// <summary>
        /// This attribute is linked under the HMI key REFERENCE_PATH instead of the REFERENCE_PATH
        /// attribute, so the panel shows the displayed reference. InitializePresenter seeds it from
        /// the real reference when it is empty.
        /// </summary>
        private const string DISPLAYED_REFERENCE_PATH = PATH_CURRENT_DRIVE_IDENTIFICATION + "ATB#Drive_Displayed Reference";
        /// <summary>
        /// Embedded CommModule value path
        /// </summary>
        private const string EMBEDDED_COMM_FIELDBUS_PATH = PATH_CURRENT_DRIVE_IDENTIFICATION + "ATB#Drive_Embedded Card Fieldbus";
        private const string EMBEDDED_COMM_FIELDBUS_ADDRESS_PATH = PATH_CURRENT_DRIVE_IDENTIFICATION + "ATB#Drive_Embedded Card Fieldbus Address";
        /// <summary>
        /// Relative path, read from the system device's own parameters manager, so unlike the
        /// identification paths above it carries no provider prefix.
        /// </summary>
        private const string DRIVE_FAMILY_PATH = "MDL#Topology|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_Family";
        private const string OB1_FIELDBUS_PATH = PATH_CURRENT_DRIVE_IDENTIFICATION + "ATB#Drive_Option Board 1 Fieldbus";
        private const string OB1_FIELDBUS_ADDRESS_PATH = PATH_CURRENT_DRIVE_IDENTIFICATION + "ATB#Drive_Option Board 1 Fieldbus Address";
        private const string OB2_FIELDBUS_PATH = PATH_CURRENT_DRIVE_IDENTIFICATION + "ATB#Drive_Option Board 2 Fieldbus";
        private const string OB2_FIELDBUS_ADDRESS_PATH = PATH_CURRENT_DRIVE_IDENTIFICATION + "ATB#Drive_Option Board 2 Fieldbus Address";
        private const string OB3_FIELDBUS_PATH = PATH_CURRENT_DRIVE_IDENTIFICATION + "ATB#Drive_Option Board 3 Fieldbus";
        private const string OB3_FIELDBUS_ADDRESS_PATH = PATH_CURRENT_DRIVE_IDENTIFICATION + "ATB#Drive_Option Board 3 Fieldbus Address";
        /// <summary>
        /// System device brick, resolved once in InitializePresenter. While it is null, info
        /// requests get no response and the setup that depends on the topology is skipped.
        /// </summary>
        protected SystemDeviceBrick systemDevice;
        /// <summary>
        /// Attribute that ChangeGridColumnHeaderName overwrites with the name of the active
        /// configuration.
        /// </summary>
        private const string ProjectName = "MDL#Environment|CFG#ConfigurationCompare|PRM#MultiConfigDtmGridColumnHeader|ATB#ProjectName";
        /// <summary>
        /// Absolute id of the system ExtraData parameter model. It is a fixed prefix for the device
        /// name and tag links and is also used for the project-name lookup.
        /// </summary>
        private const string EXTRADATAPM_SYSTEM = "FORTIS#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
        private const string COLUMN_NAME_CURRENT_VALUE = "CurrentValue";
        /// <summary>
        /// Functional property name sent to each grid panel, together with a two-string array
        /// holding the column name and the header text.
        /// </summary>
        private const string _SET_COLUMN_HEADER = "SetColumnHeader";
        /// <summary>
        /// Ids of the panels whose CurrentValue column header ChangeGridColumnHeaderName renames
        /// after the active configuration.
        /// </summary>
        private const string DEVICE_GRID_PANEL_ID = "PS3GridPanel";
        private const string DEVICE_MENU_GRID_PANEL_ID = "PS3MenuGridPanel";
        private const string DEVICE_MODIFIED_PANEL_ID = "PS3ModifiedPanel";

        /// <summary>
        /// Com eo Card Grid Panel Ids.
        /// </summary>
        private const string DEVICE_MCE_GRID_PANEL_ID = "PS3MCEGridPanel";
        private const string DEVICE_MCE_MENU_GRID_PANEL_ID = "PS3MCEMenuGridPanel";
        private const string CANOPEN_OPTION_CARD_GRID_PANEL_ID = "CANOpenGridPanel";
        private const string DEVICENET_OPTION_CARD_MENU_PANEL_ID = "DeviceNetMenuPanel";
        private const string POWERLINK_OPTION_CARD_MENU_PANEL_ID = "PowerlinkMenuPanel";
        private const string PROFIBUSDPV_OPTION_CARD_MENU_PANEL_ID = "ProfibusDPV1MenuPanel";
        private const string ETHERCAT_OPTION_CARD_MENU_PANEL_ID = "EtherCATMenuPanel";
        private const string DIGITAL_ENCODER_OPTION_CARD_PANEL_ID = "DigitalEncoderPanel";
        private const string HTL_DIGITAL_ENCODER_OPTION_CARD_PANEL_ID = "HTLDigitalEncoderPanel";

        /// <summary>
        /// static literals of inside device Community.
        /// </summary>
        private const string CTRL_REFERENCE_SELECTED_ITEM_PATH = PATH_CURRENT_DRIVE_IDENTIFICATION + "ATB#Drive_Internal Card 1 Info.Reference";
        private const string CTRL_FIRMWARE_VERSION_SELECTED_ITEM_PATH = PATH_CURRENT_DRIVE_IDENTIFICATION + "ATB#Drive_Internal Card 1 Info.Version";
        private const string CTRL_SERIALNUMBER_SELECTED_ITEM_PATH = PATH_CURRENT_DRIVE_IDENTIFICATION + "ATB#Drive_Internal Card 1 Info.SerialNumber";
        private const string ETHERNET_CARD_FIRMWARE_VERSION_SELECTED_ITEM_PATH = PATH_CURRENT_DRIVE_IDENTIFICATION + "ATB#Drive_Internal Card 6 Info.Version";
        private const string ETHERNET_CARD_SERIALNUMBER_SELECTED_ITEM_PATH = PATH_CURRENT_DRIVE_IDENTIFICATION + "ATB#Drive_Internal Card 6 Info.SerialNumber";
        private const string PWR_REFERENCE_SELECTED_ITEM_PATH = PATH_CURRENT_DRIVE_IDENTIFICATION + "ATB#Drive_Internal Card 2 Info.Reference";
        private const string PWR_FIRMWARE_VERSION_SELECTED_ITEM_PATH = PATH_CURRENT_DRIVE_IDENTIFICATION + "ATB#Drive_Internal Card 2 Info.Version";
        private const string PWR_SERIALNUMBER_SELECTED_ITEM_PATH = PATH_CURRENT_DRIVE_IDENTIFICATION + "ATB#Drive_Internal Card 2 Info.SerialNumber";


        // OB1
        private const string ATTR_OB1_BASE = TOPOLOGY_PROVIDER_PATH + "MDL#Topology|CFG#OB1_Current|PRM#OB1_Identification|ATB#OB1_";
        /// <summary>
        /// The option board's name, reference and vendor come from the board's own OB1_Current
        /// topology entry. Its version and serial number come from the drive identification's
        /// Option Board 1 Info attributes. OB2 and OB3 follow the same split.
        /// </summary>
        private const string OB1_NAME_SELECTED_ITEM_PATH = TOPOLOGY_PROVIDER_PATH + "MDL#Topology|CFG#OB1_Current|PRM#OB1_Identification|ATB#OB1_Name";
        private const string OB1_REFERENCE_SELECTED_ITEM_PATH = TOPOLOGY_PROVIDER_PATH + "MDL#Topology|CFG#OB1_Current|PRM#OB1_Identification|ATB#OB1_Reference";
        private const string OB1_FIRMWARE_VERSION_SELECTED_ITEM_PATH = PATH_CURRENT_DRIVE_IDENTIFICATION + "ATB#Drive_Option Board 1 Info.Version";
        private const string OB1_SERIALNUMBER_SELECTED_ITEM_PATH = PATH_CURRENT_DRIVE_IDENTIFICATION + "ATB#Drive_Option Board 1 Info.SerialNumber";
        private const string OB1_VENDORNAME_SELECTED_ITEM_PATH = TOPOLOGY_PROVIDER_PATH + "MDL#Topology|CFG#OB1_Current|PRM#OB1_Identification|ATB#OB1_VendorName";

        // OB2
        private const string ATTR_OB2_BASE = TOPOLOGY_PROVIDER_PATH + "MDL#Topology|CFG#OB2_Current|PRM#OB2_Identification|ATB#OB2_";
        private const string OB2_NAME_SELECTED_ITEM_PATH = TOPOLOGY_PROVIDER_PATH + "MDL#Topology|CFG#OB2_Current|PRM#OB2_Identification|ATB#OB2_Name";
        private const string OB2_REFERENCE_SELECTED_ITEM_PATH = TOPOLOGY_PROVIDER_PATH + "MDL#Topology|CFG#OB2_Current|PRM#OB2_Identification|ATB#OB2_Reference";
        private const string OB2_FIRMWARE_VERSION_SELECTED_ITEM_PATH = PATH_CURRENT_DRIVE_IDENTIFICATION + "ATB#Drive_Option Board 2 Info.Version";
        private const string OB2_SERIALNUMBER_SELECTED_ITEM_PATH = PATH_CURRENT_DRIVE_IDENTIFICATION + "ATB#Drive_Option Board 2 Info.SerialNumber";
        private const string OB2_VENDORNAME_SELECTED_ITEM_PATH = TOPOLOGY_PROVIDER_PATH + "MDL#Topology|CFG#OB2_Current|PRM#OB2_Identification|ATB#OB2_VendorName";

        // OB3
        private const string ATTR_OB3_BASE = TOPOLOGY_PROVIDER_PATH + "MDL#Topology|CFG#OB3_Current|PRM#OB3_Identification|ATB#OB3_";
        private const string OB3_NAME_SELECTED_ITEM_PATH = TOPOLOGY_PROVIDER_PATH + "MDL#Topology|CFG#OB3_Current|PRM#OB3_Identification|ATB#OB3_Name";
        private const string OB3_REFERENCE_SELECTED_ITEM_PATH = TOPOLOGY_PROVIDER_PATH + "MDL#Topology|CFG#OB3_Current|PRM#OB3_Identification|ATB#OB3_Reference";
        private const string OB3_FIRMWARE_VERSION_SELECTED_ITEM_PATH = PATH_CURRENT_DRIVE_IDENTIFICATION + "ATB#Drive_Option Board 3 Info.Version";
        private const string OB3_SERIALNUMBER_SELECTED_ITEM_PATH = PATH_CURRENT_DRIVE_IDENTIFICATION + "ATB#Drive_Option Board 3 Info.SerialNumber";
        private const string OB3_VENDORNAME_SELECTED_ITEM_PATH = TOPOLOGY_PROVIDER_PATH + "MDL#Topology|CFG#OB3_Current|PRM#OB3_Identification|ATB#OB3_VendorName";

        // Message to know the Drive Family
        private const string GET_DRIVE_FAMILY = "GET_DRIVE_FAMILY";

        //APM Drive family
        private const string APMSTD = "APMStandard";
        private const string APMLSTD = "APMLStandard";
        private const string APMLH = "APMLowHarmonic";

        private const string MULTIDRIVE = "MultiDrive";

        /// <summary>
        /// To check the visibility status of OB3 Slot.
        /// </summary>
        private IAttribute oB3SlotVisibleAttr;
        private const string OB3SlotVisible_PATH = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#OB3SlotVisible";

        /// <summary>
        /// Families in which the Profisafe safety custom app is not allowed.
        /// </summary>
        private List<string> profisafeSafetyNotAllowedInFamiliesList = new List<string>() { "APMStandard", "APMLStandard", "APMLowHarmonic", "MultiDrive" };
        #endregion Fortis Information Topology Variables

        #region Information Tag Variables
        /// <summary>
        /// PPT#SupportedValues addresses a property of the reference and firmware version
        /// attributes. These links therefore carry the lists of selectable values rather than the
        /// current values.
        /// </summary>
        private const string PROPERTY_DEVICE_REFERENCES_LIST = PATH_CURRENT_DRIVE_IDENTIFICATION + "ATB#Drive_Reference|PPT#SupportedValues";
        private const string PROPERTY_FIRMWARE_VERSION_LIST = PATH_CURRENT_DRIVE_IDENTIFICATION + "ATB#Drive_Firmware Version|PPT#SupportedValues";
        /// <summary>
        /// The enabled path is only checked for presence. InitializePresenter writes false to the
        /// hidden path and true to TopologyCreated.
        /// </summary>
        private const string enabledStateOfDeviceVisualizeButtonAttributePath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#DataVisualization|ATB#enabled";
        /// <summary>
        /// Logo bitmap attributes. For a drive whose family is not Standard, the topology logo is
        /// chosen by family; for a Shadow drive, both logos are replaced.
        /// </summary>
        private const string TopologyBitmapPath = "MDL#LocalizableDatas|CFG#DeviceView.TabsPanel.TopologyPanel|ATB#topologyTabPage.DeviceLogo.bitmapPath";
        private const string IdentificationBitmapPath = "MDL#LocalizableDatas|CFG#DeviceView.IdentificationPanel|ATB#identificationPanel.deviceLogo.bitmapPath";
        private const string visibleStateOfDeviceVisualizeButtonAttributePath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#DataVisualization|ATB#hidden";
        private const string _isTopologyCreated = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#TopologyCreated";
        /// <summary>
        /// The name and tag use absolute ExtraData paths. A change to the linked name also starts
        /// the PAN word update in NotificationLinkedDataHasChanged.
        /// </summary>
        private const string DEVICE_NAME_PATH = EXTRADATAPM_SYSTEM + "|MDL#Environment|CFG#ProjectInformation|ATB#DeviceName";
        private const string DEVICE_TAG_PATH = EXTRADATAPM_SYSTEM + "|MDL#Environment|CFG#ProjectInformation|ATB#DtmTag";
        /// <summary>
        /// Device name attribute of the ExtraData model. After the PAN words are written, it is
        /// rewritten with the name decoded back from those words.
        /// </summary>
        private IAttribute deviceNameAttribute;
        #endregion Information Tag Variables



        #region RefreshAPMStatusInHMI
        /// <summary>
        /// DevStatAttributeValueChanged Event Handler
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="attribute">attribute </param>
        private void DevStatAttributeValueChanged(object sender, IAttribute attribute)
        {
            // Runs for changes to both the device status and the unique 4-digit attribute. Nothing
            // is sent while the device is not synchronized. GetAPMRegistrationInfo also hides the
            // status for families that are not APM, so only a synchronized APM drive updates the
            // HMI here.
            if (syncAttribute != null && syncAttribute.AsString().Equals("YES"))
            {
                // send the notification to hmi
                RegistrationStatusInfo regInfo = GetAPMRegistrationInfo();
                if (regInfo.ShowRegistraionStatus)
                {
                    // The HMI receives the whole RegistrationStatusInfo object as the event value.
                    SendInfoToHMI("SET_REGISTRATION_STATUS", regInfo);
                }
            }
        }

        /// <summary>
        /// Class DtmParameterManagerBrick
        /// </summary>
        private ParametersManagerBrick ParametersManagerBrick
        {
            get
            {
                // Looks up the drive parameter-model brick by domain id. The null-conditional
                // chain yields null when the kernel or its elements provider is missing. A null
                // result is retried on the next access, and systemDevice_TopologyApplied clears
                // the field so the brick of a new topology is found.
                if (this.parameterManagerBrick == null)
                {
                    this.parameterManagerBrick = this.kernel?.ElementsProvider?.GetElement<ParametersManagerBrick>(this.kernel.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel");
                }

                return this.parameterManagerBrick;
            }

            set
            {
                this.parameterManagerBrick = value;
            }
        }
        #endregion

        #region TreatCurrentRequest
        /// <summary>
        /// TreatCurrentRequest Method 
        /// </summary>
        /// <param name="request">request</param>
        /// <returns>UiResponseMessage</returns>
        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            // Stays null for request types that are not handled and for every action except
            // POPULATE_MODEL, so callers must accept a null response.
            UiResponseMessage uiResponseMessage = null;

            // Info requests are answered only once the system device is resolved. Without it, even
            // IsAPM and GET_DRIVE_FAMILY get no response.
            if (request is GetInfoRqst && this.systemDevice != null)
            {
                GetInfoRqst infoRequest = (GetInfoRqst)request;
                GetInfoRsp getInfoRsp = new GetInfoRsp(this.panelId);
                // An unknown InfoId leaves uiResponseMessage null even though getInfoRsp was
                // built. Each known case computes its bool at request time, so the answer follows
                // the current family and device state.
                switch (infoRequest.InfoId)
                {
                    case "IsPS3FDT":
                        getInfoRsp.Value = this.systemDevice.IsPS3FDT();
                        uiResponseMessage = getInfoRsp;
                        break;
                    case "SEPStatus":
                        getInfoRsp.Value = this.GetSepStatus();
                        uiResponseMessage = getInfoRsp;
                        break;
                    case "IsAPM":
                        getInfoRsp.Value = this.IsAPMSupported();
                        uiResponseMessage = getInfoRsp;
                        break;
                    case GET_DRIVE_FAMILY:
                        getInfoRsp.Value = this.CheckIfProfisafeAllowedReference();
                        uiResponseMessage = getInfoRsp;
                        break;
                }
            }

            if (request is PerformActionRqst)
            {
                PerformActionRqst actionRequest = (PerformActionRqst)request;
                PerformActionRspExt performActionRspExt = new PerformActionRspExt(this.panelId);
                switch (actionRequest.ActionId)
                {
                    case SHOW_OPTION_BOARD_HELP:
                        performActionRspExt.Result = this.ShowOptionBoardHelp(actionRequest.Arguments);
                        break;

                    case "SetDTMVersion":
                        this.SetDTMVersion(actionRequest.Arguments);
                        break;
                    #region RefreshAPMStatusInHMI
                    // Builds the APM information model through PopulateApmModel and returns it as
                    // the action result. This is the only action that sets the response message.
                    case "POPULATE_MODEL":
                        ApmInfoModel apmInfoModel;
                        apmInfoModel = this.PopulateApmModel();
                        performActionRspExt.Result = apmInfoModel;
                        uiResponseMessage = performActionRspExt;
                        break;
                    #endregion
                    // Passes the raw action arguments to UpdateApmSerialNumberAttrib; the method
                    // returns no response for this action.
                    case "UpdateApmSerialNumberAttrib":
                        this.UpdateApmSerialNumberAttrib(actionRequest.Arguments);
                        break;
                }
            }

            return uiResponseMessage;
        }

        #endregion

        /// <summary>
        /// Set the DTM Version
        /// </summary>
        /// <param name="arguments">arguments</param>
        private void SetDTMVersion(object arguments)
        {

            // Switch the DTM Version attribute the new value.
            if (this.dtmVersion != null && arguments != null)
            {
                // Writes the ToString text of whatever object the HMI sent, with this presenter as
                // the change source. A null argument or a missing attribute leaves the version
                // unchanged.
                this.dtmVersion.ChangeFrom(this, arguments.ToString());
            }
        }

        #region RefreshAPMStatusInHMI
        /// <summary>
        /// Obtains required information for RegistrationStatus from parameters manager
        /// </summary>
        /// <returns>RegistrationStatusInfo</returns>
        private RegistrationStatusInfo GetAPMRegistrationInfo()
        {
            // The defaults describe a non-connected drive with the status hidden and no code. They
            // are returned unchanged when either the device status attribute or the synchronized
            // attribute is missing.
            RegistrationStatusInfo info = new RegistrationStatusInfo
            {
                DeviceStatus = DeviceStatusDrive.ST_NONCONNECTED,
                ShowRegistraionStatus = false,
                Unique4DigitCode = string.Empty
            };
            if (this.deviceStatusAttribute != null && this.syncAttribute != null)
            {
                // Visibility depends only on the family: the status is shown only for the three
                // APM families. The synchronized state is checked by the callers.
                info.ShowRegistraionStatus = this.IsAPMSupported();
                if (!string.IsNullOrEmpty(this.deviceStatusAttribute.AsString()))
                {
                    // Enum.Parse matches the attribute text against DeviceStatusDrive and throws
                    // for text that matches no member. An empty status keeps ST_NONCONNECTED.
                    info.DeviceStatus = (DeviceStatusDrive)Enum.Parse(
                        typeof(DeviceStatusDrive),
                        this.deviceStatusAttribute.AsString());
                }

                // Only the registered code is reported. A change to the unique 4-digit attribute
                // only causes this info to be rebuilt.
                if (!string.IsNullOrEmpty(this.RegisteredUnique4DigitAttribute.AsString()))
                {
                    info.Unique4DigitCode = this.RegisteredUnique4DigitAttribute.AsString();
                }
            }

            return info;
        }
        #endregion

        /// <summary>
        /// Core method for APM Status
        /// </summary>
        /// <returns>True/False</returns>
        private bool IsAPMSupported()
        {
            // Exact, case-sensitive match against APMStandard, APMLowHarmonic and APMLStandard.
            // MultiDrive, Standard, any other value or a null family gives false.
            return this.deviceFamily != null
                    && (this.deviceFamily.AsString().Equals(APMSTD)
                        || this.deviceFamily.AsString().Equals(APMLH)
                        || this.deviceFamily.AsString().Equals(APMLSTD));
        }

        /// <summary>
        /// Profisafe safety custom app not allowed in the given reference.
        /// </summary>
        /// <returns>True or False</returns>
        private bool CheckIfProfisafeAllowedReference()
        {
            // True only when the family is known and not in the excluded list. For example,
            // Standard or MCECompact gives true; APMLowHarmonic or MultiDrive gives false; a
            // missing family also gives false.
            return this.deviceFamily != null
                    && !this.profisafeSafetyNotAllowedInFamiliesList.Contains(this.deviceFamily.AsString());
        }

        /// <summary>
        /// Get single entry point status.
        /// </summary>
        /// <returns>True or False</returns>
        private bool GetSepStatus()
        {
            // A new SingleEntryPointInformation is built from the kernel for each request. Without
            // a kernel the status is false.
            if (this.kernel != null)
            {
                SingleEntryPointInformation singleEntryPoint = new SingleEntryPointInformation(this.kernel);
                return singleEntryPoint.DisplaySingleEntryPointInformation();
            }

            return false;
        }

        /// <summary>
        /// Synchronized attribute value changed event handler.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="attribute">Attribute</param>
        private void SyncAttribute_ValueChanged(object sender, IAttribute attribute)
        {
            // if Synchronized == YES
            if (attribute != null && attribute.AsString().Equals("YES"))
            {
                #region RefreshAPMStatusInHMI
                // send the notification to hmi
                RegistrationStatusInfo regInfo = GetAPMRegistrationInfo();
                // As in DevStatAttributeValueChanged, a family that is not APM leaves the status
                // hidden and nothing is sent.
                if (regInfo.ShowRegistraionStatus)
                {
                    SendInfoToHMI("SET_REGISTRATION_STATUS", regInfo);
                }
                #endregion

                // Sent on every switch to YES, whatever the family, so the HMI rechecks the OB3
                // slot visibility once the device is synchronized.
                SendInfoToHMI("VALIDATE_OB3_SLOT_VISIBLE", true);
            }
            else if (attribute != null && attribute.AsString().Equals("NO"))
            {
                // On NO the status is reset to hidden and non-connected for every family, so the
                // HMI clears any status shown while synchronized. Any value other than YES or NO
                // sends nothing.
                RegistrationStatusInfo regInfo = new RegistrationStatusInfo();
                regInfo.ShowRegistraionStatus = false;
                regInfo.DeviceStatus = DeviceStatusDrive.ST_NONCONNECTED;
                SendInfoToHMI("SET_REGISTRATION_STATUS", regInfo);
            }
        }
        /// <summary>
        /// Initialize Presenter Method
        /// </summary>
        /// <param name="id">Component id</param>
        /// <returns>true</returns>
        public override bool InitializePresenter(string id)
        {
            // The base initialization runs before the id is validated, so it also runs for an
            // empty id before the exception is thrown.
            base.InitializePresenter(id);
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentNullException("id", "Panel Id can't be null");
            }

            // Every lookup below goes through the kernel's ElementsProvider, so initialization
            // stops here without a kernel.
            if (this.kernel == null)
            {
                throw new NullReferenceException("kernel can't be null");
            }

            string domainId = this.kernel.DomainId;
            // Resolved as a DtmParameterManagerBrick and then narrowed with as. A brick of another
            // type leaves the field null, and GetExistedConfs is then not called.
            this._fortisParametersManagerBrick = this.kernel.ElementsProvider.GetElement<DtmParameterManagerBrick>(
                    domainId + "#DEV#Drive#DeviceModule.CD.ParameterModel") as FortisParametersManagerBrick;
            this.panelId = id;
            // The system device is looked up only if it is not already set. An element that is not
            // a SystemDeviceBrick leaves it null.
            if (this.systemDevice == null)
            {
                SystemDeviceBrick element = this.kernel.ElementsProvider.GetElement<DeviceBrick>(
                    this.kernel.DomainId + SYSTEM_DEVICE_PATH) as SystemDeviceBrick;
                if (element != null)
                {
                    this.systemDevice = element;
                }
            }

            // Fills the lazy property only when the element exists. Otherwise the getter keeps
            // retrying the lookup on later accesses.
            if (this.kernel.ElementsProvider.ContainsElement(this.kernel.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel"))
            {
                this.ParametersManagerBrick = this.kernel.ElementsProvider.GetElement<ParametersManagerBrick>(
                    this.kernel.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel");
            }

            // The ExtraData model of this domain holds the project information and
            // applicative-state attributes used by the handlers below.
            string systemDevicePMPath = this.kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
            this.parametersManager = this.kernel.ElementsProvider.GetElement<ParametersManagerBrick>(systemDevicePMPath).parameterManagerPort;
            if (this.parametersManager != null)
            {
                this.deviceNameAttribute = this.parametersManager.GetAttribute("MDL#Environment|CFG#ProjectInformation|ATB#DeviceName");
                this.dtmVersion = this.parametersManager.GetAttribute("MDL#Environment|CFG#ProjectInformation|ATB#DTMVersion");
                #region RefreshAPMStatusInHMI

                // The device status and the unique 4-digit code share
                // DevStatAttributeValueChanged, so a change to either one refreshes the
                // registration status.
                this.deviceStatusAttribute = this.parametersManager.GetAttribute(DeviceStatusPath);
                if (this.deviceStatusAttribute != null)
                {
                    this.deviceStatusAttribute.ValueChanged += new IAttributeValueChangedHandler(this.DevStatAttributeValueChanged);
                }

                this.unique4digitAttribute = this.parametersManager.GetAttribute(Unique4DigitPath);
                this.RegisteredUnique4DigitAttribute = this.parametersManager.GetAttribute(RegisteredUnique4DigitPath);
                if (this.unique4digitAttribute != null)
                {
                    this.unique4digitAttribute.ValueChanged += new IAttributeValueChangedHandler(this.DevStatAttributeValueChanged);
                }
                #endregion

                // The handlers subscribed above check this field for null. A change arriving
                // before it is assigned therefore sends nothing.
                this.syncAttribute = this.parametersManager.GetAttribute(SynchronizedAttributeParametersManagerPath);

                if (this.syncAttribute != null)
                {
                    this.syncAttribute.ValueChanged += new IAttributeValueChangedHandler(this.SyncAttribute_ValueChanged);
                }

                this.oB3SlotVisibleAttr = this.parametersManager.GetAttribute(OB3SlotVisible_PATH);
                if (this.oB3SlotVisibleAttr != null)
                {
                    // The current OB3 slot visibility is pushed once right away. After that, the
                    // change handler keeps the HMI up to date.
                    this.SendInfoToHMI("UPDATE_OB3_SLOT_VISIBLE", this.oB3SlotVisibleAttr.AsBoolean());
                    this.oB3SlotVisibleAttr.ValueChanged += new IAttributeValueChangedHandler(this.OB3SlotCVisible_ValueChanged);
                }
            }

            // Only the first sub-device is used: the loop takes one value and breaks. If that
            // sub-device's parameters manager is not an IDtmParametersManagerPort, neither status
            // update is made.
            if (this.systemDevice?.SubDevices.Count > 0)
            {
                IDtmParametersManagerPort dtmParametersManagerPort = null;
                foreach (IDeviceBrick subdevice in this.systemDevice.SubDevices.Values)
                {
                    dtmParametersManagerPort = subdevice.ParametersManager as IDtmParametersManagerPort;
                    break;
                }

                if (dtmParametersManagerPort != null)
                {
                    // The continue-lock-mode update is skipped for PS3 FDT devices. The spare-part
                    // management status is updated for every device that reaches this point.
                    if (!this.systemDevice.IsPS3FDT())
                    {
                        dtmParametersManagerPort.UpdateContinueLockModeStatus();
                    }

                    dtmParametersManagerPort.UpdateServiceSparepartManagementStatus();
                }       
            }

            // All linker keys are registered here, before the setup below that depends on the
            // family. ReleasePresenter unregisters the same keys.
            this.LinkInformationTopologyInterface(true);
            if (this.systemDevice != null && this.systemDevice.ParametersManager != null)
            {
                IAttribute driveReferenceAtt = this.systemDevice.ParametersManager.GetAttribute("MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_Reference");
                IAttribute driveDisplayedtReferenceAtt = this.systemDevice.ParametersManager.GetAttribute("MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_Displayed Reference");
                if (driveReferenceAtt != null && driveDisplayedtReferenceAtt != null)
                {
                    // The displayed reference is seeded from the real reference only when it is
                    // empty, so a value that is already set is kept. The panel's REFERENCE_PATH
                    // link shows this displayed value.
                    if (string.IsNullOrEmpty(driveDisplayedtReferenceAtt.AsString()))
                    {
                        driveDisplayedtReferenceAtt.ChangeFrom(this, driveReferenceAtt.AsString());
                    }
                }

                // The family is read only here. IsAPMSupported, CheckIfProfisafeAllowedReference,
                // IsMCEDrive and IsShadowDrive all depend on it, so the logo selection below must
                // come after this line.
                this.deviceFamily = this.systemDevice.ParametersManager.GetAttribute(DRIVE_FAMILY_PATH);

                IAttribute driveVGPAddressAtt = this.systemDevice.ParametersManager.GetAttribute("MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_VGP");
                IAttribute driveNewVGPAddressAtt = this.systemDevice.ParametersManager.GetAttribute("MDL#Topology|CFG#System_New|CFG#Drive_New|PRM#Drive_Identification|ATB#Drive_VGP");
                IAttribute driveTempVGPAddressAtt = this.systemDevice.ParametersManager.GetAttribute("MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_VGP");

                // All three VGP attributes must exist. When the temp value is not empty and either
                // the current or the new value is empty, the temp value is copied into both. For
                // example, temp 12, current empty and new 7 set both current and new to 12; an
                // empty temp value changes nothing.
                if (driveTempVGPAddressAtt != null && driveNewVGPAddressAtt != null && driveVGPAddressAtt != null)
                {
                    if (!string.IsNullOrEmpty(driveTempVGPAddressAtt.AsString()))
                    {
                        if (string.IsNullOrEmpty(driveVGPAddressAtt.AsString()) || string.IsNullOrEmpty(driveNewVGPAddressAtt.AsString()))
                        {
                            driveVGPAddressAtt.ChangeFrom(this, driveTempVGPAddressAtt.AsString(), true);
                            driveNewVGPAddressAtt.ChangeFrom(this, driveTempVGPAddressAtt.AsString(), true);
                        }
                    }
                }

                IAttribute drivePWVUAddressAtt = this.systemDevice.ParametersManager.GetAttribute("MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_PWVU");
                IAttribute driveNewPWVUAddressAtt = this.systemDevice.ParametersManager.GetAttribute("MDL#Topology|CFG#System_New|CFG#Drive_New|PRM#Drive_Identification|ATB#Drive_PWVU");
                IAttribute driveTempPWVUAddressAtt = this.systemDevice.ParametersManager.GetAttribute("MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_PWVU");

                // The PWVU values follow the same rule as the VGP values: a non-empty temp value
                // fills both current and new whenever either of them is empty.
                if (driveTempPWVUAddressAtt != null && driveNewPWVUAddressAtt != null && drivePWVUAddressAtt != null)
                {
                    if (!string.IsNullOrEmpty(driveTempPWVUAddressAtt.AsString()))
                    {
                        if (string.IsNullOrEmpty(drivePWVUAddressAtt.AsString()) || string.IsNullOrEmpty(driveNewPWVUAddressAtt.AsString()))
                        {
                            drivePWVUAddressAtt.ChangeFrom(this, driveTempPWVUAddressAtt.AsString(), true);
                            driveNewPWVUAddressAtt.ChangeFrom(this, driveTempPWVUAddressAtt.AsString(), true);
                        }
                    }
                }
            }
            #region  information Tag Bitmaps Update

            if (parametersManager != null)
            {
                IAttribute isLinkedFldBusParamInfoCollectionAttribute = parametersManager.GetAttribute(enabledStateOfDeviceVisualizeButtonAttributePath);
                IAttribute isLinkedFieldBusParameterInfoCollectionAttribute = parametersManager.GetAttribute(visibleStateOfDeviceVisualizeButtonAttributePath);
                IAttribute isTopologyAppliedAttribute = parametersManager.GetAttribute(_isTopologyCreated);
                // All three state attributes must exist. The enabled attribute is only tested,
                // while hidden is set to false and TopologyCreated to true.
                if (isLinkedFldBusParamInfoCollectionAttribute != null
                    && isLinkedFieldBusParameterInfoCollectionAttribute != null
                    && isTopologyAppliedAttribute != null)
                {
                    isLinkedFieldBusParameterInfoCollectionAttribute.ChangeFrom(this, false);
                    isTopologyAppliedAttribute.ChangeFrom(this, true);
                }

                // The two logo branches exclude each other. A Shadow drive needs the family
                // Standard, and that family makes IsMCEDrive false.
                if (this.IsMCEDrive() == true)
                {
                    // Fallback logo, used when the family is null or matches none of the branches.
                    // APMStandard and APMLStandard share stdAPM.png, and MCELHD and MultiDrive
                    // share DriveSystems.png.
                    string bitmapPath = "Bitmaps\\ATV9xx\\FORTIS_1.png";
                    IAttribute topologyBitmapPathAttribute = parametersManager.GetAttribute(TopologyBitmapPath);
                    if (topologyBitmapPathAttribute != null)
                    {
                        if (deviceFamily == null)
                        {
                            // No family attribute: the fallback logo is kept.
                        }
                        else if (deviceFamily.AsString().Equals("MCECompact"))
                        {
                            bitmapPath = "Bitmaps\\ATV9xx\\CompactDriveSytems.png";
                        }
                        else if (deviceFamily.AsString().Equals("MCELHD") || deviceFamily.AsString().Equals(MULTIDRIVE))
                        {
                            bitmapPath = "Bitmaps\\ATV9xx\\DriveSystems.png";
                        }
                        else if (deviceFamily.AsString().Equals("FSP"))
                        {
                            bitmapPath = "Bitmaps\\ATV9xx\\FSP.png";
                        }
                        else if (deviceFamily.AsString().Equals(APMSTD))
                        {
                            bitmapPath = "Bitmaps\\ATV9xx\\stdAPM.png";
                        }
                        else if (deviceFamily.AsString().Equals(APMLH))
                        {
                            bitmapPath = "Bitmaps\\ATV9xx\\apmLh.png";
                        }
                        else if (deviceFamily.AsString().Equals(APMLSTD))
                        {
                            bitmapPath = "Bitmaps\\ATV9xx\\stdAPM.png";
                        }

                        // Written on every initialization of a drive that is not Standard, even
                        // when the fallback logo is kept.
                        topologyBitmapPathAttribute.ChangeFrom(this, bitmapPath);
                    }
                }

                if (this.IsShadowDrive() == true)
                {
                    // A Shadow drive gets the same Shadow bitmap on both the topology logo and the
                    // identification logo.
                    this.SetBitmapBasedOnBitmapPath(TopologyBitmapPath);
                    this.SetBitmapBasedOnBitmapPath(IdentificationBitmapPath);
                }

            }
            #endregion

            if (this.systemDevice != null)
            {
                // Icons and headers reflect the active configuration at initialization. On
                // TopologyApplied only the cached drive brick is reset.
                this.UpdateTheConfImageIcons(this.systemDevice);
                this.systemDevice.TopologyApplied += new TopologyApplied(this.systemDevice_TopologyApplied);
            }

            return true;
        }

        /// <summary>
        /// SetBitmapBasedOnBitmapPath.
        /// </summary>
        /// <param name="bitMapPath">Bit Map Path</param>
        private void SetBitmapBasedOnBitmapPath(string bitMapPath)
        {
            // Logo V1.1 displayed in case of Shadow drive.
            string bitmapPath = "Bitmaps\\ATV9xx\\ATV9xx_Shadow.png";
            // Precondition: parametersManager and the attribute at the given path both exist.
            // InitializePresenter calls this method only inside its parametersManager check.
            IAttribute topologyBitmapPathAttribute = parametersManager.GetAttribute(bitMapPath);
            topologyBitmapPathAttribute.ChangeFrom(this, bitmapPath, true);
        }

        /// <summary>
        /// To check if the device is Shadow drive.
        /// </summary>
        /// <returns>True or False</returns>
        private bool IsShadowDrive()
        {
            // A Shadow drive is one whose reference starts with ATV955 and whose family is exactly
            // Standard. For example, an ATV955 reference with family Standard gives true, while
            // the same reference with family MCECompact gives false.
            IAttribute driveReferenceAtt = this.systemDevice?.ParametersManager?.GetAttribute("MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_Reference");
            if (deviceFamily == null || driveReferenceAtt == null)
            {
                return false;
            }

            return driveReferenceAtt.AsString().StartsWith("ATV955") && deviceFamily.AsString().Equals("Standard");
        }

        /// <summary>
        /// To set the ParametersManagerBrick to null, so that it breaks its existing parameter link and links a new parameters manager brick.
        /// </summary>
        private void systemDevice_TopologyApplied()
        {
            // Clearing the cached brick makes the ParametersManagerBrick getter look it up again,
            // so later PAN writes go to the brick of the newly applied topology.
            this.ParametersManagerBrick = null;
        }
        /// <summary>
        /// Releases Presenter Method
        /// </summary>
        /// <returns>true</returns>
        public override bool ReleasePresenter()
        {
            // Reverses InitializePresenter: the same linker keys are unregistered and every
            // handler is removed. Delegates created anew here still unsubscribe, because delegate
            // equality compares target and method.
            this.LinkInformationTopologyInterface(false);

            if (this.systemDevice != null)
            {
                // After release, applying a topology no longer clears this presenter's cached
                // brick.
                this.systemDevice.TopologyApplied -= new TopologyApplied(this.systemDevice_TopologyApplied);
            }

            #region RefreshAPMStatusInHMI
            if (this.deviceStatusAttribute != null)
            {
                this.deviceStatusAttribute.ValueChanged -= new IAttributeValueChangedHandler(this.DevStatAttributeValueChanged);
            }

            if (this.unique4digitAttribute != null)
            {
                this.unique4digitAttribute.ValueChanged -= new IAttributeValueChangedHandler(this.DevStatAttributeValueChanged);
            }
            #endregion

            if (this.syncAttribute != null)
            {
                this.syncAttribute.ValueChanged -= new IAttributeValueChangedHandler(this.SyncAttribute_ValueChanged);
            }

            if (this.oB3SlotVisibleAttr != null)
            {
                this.oB3SlotVisibleAttr.ValueChanged -= new IAttributeValueChangedHandler(this.OB3SlotCVisible_ValueChanged);
            }

            return true;
        }

        /// <summary>
        /// Link InformationTopologyInterface
        /// </summary>
        /// <param name="linkState">linkState</param>
        private void LinkInformationTopologyInterface(bool linkState)
        {
            // Each key string is mapped to the attribute path it watches.
            // NotificationLinkedDataHasChanged switches on these same strings and forwards them to
            // the HMI. The else branch must unregister exactly the same strings.
            if (linkState)
            {
                this.Linker.RegisterLink(REFERENCES_LIST, PROPERTY_DEVICE_REFERENCES_LIST);
                this.Linker.RegisterLink(FIRMWARE_VERSION_LIST, PROPERTY_FIRMWARE_VERSION_LIST);
                this.Linker.RegisterLink("SUPPLY_VOLTAGE_PATH", SUPPLY_VOLTAGE_PATH);
                this.Linker.RegisterLink("NOMINAL_POWER_PATH", NOMINAL_POWER_PATH);
                this.Linker.RegisterLink("NOMINAL_CURRENT_PATH", NOMINAL_CURRENT_PATH);
                this.Linker.RegisterLink("REFERENCE_PATH", DISPLAYED_REFERENCE_PATH);
                this.Linker.RegisterLink("FIRMWARE_VERSION_PATH", FIRMWARE_VERSION_PATH);
                this.Linker.RegisterLink("HWTYPE_PATH", HWTYPE_PATH);
                this.Linker.RegisterLink("PRODUCT_SERIALNUMBER_PATH", PRODUCT_SERIALNUMBER_PATH);
                this.Linker.RegisterLink("VENDORNAME_PATH", VENDORNAME_PATH);
                this.Linker.RegisterLink("FIELDBUS_PATH", FIELDBUS_PATH);
                this.Linker.RegisterLink("FIELDBUS_ADDRESS_PATH", FIELDBUS_ADDRESS_PATH);

                // Com eo Embedded CommModule Paths
                this.Linker.RegisterLink("EMBEDDED_COMM_FIELDBUS_PATH", EMBEDDED_COMM_FIELDBUS_PATH);
                this.Linker.RegisterLink("EMBEDDED_COMM_FIELDBUS_ADDRESS_PATH", EMBEDDED_COMM_FIELDBUS_ADDRESS_PATH);

                // OB1
                this.Linker.RegisterLink("OB1_FIELDBUS_PATH", OB1_FIELDBUS_PATH);
                this.Linker.RegisterLink("OB1_FIELDBUS_ADDRESS_PATH", OB1_FIELDBUS_ADDRESS_PATH);

                // OB2
                this.Linker.RegisterLink("OB2_FIELDBUS_PATH", OB2_FIELDBUS_PATH);
                this.Linker.RegisterLink("OB2_FIELDBUS_ADDRESS_PATH", OB2_FIELDBUS_ADDRESS_PATH);

                // OB3
                this.Linker.RegisterLink("OB3_FIELDBUS_PATH", OB3_FIELDBUS_PATH);
                this.Linker.RegisterLink("OB3_FIELDBUS_ADDRESS_PATH", OB3_FIELDBUS_ADDRESS_PATH);

                //APM
                this.Linker.RegisterLink("APM_PANEL_SERIALNUMBER_PATH", APM_PANEL_SERIALNUMBER_PATH);

                // Com eo option Card
                this.Linker.RegisterLink("CTRL_FIRMWARE_VERSION_SELECTED_ITEM_PATH", CTRL_FIRMWARE_VERSION_SELECTED_ITEM_PATH);
                this.Linker.RegisterLink("CTRL_SERIALNUMBER_SELECTED_ITEM_PATH", CTRL_SERIALNUMBER_SELECTED_ITEM_PATH);
                this.Linker.RegisterLink("CTRL_REFERENCE_SELECTED_ITEM_PATH", CTRL_REFERENCE_SELECTED_ITEM_PATH);

                this.Linker.RegisterLink("ETHERNET_CARD_FIRMWARE_VERSION_SELECTED_ITEM_PATH", ETHERNET_CARD_FIRMWARE_VERSION_SELECTED_ITEM_PATH);
                this.Linker.RegisterLink("ETHERNET_CARD_SERIALNUMBER_SELECTED_ITEM_PATH", ETHERNET_CARD_SERIALNUMBER_SELECTED_ITEM_PATH);

                this.Linker.RegisterLink("PWR_FIRMWARE_VERSION_SELECTED_ITEM_PATH", PWR_FIRMWARE_VERSION_SELECTED_ITEM_PATH);
                this.Linker.RegisterLink("PWR_SERIALNUMBER_SELECTED_ITEM_PATH", PWR_SERIALNUMBER_SELECTED_ITEM_PATH);
                this.Linker.RegisterLink("PWR_REFERENCE_SELECTED_ITEM_PATH", PWR_REFERENCE_SELECTED_ITEM_PATH);

                this.Linker.RegisterLink("OB1_NAME_SELECTED_ITEM_PATH", OB1_NAME_SELECTED_ITEM_PATH);
                this.Linker.RegisterLink("OB1_REFERENCE_SELECTED_ITEM_PATH", OB1_REFERENCE_SELECTED_ITEM_PATH);
                this.Linker.RegisterLink("OB1_FIRMWARE_VERSION_SELECTED_ITEM_PATH", OB1_FIRMWARE_VERSION_SELECTED_ITEM_PATH);
                this.Linker.RegisterLink("OB1_SERIALNUMBER_SELECTED_ITEM_PATH", OB1_SERIALNUMBER_SELECTED_ITEM_PATH);
                this.Linker.RegisterLink("OB1_VENDORNAME_SELECTED_ITEM_PATH", OB1_VENDORNAME_SELECTED_ITEM_PATH);

                this.Linker.RegisterLink("OB2_NAME_SELECTED_ITEM_PATH", OB2_NAME_SELECTED_ITEM_PATH);
                this.Linker.RegisterLink("OB2_REFERENCE_SELECTED_ITEM_PATH", OB2_REFERENCE_SELECTED_ITEM_PATH);
                this.Linker.RegisterLink("OB2_FIRMWARE_VERSION_SELECTED_ITEM_PATH", OB2_FIRMWARE_VERSION_SELECTED_ITEM_PATH);
                this.Linker.RegisterLink("OB2_SERIALNUMBER_SELECTED_ITEM_PATH", OB2_SERIALNUMBER_SELECTED_ITEM_PATH);
                this.Linker.RegisterLink("OB2_VENDORNAME_SELECTED_ITEM_PATH", OB2_VENDORNAME_SELECTED_ITEM_PATH);

                this.Linker.RegisterLink("OB3_NAME_SELECTED_ITEM_PATH", OB3_NAME_SELECTED_ITEM_PATH);
                this.Linker.RegisterLink("OB3_REFERENCE_SELECTED_ITEM_PATH", OB3_REFERENCE_SELECTED_ITEM_PATH);
                this.Linker.RegisterLink("OB3_FIRMWARE_VERSION_SELECTED_ITEM_PATH", OB3_FIRMWARE_VERSION_SELECTED_ITEM_PATH);
                this.Linker.RegisterLink("OB3_SERIALNUMBER_SELECTED_ITEM_PATH", OB3_SERIALNUMBER_SELECTED_ITEM_PATH);
                this.Linker.RegisterLink("OB3_VENDORNAME_SELECTED_ITEM_PATH", OB3_VENDORNAME_SELECTED_ITEM_PATH);

                    // These two links use the ExtraData model rather than the drive identification
                    // prefix. A change to the name link drives the PAN update.
                    this.Linker.RegisterLink("DEVICE_NAME_PATH", DEVICE_NAME_PATH);
                    this.Linker.RegisterLink("DEVICE_TAG_PATH", DEVICE_TAG_PATH);
            }
            else
            {
                // Every key registered in the true branch is unregistered here by the same string,
                // in the same order. A key added above without a matching line here would stay
                // registered after release.
                this.Linker.UnRegisterLink(REFERENCES_LIST);
                this.Linker.UnRegisterLink(FIRMWARE_VERSION_LIST);
                this.Linker.UnRegisterLink("SUPPLY_VOLTAGE_PATH");
                this.Linker.UnRegisterLink("NOMINAL_POWER_PATH");
                this.Linker.UnRegisterLink("NOMINAL_CURRENT_PATH");
                this.Linker.UnRegisterLink("REFERENCE_PATH");
                this.Linker.UnRegisterLink("FIRMWARE_VERSION_PATH");
                this.Linker.UnRegisterLink("HWTYPE_PATH");
                this.Linker.UnRegisterLink("PRODUCT_SERIALNUMBER_PATH");
                this.Linker.UnRegisterLink("VENDORNAME_PATH");
                this.Linker.UnRegisterLink("FIELDBUS_PATH");
                this.Linker.UnRegisterLink("FIELDBUS_ADDRESS_PATH");

                // Com eo Embedded CommModule Paths
                this.Linker.UnRegisterLink("EMBEDDED_COMM_FIELDBUS_PATH");
                this.Linker.UnRegisterLink("EMBEDDED_COMM_FIELDBUS_ADDRESS_PATH");

                // OB1
                this.Linker.UnRegisterLink("OB1_FIELDBUS_PATH");
                this.Linker.UnRegisterLink("OB1_FIELDBUS_ADDRESS_PATH");

                // OB2
                this.Linker.UnRegisterLink("OB2_FIELDBUS_PATH");
                this.Linker.UnRegisterLink("OB2_FIELDBUS_ADDRESS_PATH");

                // OB3
                this.Linker.UnRegisterLink("OB3_FIELDBUS_PATH");
                this.Linker.UnRegisterLink("OB3_FIELDBUS_ADDRESS_PATH");

                //APM
                this.Linker.UnRegisterLink("APM_PANEL_SERIALNUMBER_PATH");

                // Com eo option Card
                this.Linker.UnRegisterLink("CTRL_FIRMWARE_VERSION_SELECTED_ITEM_PATH");
                this.Linker.UnRegisterLink("CTRL_SERIALNUMBER_SELECTED_ITEM_PATH");
                this.Linker.UnRegisterLink("CTRL_REFERENCE_SELECTED_ITEM_PATH");

                this.Linker.UnRegisterLink("ETHERNET_CARD_FIRMWARE_VERSION_SELECTED_ITEM_PATH");
                this.Linker.UnRegisterLink("ETHERNET_CARD_SERIALNUMBER_SELECTED_ITEM_PATH");

                this.Linker.UnRegisterLink("PWR_FIRMWARE_VERSION_SELECTED_ITEM_PATH");
                this.Linker.UnRegisterLink("PWR_SERIALNUMBER_SELECTED_ITEM_PATH");
                this.Linker.UnRegisterLink("PWR_REFERENCE_SELECTED_ITEM_PATH");

                this.Linker.UnRegisterLink("OB1_NAME_SELECTED_ITEM_PATH");
                this.Linker.UnRegisterLink("OB1_REFERENCE_SELECTED_ITEM_PATH");
                this.Linker.UnRegisterLink("OB1_FIRMWARE_VERSION_SELECTED_ITEM_PATH");
                this.Linker.UnRegisterLink("OB1_SERIALNUMBER_SELECTED_ITEM_PATH");
                this.Linker.UnRegisterLink("OB1_VENDORNAME_SELECTED_ITEM_PATH");

                this.Linker.UnRegisterLink("OB2_NAME_SELECTED_ITEM_PATH");
                this.Linker.UnRegisterLink("OB2_REFERENCE_SELECTED_ITEM_PATH");
                this.Linker.UnRegisterLink("OB2_FIRMWARE_VERSION_SELECTED_ITEM_PATH");
                this.Linker.UnRegisterLink("OB2_SERIALNUMBER_SELECTED_ITEM_PATH");
                this.Linker.UnRegisterLink("OB2_VENDORNAME_SELECTED_ITEM_PATH");

                this.Linker.UnRegisterLink("OB3_NAME_SELECTED_ITEM_PATH");
                this.Linker.UnRegisterLink("OB3_REFERENCE_SELECTED_ITEM_PATH");
                this.Linker.UnRegisterLink("OB3_FIRMWARE_VERSION_SELECTED_ITEM_PATH");
                this.Linker.UnRegisterLink("OB3_SERIALNUMBER_SELECTED_ITEM_PATH");
                this.Linker.UnRegisterLink("OB3_VENDORNAME_SELECTED_ITEM_PATH");

                    this.Linker.UnRegisterLink("DEVICE_NAME_PATH");
                    this.Linker.UnRegisterLink("DEVICE_TAG_PATH");
            }
        }

        /// <summary>
        /// Notification_LinkedData HasChanged.
        /// </summary>
        /// <param name="objectId">Object Id</param>
        /// <param name="newValue">New Value</param>
        public override void NotificationLinkedDataHasChanged(object objectId, object newValue)
        {
            // Only string ids are handled; any other objectId is ignored.
            string value = objectId as string;
            if (value != null)
            {
                switch (value)
                {
                    // Every case forwards the id and value unchanged, so the HMI receives the same
                    // key that was registered with the linker.
                    case REFERENCES_LIST:
                        this.SendInfoToHMI(REFERENCES_LIST, newValue);
                        break;
                    case FIRMWARE_VERSION_LIST:
                        this.SendInfoToHMI(FIRMWARE_VERSION_LIST, newValue);
                        break;
                    default:
                        this.SendInfoToHMI(value, newValue);
                        break;
                }
            }

            // The device name is first forwarded to the HMI, then packed into PAN words. A value
            // that is not a string reaches UpdatePANParameters as null.
            if (value != null && value.Equals("DEVICE_NAME_PATH"))
            {
                this.m_DeviceName = newValue as string;
                this.UpdatePANParameters(this.m_DeviceName);
            }
        }

        /// <summary>
        /// Form the EventInfo message and invoke the NotifyHMIEventOccured for having HMI notification for any change.
        /// </summary>
        /// <param name="objectId">object id</param>
        /// <param name="newValue">NewValue</param>
        private void SendInfoToHMI(string objectId, object newValue)
        {
            // Each call sends a single EventInfo tagged with this panel's id. The HMI tells the
            // messages apart by InfoId.
            EventInfo eventInfo = new EventInfo(this.panelId) { InfoId = objectId, Value = newValue };
            UiEventMessage[] uiEventMessages = new[] { eventInfo };
            this.NotifyHMIEventOccured(uiEventMessages);
        }

        /// <summary>
        /// Enum
        /// </summary>
        private enum ModalResult
        {
            mrCancel = 0,
            mrOk = 1,
            mrNone = 2,
            mrError = 3
        }

        /// <summary>
        /// Is MCE or ATV adapted to Multipump Fan Manager Drive?
        /// </summary>
        /// <returns>True or False</returns>
        private bool IsMCEDrive()
        {
            // Any family other than exactly Standard counts as MCE, including a missing family. So
            // APM, MultiDrive, FSP or unknown families all return true.
            bool returnValue = true;
            if (this.deviceFamily != null && this.deviceFamily.AsString().Equals("Standard"))
            {
                returnValue = false;
            }

            return returnValue;
        }

        /// <summary>
        /// Packs a device name into eight 16-bit words. The name is cut to 16 characters and
        /// ASCII-encoded into a zero-padded 16-byte buffer, and each byte pair becomes one word
        /// with its first byte high. The words go to PAN0 to PAN7 and are then decoded back into
        /// the stored device name.
        /// </summary>
        private void UpdatePANParameters(string deviceName)
        {
            // ASCII encoding yields one byte per character, so truncating to 16 characters keeps
            // the bytes within the 16-byte buffer. For example, a 20-character name keeps only its
            // first 16 characters.
            if (!string.IsNullOrEmpty(deviceName) && deviceName.Length > 16)
            {
                deviceName = deviceName.Substring(0, 16);
            }

            byte[] buf = new byte[16];
            // Encoding.ASCII replaces characters outside ASCII with '?', so each still takes one
            // byte.
            byte[] asciiEncodedArray = Encoding.ASCII.GetBytes(deviceName);
            ushort[] writeArray = new ushort[8];
            asciiEncodedArray.CopyTo(buf, 0);
            int j = 0;
            for (int i = 0; i < 8; i++)
            {
                byte[] abc = new byte[2];
                // k runs 1 then 0, so abc[1] gets buf[j] and abc[0] gets buf[j+1]. On a
                // little-endian machine, ToUInt16 then puts the first byte in the high half. For
                // example, "AB" (0x41, 0x42) becomes 0x4142 = 16706.
                for (int k = 1; k >= 0; k--)
                {
                    abc[k] = buf[j];
                    j++;
                }

                ushort panId = BitConverter.ToUInt16(abc, 0);
                // Word i goes to PAN parameter i, and the zero padding gives zero words. For
                // example, "ABC" yields 0x4142, 0x4300 and six zeros.
                this.ChangePANValue(panId, i);
                writeArray[i] = panId;
            }

            // The words are decoded back into text so that the model holds what was written, such
            // as the truncated 16-character name.
            this.UpdateDeviceNameInEnvironmentModel(this.GetUintToString(writeArray));
        }

        private void UpdateDeviceNameInEnvironmentModel(string deviceName)
        {
            // Requires deviceNameAttribute, which InitializePresenter fetched from the ExtraData
            // model.
            this.deviceNameAttribute.ChangeFrom(this, deviceName, true);
        }

        private void ChangePANValue(ushort panId, int paramIndex)
        {
            // Builds a path such as MDL#DeviceParameters|CFG#RAM|PRM#PAN3|ATB#Value for index 3.
            // If the brick or element is missing, or the element is not an IAttribute, this word
            // is not written.
            var parameter = this.ParametersManagerBrick?.GetElement("MDL#DeviceParameters|CFG#RAM|" + this.DHCP_DEVICE_NAME_PATH + paramIndex + this.VALUE_PATH) as IAttribute;
            // The word is written as its decimal string, for example 16706 for 0x4142.
            parameter?.ChangeFromString(this, panId.ToString(), true);
        }

        /// <summary>
        /// Reverses the packing. Each word is cast to short for GetBytes, the little-endian bytes
        /// are reversed into high-then-low order, and zero bytes are dropped. For 0x4142, 0x4300
        /// and six zeros this gives the bytes 0x41 0x42 0x43, which decode to "ABC".
        /// </summary>
        private string GetUintToString(ushort[] nameArray)
        {
            List<byte> list = new List<byte>();
            for (var i = 0; i < nameArray.Length; i++)
            {
                var bytes = BitConverter.GetBytes((short)nameArray[i]);
                Array.Reverse(bytes);
                if (bytes != null)
                {
                    // Zero bytes are padding, so dropping them removes the trailing fill. The cast
                    // to short keeps the same bit pattern, so words above 0x7FFF decode the same
                    // way.
                    if (bytes[0] != (byte)0)
                    {
                        list.Add(bytes[0]);
                    }

                    if (bytes[1] != (byte)0)
                    {
                        list.Add(bytes[1]);
                    }
                }
            }

            return Encoding.ASCII.GetString(list.ToArray());
        }

        /// <summary>
        /// Populate the Subdevice Community with currently active multi drive configuration details.
        /// </summary>
        /// <param name="systemDeviceBrick">System device</param>
        private void UpdateTheConfImageIcons(SystemDeviceBrick systemDeviceBrick)
        {
            // Only the first sub-device is taken. If it is not a DeviceBrick, driveSubdevice stays
            // null and every icon, header and tooltip update is skipped.
            DeviceBrick driveSubdevice = null;
            foreach (var subDevice in systemDeviceBrick.SubDevices.Values)
            {
                driveSubdevice = subDevice as DeviceBrick;
                break;
            }


            if (driveSubdevice != null)
            {
                // Logic to update images depends in Multi Configuration State and Active Conf.No.
                var deviceConfigStateParameters = driveSubdevice.ParametersManager.GetModel("DeviceParameters").GetConfiguration("DeviceConfigStateManagement").GetParameter("DeviceConfigStatePrm") as DeviceConfigStateParameters;

                // Defaults used when the drive has no DeviceConfigStateParameters: configuration 1
                // is active, the multi-configuration state is 1, and the names are the generic
                // Conf0 to Conf3.
                string multiState = "1";
                string activeConfNb = "1";
                string conf0Name = "Conf0";
                string conf1Name = "Conf1";
                string conf2Name = "Conf2";
                string conf3Name = "Conf3";

                if (deviceConfigStateParameters != null)
                {
                    // Both values are compared as strings later: the active number against "1" to
                    // "4", and the state against "2" and "3".
                    multiState = deviceConfigStateParameters.MultiConfState.ToString();
                    activeConfNb = deviceConfigStateParameters.ActiveConfNb.ToString();

                    // Each user-defined name falls back to its generic name when null or empty, so
                    // headers and tooltips always get some text.
                    conf0Name = deviceConfigStateParameters.GetAttributeValue("Conf0Name");
                    if (string.IsNullOrEmpty(conf0Name))
                    {
                        conf0Name = "Conf0";
                    }

                    conf1Name = deviceConfigStateParameters.GetAttributeValue("Conf1Name");
                    if (string.IsNullOrEmpty(conf1Name))
                    {
                        conf1Name = "Conf1";
                    }

                    conf2Name = deviceConfigStateParameters.GetAttributeValue("Conf2Name");
                    if (string.IsNullOrEmpty(conf2Name))
                    {
                        conf2Name = "Conf2";
                    }

                    conf3Name = deviceConfigStateParameters.GetAttributeValue("Conf3Name");
                    if (string.IsNullOrEmpty(conf3Name))
                    {
                        conf3Name = "Conf3";
                    }
                }

                // Declared once for the whole switch; only one case runs, so it is still null when
                // that case starts.
                ParametersManager.Valorizations.Attributes.IAttribute bitmapAtt = null;

                // Path of the multi config function parameter manager.
                string functionModule = "#FunctionModule#FunctionModule.CD.ParameterModel";

                // Path for Config0 Icon.
                string config0ActiveSwitchLogo = "MDL#DEV#DriveFunctions|CFG#DEV#DriveFunctions|CFG#DriveV1Functions|CFG#MultiConfigService|CFG#ActiveSwitching|CFG#Config0Service|PRM#Icon|ATB#path";
                string config0ActiveSwitchLogoValue = "Bitmaps\\ATV9xx\\Conf0_Green.png";

                // Path for Config1 Icon.
                string config1ActiveSwitchLogo = "MDL#DEV#DriveFunctions|CFG#DEV#DriveFunctions|CFG#DriveV1Functions|CFG#MultiConfigService|CFG#ActiveSwitching|CFG#Config1Service|PRM#Icon|ATB#path";
                string config1ActiveSwitchLogoValue = "Bitmaps\\ATV9xx\\Conf1_Green.png";

                // Path for Config2 Icon.
                string config2ActiveSwitchLogoValue = "Bitmaps\\ATV9xx\\Conf2_Green.png";
                string config2ActiveSwitchLogo = "MDL#DEV#DriveFunctions|CFG#DEV#DriveFunctions|CFG#DriveV1Functions|CFG#MultiConfigService|CFG#ActiveSwitching|CFG#Config2Service|PRM#Icon|ATB#path";

                // Path for Config3 Icon.
                string config3ActiveSwitchLogo = "MDL#DEV#DriveFunctions|CFG#DEV#DriveFunctions|CFG#DriveV1Functions|CFG#MultiConfigService|CFG#ActiveSwitching|CFG#Config3Service|PRM#Icon|ATB#path";
                string config3ActiveSwitchLogoValue = "Bitmaps\\ATV9xx\\Conf3_Green.png";

                // The function-module parameter model is looked up under the sub-device's domain,
                // not this kernel's. Nothing below runs without it, including the enabling of
                // services and the tooltips.
                ParametersManagerBrick parameterManagerBrick = this.kernel.ElementsProvider.GetElement<ParametersManagerBrick>(driveSubdevice.Kernel.DomainId + functionModule);
                if (parameterManagerBrick != null)
                {
                    // ActiveConfNb counts from 1 while the services count from 0. Values 1 to 4
                    // select Config0Service to Config3Service, with the matching green icon and
                    // name; any other value is treated like 1. For example, ActiveConfNb 3 sets
                    // Conf2_Green.png and renames the CurrentValue column to the Conf2 name.
                    switch (activeConfNb)
                    {
                        case "1":
                            {
                                // The icon is written only if the element is an IAttribute.
                                // Otherwise bitmapAtt stays null and only the column header
                                // changes.
                                if (parameterManagerBrick.GetElement(config0ActiveSwitchLogo) is IAttribute element)
                                {
                                    bitmapAtt = element;
                                }

                                if (bitmapAtt != null)
                                {
                                    bitmapAtt.ChangeFrom(this, config0ActiveSwitchLogoValue, true);
                                }

                                this.ChangeGridColumnHeaderName(COLUMN_NAME_CURRENT_VALUE, conf0Name);
                            }

                            break;
                        case "2":
                            {
                                if (parameterManagerBrick.GetElement(config1ActiveSwitchLogo) is IAttribute element)
                                {
                                    bitmapAtt = element;
                                }

                                if (bitmapAtt != null)
                                {
                                    bitmapAtt.ChangeFrom(this, config1ActiveSwitchLogoValue, true);
                                }

                                this.ChangeGridColumnHeaderName(COLUMN_NAME_CURRENT_VALUE, conf1Name);
                            }

                            break;
                        case "3":
                            {
                                if (parameterManagerBrick.GetElement(config2ActiveSwitchLogo) is IAttribute element)
                                {
                                    bitmapAtt = element;
                                }

                                if (bitmapAtt != null)
                                {
                                    bitmapAtt.ChangeFrom(this, config2ActiveSwitchLogoValue, true);
                                }

                                this.ChangeGridColumnHeaderName(COLUMN_NAME_CURRENT_VALUE, conf2Name);
                            }

                            break;

                        case "4":
                            {
                                if (parameterManagerBrick.GetElement(config3ActiveSwitchLogo) is IAttribute element)
                                {
                                    bitmapAtt = element;
                                }

                                if (bitmapAtt != null)
                                {
                                    bitmapAtt.ChangeFrom(this, config3ActiveSwitchLogoValue, true);
                                }

                                this.ChangeGridColumnHeaderName(COLUMN_NAME_CURRENT_VALUE, conf3Name);
                            }

                            break;

                        default:
                            {
                                if (parameterManagerBrick.GetElement(config0ActiveSwitchLogo) is IAttribute element)
                                {
                                    bitmapAtt = element;
                                }

                                if (bitmapAtt != null)
                                {
                                    bitmapAtt.ChangeFrom(this, config0ActiveSwitchLogoValue, true);
                                }

                                this.ChangeGridColumnHeaderName(COLUMN_NAME_CURRENT_VALUE, conf0Name);
                            }

                            break;
                    }

                    if (multiState == "2" || multiState == "3") // Active Switching, Active Weigthing
                    {
                        // In these two states, the configuration services are disabled while the
                        // device is synchronized. Otherwise the services are enabled for the
                        // configurations that exist.
                        if (this.syncAttribute != null && this.syncAttribute.AsString() == "YES")
                        {
                            driveSubdevice.FunctionManager?.DisableFunctions("Config0Service", "Config1Service", "Config2Service", "Config3Service");
                        }
                        else
                        {
                            // Without the Fortis brick, existingConfs is null and EnableFunctions
                            // receives null. A null FunctionManager leaves the services unchanged.
                            List<string> existingConfs = this._fortisParametersManagerBrick?.GetExistedConfs();
                            driveSubdevice.FunctionManager?.EnableFunctions(existingConfs?.ToArray());
                        }
                    }
                    else
                    {
                        // Any other multi-configuration state, including the default 1, disables
                        // all four configuration services.
                        driveSubdevice.FunctionManager?.DisableFunctions("Config0Service", "Config1Service", "Config2Service", "Config3Service");
                    }

                    // Tooltip for the Multi Config.
                    this.UpdateToolTipForTheMultiConfiguration(driveSubdevice, conf0Name, conf1Name, conf2Name, conf3Name);
                }
            }
        }

        /// <summary>
        /// Update the tooltip for the multi config active switching button.
        /// </summary>
        /// <param name="deviceBrick">Device Brick</param>
        /// <param name="conf0Name">Config0 name.</param>
        /// <param name="conf1Name">Config1 name</param>
        /// <param name="conf2Name">Config2 name</param>
        /// <param name="conf3Name">Config3 name</param>
        private void UpdateToolTipForTheMultiConfiguration(DeviceBrick deviceBrick, string conf0Name, string conf1Name, string conf2Name, string conf3Name)
        {
            string functionModule = "#FunctionModule#FunctionModule.CD.ParameterModel";
            string config0ActiveSwitchTooltip = "MDL#DEV#DriveFunctions|CFG#DEV#DriveFunctions|CFG#DriveV1Functions|CFG#MultiConfigService|CFG#ActiveSwitching|CFG#Config0Service|ATB#labelId";
            string config1ActiveSwitchTooltip = "MDL#DEV#DriveFunctions|CFG#DEV#DriveFunctions|CFG#DriveV1Functions|CFG#MultiConfigService|CFG#ActiveSwitching|CFG#Config1Service|ATB#labelId";
            string config2ActiveSwitchTooltip = "MDL#DEV#DriveFunctions|CFG#DEV#DriveFunctions|CFG#DriveV1Functions|CFG#MultiConfigService|CFG#ActiveSwitching|CFG#Config2Service|ATB#labelId";
            string config3ActiveSwitchTooltip = "MDL#DEV#DriveFunctions|CFG#DEV#DriveFunctions|CFG#DriveV1Functions|CFG#MultiConfigService|CFG#ActiveSwitching|CFG#Config3Service|ATB#labelId";
            // The tooltip label ids of all four configuration services are overwritten with the
            // names, whatever configuration is active. An element that is missing or not an
            // IAttribute is skipped.
            ParametersManagerBrick parameterManagerBrick = this.kernel.ElementsProvider.GetElement<ParametersManagerBrick>(deviceBrick.Kernel.DomainId + functionModule);
            if (parameterManagerBrick != null)
            {
                if (parameterManagerBrick.GetElement(config0ActiveSwitchTooltip) is IAttribute labelIdAttribute0 && labelIdAttribute0 != null)
                {
                    labelIdAttribute0.ChangeFrom(this, conf0Name, true);
                }

                if (parameterManagerBrick.GetElement(config1ActiveSwitchTooltip) is IAttribute labelIdAttribute1 && labelIdAttribute1 != null)
                {
                    labelIdAttribute1.ChangeFrom(this, conf1Name, true);
                }

                if (parameterManagerBrick.GetElement(config2ActiveSwitchTooltip) is IAttribute labelIdAttribute2 && labelIdAttribute2 != null)
                {
                    labelIdAttribute2.ChangeFrom(this, conf2Name, true);
                }

                if (parameterManagerBrick.GetElement(config3ActiveSwitchTooltip) is IAttribute labelIdAttribute3 && labelIdAttribute3 != null)
                {
                    labelIdAttribute3.ChangeFrom(this, conf3Name, true);
                }
            }
        }

        /// <summary>
        /// Change the ColumnHeaderName of the Device Grid, Option Card Grid.
        /// </summary>
        /// <param name="columnHeaderName">Column Header Name.</param>
        /// <param name="confName">Configuration Name</param>
        public void ChangeGridColumnHeaderName(string columnHeaderName, string confName)
        {
            // Each of the eleven panels gets the same pair of column name and header text. This
            // part is skipped when there is no system device.
            if (this.systemDevice != null)
            {
                this.systemDevice.guiManager.SetFunctionalProperty(DEVICE_GRID_PANEL_ID, _SET_COLUMN_HEADER, new string[] { columnHeaderName, confName });
                this.systemDevice.guiManager.SetFunctionalProperty(DEVICE_MODIFIED_PANEL_ID, _SET_COLUMN_HEADER, new string[] { columnHeaderName, confName });
                this.systemDevice.guiManager.SetFunctionalProperty(DEVICE_MCE_GRID_PANEL_ID, _SET_COLUMN_HEADER, new string[] { columnHeaderName, confName });
                this.systemDevice.guiManager.SetFunctionalProperty(DEVICE_MCE_MENU_GRID_PANEL_ID, _SET_COLUMN_HEADER, new string[] { columnHeaderName, confName });
                this.systemDevice.guiManager.SetFunctionalProperty(CANOPEN_OPTION_CARD_GRID_PANEL_ID, _SET_COLUMN_HEADER, new string[] { columnHeaderName, confName });
                this.systemDevice.guiManager.SetFunctionalProperty(DEVICENET_OPTION_CARD_MENU_PANEL_ID, _SET_COLUMN_HEADER, new string[] { columnHeaderName, confName });
                this.systemDevice.guiManager.SetFunctionalProperty(POWERLINK_OPTION_CARD_MENU_PANEL_ID, _SET_COLUMN_HEADER, new string[] { columnHeaderName, confName });
                this.systemDevice.guiManager.SetFunctionalProperty(PROFIBUSDPV_OPTION_CARD_MENU_PANEL_ID, _SET_COLUMN_HEADER, new string[] { columnHeaderName, confName });
                this.systemDevice.guiManager.SetFunctionalProperty(ETHERCAT_OPTION_CARD_MENU_PANEL_ID, _SET_COLUMN_HEADER, new string[] { columnHeaderName, confName });
                this.systemDevice.guiManager.SetFunctionalProperty(DIGITAL_ENCODER_OPTION_CARD_PANEL_ID, _SET_COLUMN_HEADER, new string[] { columnHeaderName, confName });
                this.systemDevice.guiManager.SetFunctionalProperty(HTL_DIGITAL_ENCODER_OPTION_CARD_PANEL_ID, _SET_COLUMN_HEADER, new string[] { columnHeaderName, confName });
            }

            // Looked up by the fixed FORTIS ExtraData id. The project name attribute gets the
            // configuration name even when the system device is null.
            ParametersManagerBrick parameterManagerBrick = this.kernel.ElementsProvider.GetElement<ParametersManagerBrick>(EXTRADATAPM_SYSTEM);
            {
                if (parameterManagerBrick != null)
                {
                    if (parameterManagerBrick.GetElement(ProjectName) is IAttribute projectNameAttribute && projectNameAttribute != null)
                    {
                        projectNameAttribute.ChangeFrom(this, confName, true);
                    }
                }
            }
        }
        
        private object[] ShowOptionBoardHelp(object arguments)
        {
            // The user-functions brick is addressed by a fixed FORTIS id rather than the kernel's
            // domain id.
            FunctionsManagerBrick brick = this.kernel.ElementsProvider.GetElement<FunctionsManagerBrick>("FORTIS#FunctionModule#FunctionModule.DD.UserFunctions");
            if (brick != null)
            {
            // The arguments are wrapped in a one-element array for the HelpDocument dialog. The
            // first result is returned only if it is an object array; otherwise the method returns
            // null, as it also does when the brick or the results are missing.
            object[] displayResults = brick.DisplayComplexDialogBox(LOCATE_HELP_DOCUMENT_PANEL, new object[] { arguments });
            if (displayResults != null && displayResults.Length >= 1)
            {
                return displayResults[0] as object[];
            }
            }

            return null;
        }

        /// <summary>
        /// OB3SlotCVisible_ValueChanged
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="attribute">attribute</param>
        private void OB3SlotCVisible_ValueChanged(object sender, IAttribute attribute)
        {
            if (attribute != null)
            {
                // Each visibility change is forwarded as a bool, in the same message that
                // InitializePresenter sends with the initial value.
                this.SendInfoToHMI("UPDATE_OB3_SLOT_VISIBLE", attribute.AsBoolean());
            }
        }
    }
}
