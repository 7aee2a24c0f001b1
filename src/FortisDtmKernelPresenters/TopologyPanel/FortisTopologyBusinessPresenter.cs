/*
 * Drives a topology selection panel for a drive device, translating string-keyed HMI requests into
 * reads and writes on parameter-model attributes. InitializePresenter must run first: it resolves
 * the environment and topology parameter managers and the function manager, pushes option-board
 * choices to the HMI and records the OK-button and firmware-threshold state. SetInfoIdValue and
 * GetInfoIdValue dispatch on request ids to private helpers, some of which open confirmation
 * dialogs and reset module-loaded flags on the system device. The cached attribute fields are
 * shared by the methods that write a selection into the model and read it back. ReleasePresenter
 * detaches the protocol handler and deletes any file extracted from a zipped data folder.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using KernelInterfaces;
using KernelInterfaces.Techno;
using UIMessagesLibrary;
using UIMessagesLibrary.UISpecificMessages;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;
using RENLAVO.SysDev.Architecture;
using RENLAVO.FM.Architecture;
using FortisDtmKernelPresenters.Helpers;

namespace FortisDtmKernelPresenters.TopologyPanel
{
    /// <summary>
    /// Extends the generic topology business presenter with device-specific request ids; any id not
    /// handled in the two switch statements is passed on to the base class.
    /// </summary>
    public class FortisTopologyBusinessPresenter : GUIDeviceLibrary.TopologyPanel2.TopologyBusinessPresenter
    {
        #region Constants

        /// <summary>
        /// Element id of the parameter manager that holds the topology model; read through the
        /// kernel's elements provider and kept in topologyPM.
        /// </summary>
        private const string TOPOLOGY_PROVIDER_PATH = "FORTIS#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel";
        /// <summary>
        /// Element id of the functions brick used to open the confirmation dialogs.
        /// </summary>
        private const string FUNCTION_BRICK_PATH = "FORTIS#FunctionModule#FunctionModule.DD.UserFunctions";
        /// <summary>
        /// Element id of the extra-data parameter manager kept in environmentPM; the Environment
        /// paths below are looked up in it.
        /// </summary>
        private const string EXTRADATA_PARAMETERMODEL_PATH = "FORTIS#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";

        /// <summary>
        /// Relative data path, turned into an absolute path by the kernel in
        /// LoadReferenceInforamtion and sent to the HMI.
        /// </summary>
        private const string _ReferenceFilterConfigurationFilePath = "data\\TopologyFiles\\ReferenceFilterConfiguration";
        /// <summary>
        /// Environment attribute that carries the topology OK button state; it is written false at
        /// initialization and then follows SetTopologyOkButtonState.
        /// </summary>
        private const string _topology_btn_Ok_State = "MDL#Environment|CFG#ApplicativeStates|PRM#Topology_OK_Button_State|ATB#value";
        /// <summary>
        /// Environment attribute whose first two bytes give the firmware threshold stored in
        /// _supportedFromFirmwareVersion.
        /// </summary>
        private const string _slot_CValidator = "MDL#Environment|CFG#ApplicativeStates|ATB#SlotCValidator";
        /// <summary>
        /// Suffix appended to kernel.DomainId to build the element id of the device module
        /// parameter manager used by UpdateValueInModel.
        /// </summary>
        private const string deviceModuleElementId = "#DEV#Drive#DeviceModule.CD.ParameterModel";

        /// <summary>
        /// Resolved once in InitializePresenter and written only by UpdateOB3SlotVisible; when it
        /// stays null, OB3 visibility requests change nothing.
        /// </summary>
        private ParametersManager.Valorizations.Attributes.IAttribute oB3SlotVisibleAttr = null;
        private const string OB3_Slot_Visible_PATH = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#OB3SlotVisible";

        #region UI Requests
        
        /// <summary>
        /// Request ids below are the infoId strings the HMI sends; each one must match a case label
        /// in SetInfoIdValue or GetInfoIdValue, otherwise the base presenter handles it.
        /// </summary>
        private const string UPDATE_OB3_SLOT_VISIBLE = "OB3_Slot_Visible";
        private const string UPDATE_VALUE_TO_MODEL = "updateValueToModel";
        private const string OPTION_BOARD_SELECTION = "OPTION_BOARD_SELECTION";
        private const string REFERENCE_FILTERING_CONTENT = "referenceFilteringContent";
        private const string CREATE_TOPOLOGY_BTN_MANAGEMENT = "createTopologyButtonManagement"; 
        private const string GET_PREVIOUS_SELECTION = "GET_PREVIOUS_SELECTION";
        private const string PARTIAL_FACTORY_SETTINGS_MSG = "PARTIAL_FACTORY_SETTINGS_MSG";
        private const string DOWNGRADE_TOPOLOGY_MSG = "DOWNGRADE_TOPOLOGY_MSG";
        private const string UPGRADE_TOPOLOGY_MSG = "UPGRADE_TOPOLOGY_MSG";
        private const string GET_DTM_TAG = "GET_DTM_TAG";
        private const string GET_DEVICE_NAME = "GET_DEVICE_NAME";
        
        /// <summary>
        /// InfoIds of the events that carry the supported option-board values for each slot combo
        /// box, sent from GetOptionBoardSupportedValues.
        /// </summary>
        private const string COMBO_OPTION_BOARD1 = "comboBoxOptionBoard1";
        private const string COMBO_OPTION_BOARD2 = "comboBoxOptionBoard2";
        private const string COMBO_OPTION_BOARD3 = "comboBoxOptionBoard3";
        private const string GET_PROFISAFEREFERENCE_LIST = "GET_PROFISAFEREFERENCE_LIST";
        private const string SlotCValidationNotRequiredFrom = "SlotCValidationNotRequiredFrom";
        private const string CONTROL_PARAMETERS_STATUS = "CONTROL_PARAMETERS_STATUS";
        #endregion

        #region Reference Selection Related Constants

        /// <summary>
        /// Parameter whose attributes, looked up by the names below, hold the temporary drive
        /// identification being edited.
        /// </summary>
        private const string PATH_TMP_DRIVE_IDENTIFICATION = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification";
        private const string REFERENCE_SELECTED_ITEM_PATH_MODEL = "Drive_Reference";
        private const string FIRMWARE_VERSION_SELECTED_ITEM_PATH_MODEL = "Drive_Firmware Version";
        private const string DRIVE_FAMILY_PATH_MODEL = "Drive_Family";
        private const string DRIVE_IP_PATH_MODEL = "Drive_IP";
        private const string DRIVE_OCCT_PATH_MODEL = "Drive_OCCT";
        private const string DRIVE_SUPPLY_VOLTAGE_PATH_MODEL = "Drive_Supply Voltage";
        private const string DRIVE_NOMINALPOWER_PATH_MODEL = "Drive_Nominal Power";
        private const string DRIVE_NOMINALCURRENT_PATH_MODEL = "Drive_Nominal Current";
        private const string DRIVE_HARDWARETYPE = "Drive_HardwareType";

        private const string ProfinetOld = "Profinet";
        private const string ProfinetV1 = "Profinet (VW3A3627)";
        /// <summary>
        /// Compared case-insensitively with the current protocol value in
        /// CheckForCurrentCommunicationProtocol.
        /// </summary>
        private const string ETHERNET_IP_ID = "6cd80f51-019d-4e60-aeac-b10144943b4b";
        private const string MODBUS_TCP_ID = "59629a41-285f-11db-a98b-0800200c9a66";

        /// <summary>
        /// Format template in which {0} is the slot number; for example slot "2" gives the path
        /// with OB2_Temp, OB2_Identification and OB2_Name.
        /// </summary>
        private const string OPTION_BOARD_ITEMS_PATH = "MDL#Topology|CFG#OB{0}_Temp|PRM#OB{0}_Identification|ATB#OB{0}_Name";
        private const string OPTION_BOARD1_SELECTED_ITEM_PATH = "MDL#Topology|CFG#OB1_Temp|PRM#OB1_Identification|ATB#OB1_Name";
        private const string OPTION_BOARD2_SELECTED_ITEM_PATH = "MDL#Topology|CFG#OB2_Temp|PRM#OB2_Identification|ATB#OB2_Name"; 
        private const string OPTION_BOARD3_SELECTED_ITEM_PATH = "MDL#Topology|CFG#OB3_Temp|PRM#OB3_Identification|ATB#OB3_Name";
        private const string MCE_SELECTED_ITEM_PATH = "MDL#Topology|CFG#MCE_Temp|PRM#MCE_Identification|ATB#MCE_Name";
        private const string OPTION_BOARD_SLOT1 = "1";
        private const string OPTION_BOARD_SLOT2 = "2";
        private const string OPTION_BOARD_SLOT3 = "3";
        /// <summary>
        /// Firmware version that, when it equals the selected version exactly (case-sensitive),
        /// makes UpdateValueToModel set the CAL policy attribute to "YES".
        /// </summary>
        private const string CalNonCalFirmware = "V2.1IEXX";
        
        #endregion Constants

        #region SEP Related Constants
        /// <summary>
        /// Environment attributes read by GetDeviceName and CheckForCurrentCommunicationProtocol,
        /// and watched for protocol changes.
        /// </summary>
        private const string DeviceNamePath = "MDL#Environment|CFG#ProjectInformation|ATB#DeviceName";
        private const string DTM_TAG_PATH = "MDL#Environment|CFG#ProjectInformation|ATB#DtmTag";
        private const string CURRENT_COMM_PROTOCOL = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#CurrentCommProtocol";
        #endregion SEP Related Constants

        #region Topology Related Constants
    
        /// <summary>
        /// IP values used when the model has no IP attribute; GetPreviousSelectionFromModel derives
        /// them from the stored family.
        /// </summary>
        private const string IP2x = "IP2x";
        private const string IP5x = "IP5x";
        private const string STANDARD_FAMILY = "Standard";
        private const string IP55_FAMILY = "IP55";
        #endregion Topology Related Constants        

        #region Model parameter
        /// <summary>
        /// Attributes are cached here and re-resolved by UpdateValueToModel and
        /// GetPreviousSelectionFromModel; attributeDeviceName is the exception and is resolved only
        /// on first need.
        /// </summary>
        private IAttribute attributeFamily;
        private IAttribute attributeIp;
        private IAttribute attributeOcct;
        private IAttribute attributeReference;
        private IAttribute attributeVersion;
        private IAttribute attributeSupplyVoltage;
        private IAttribute attributeNominalPower;
        private IAttribute attributeNominalCurrent;
        private IAttribute attributeOptionBoard1;
        private IAttribute attributeOptionBoard2;
        private IAttribute attributeOptionBoard3;
        private IAttribute attributeMCE;
        private IAttribute attributeDeviceName;
        private IAttribute attributeHardwareType;
        private IAttribute attributeCalSupported;
        #endregion Model parameter

        /// <summary>
        /// First element of the dialog result, compared as a string, that means the user declined.
        /// </summary>
        private const string DIALOG_CANCEL = "0";     
        #endregion Constants

        #region private properties
        /// <summary>
        /// Firmware threshold returned for the SlotCValidationNotRequiredFrom request; for example
        /// a stored value of 25 gives 2.5. It stays 0 when the attribute is missing.
        /// </summary>
        private double _supportedFromFirmwareVersion;
        private IAttribute _topologyBtnState = null;
        private IAttribute currentCommProtocolAttribute;
        private ParametersManager.Architecture.ParametersManagerBrick environmentPM;
        private ParametersManager.Architecture.ParametersManagerBrick topologyPM;
        private FunctionsManagerBrick functionManager;
        /// <summary>
        /// Result of extracting the reference-filter file: index 0 is the extracted path given to
        /// the HMI, index 1 is the name ReleasePresenter deletes.
        /// </summary>
        private string[] tempFileInformation = new string[2];
        private string controlParametersPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ControlParameters";
        #endregion

        /// <summary>
        /// Initialize Presenter
        /// </summary>
        /// <param name="pnlId"></param>
        /// <returns>Presenter Initialized</returns>
        public override bool InitializePresenter(string pnlId)
        {
            // The base class is initialized first so that kernel and the base presenter state are
            // available below.
            bool rc = base.InitializePresenter(pnlId);

            // An empty panel id, or a missing kernel, makes initialization return false without
            // resolving any manager.
            if (!string.IsNullOrEmpty(pnlId))
            {
                this.panelId = pnlId;

                if (kernel != null)
                {
                    environmentPM = kernel.ElementsProvider.GetElement<ParametersManager.Architecture.ParametersManagerBrick>(EXTRADATA_PARAMETERMODEL_PATH);

                    topologyPM = kernel.ElementsProvider.GetElement<ParametersManager.Architecture.ParametersManagerBrick>(TOPOLOGY_PROVIDER_PATH);

                    functionManager = kernel.ElementsProvider.GetElement<RENLAVO.FM.Architecture.FunctionsManagerBrick>(FUNCTION_BRICK_PATH);

                    // Must follow the topologyPM lookup because it reads option-board attributes
                    // from that manager; if topologyPM is null it sends nothing.
                    GetOptionBoardSupportedValues();

                    if (environmentPM != null)
                    {
                        IAttribute attr = environmentPM.GetElement(_topology_btn_Ok_State) as IAttribute;
                        if (attr != null)
                        {
                            _topologyBtnState = attr;
                        }

                        if (_topologyBtnState != null)
                        {
                            // The OK button starts disabled and is enabled later by the HMI or by
                            // a non-empty communication protocol.
                            _topologyBtnState.ChangeFrom(this, false);
                        }

                        currentCommProtocolAttribute = environmentPM.GetElement(CURRENT_COMM_PROTOCOL) as IAttribute;
                        if (currentCommProtocolAttribute != null)
                        {
                            // The handler is attached here and detached in ReleasePresenter.
                            currentCommProtocolAttribute.ValueChanged += CurrentComProtocol_ValueChanged;
                        }

                        // May be null; UpdateOB3SlotVisible checks for that before writing.
                        oB3SlotVisibleAttr = environmentPM.GetElement(OB3_Slot_Visible_PATH) as IAttribute;

                        IAttribute slotCValidator = environmentPM.GetElement(_slot_CValidator) as IAttribute;
                        if (slotCValidator != null)
                        {
                            // Reads the first two bytes as an unsigned 16-bit value in machine
                            // byte order and divides by ten, so a raw value of 31 becomes 3.1.
                            _supportedFromFirmwareVersion = double.Parse(BitConverter.ToUInt16(slotCValidator.AsBytes(), 0).ToString()) / 10.0;
                        }
                    }
                    // True is returned whenever a kernel exists, even if some managers or
                    // attributes could not be resolved.
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Release Presenter
        /// </summary>
        /// <returns>Presenter Released</returns>
        public override bool ReleasePresenter()
        {
            // Detached before base release so the attribute no longer calls back into this
            // presenter.
            if (currentCommProtocolAttribute != null)
            {
                currentCommProtocolAttribute.ValueChanged -= CurrentComProtocol_ValueChanged;
            }
            bool rc = base.ReleasePresenter();

            // The return value reports whether the data folder is zipped, not whether base release
            // succeeded; with an unzipped folder it is false.
            if (kernel != null && kernel.FilesManager.DataFolderZipped)
            {
                if (tempFileInformation != null &&  tempFileInformation.Length > 0)
                {
                    // Deletes the file recorded by LoadReferenceInforamtion, then clears the array
                    // so a second release skips the deletion.
                    kernel.FilesManager.DeleteIsolatedStorageFile(tempFileInformation[1]);
                    tempFileInformation = null;
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Allow the plugin to set properties requested by the HMI
        /// </summary>
        /// <param name="infoId"></param>
        /// <param name="newValue"></param>
        /// <returns>An UiResponseMessage which notify whether the info has been set or not</returns>
        protected override KernelInterfaces.Techno.UiResponseMessage SetInfoIdValue(string infoId, object newValue)
        {
            // Success starts false, so an empty infoId yields a failed response without reaching
            // the switch.
            SetInfoRsp infoRespMsg = new SetInfoRsp(panelId) { InfoId = infoId, Success = false };

            /*if the info is a value asked directly in this dtm
             * We just do a switch on the infoId to see what we have to do              
             * */
            if (!String.IsNullOrEmpty(infoId))
            {
                switch (infoId)
                {
                    case UPDATE_VALUE_TO_MODEL:
                        {
                            // A value of any other type becomes null and UpdateValueToModel
                            // ignores it, yet the response still reports success.
                            SelectedReferenceData updateValueToModelData = newValue as SelectedReferenceData;
                            UpdateValueToModel(updateValueToModelData);
                            infoRespMsg.Success = true;
                            break;
                        }

                    case REFERENCE_FILTERING_CONTENT:
                        {
                            // The file path reaches the HMI as a separate event sent by
                            // SendInfoToHMI; the response only confirms the request.
                            GetReferenceFilteringConfiguration();
                            infoRespMsg.Success = true;
                            break;
                        }

                    case CREATE_TOPOLOGY_BTN_MANAGEMENT:
                        {
                            // The value must be a boxed bool here and in the bool cases below, or
                            // the cast throws.
                            SetTopologyOkButtonState((bool)newValue);
                            infoRespMsg.Success = true;
                            break;
                        }

                    case PARTIAL_FACTORY_SETTINGS_MSG:
                        {                            
                            // Success mirrors the user's answer to the confirmation dialog.
                            infoRespMsg.Success = DisplayPartialFactorySettingsMessage((bool)newValue);
                            break;
                        }      
                  
                    case DOWNGRADE_TOPOLOGY_MSG:
                        {                            
                            infoRespMsg.Success = DisplayDownGradeSettingsMessage((bool)newValue);
                            break;
                        }

                    case UPGRADE_TOPOLOGY_MSG:
                        {   
                            // Performs the module resets directly, without asking the user.
                            infoRespMsg.Success = UpGradeSettings();
                            break;
                        }
                    case UPDATE_OB3_SLOT_VISIBLE:{
                        // The response keeps its default Success value for this request.
                        UpdateOB3SlotVisible((bool)newValue);
                        break;
                    }
                    default:
                      // Unknown ids go to the base presenter; a base response that is not a
                      // SetInfoRsp becomes null through the as cast.
                      infoRespMsg = base.SetInfoIdValue(infoId, newValue) as SetInfoRsp;
                        break;
                }
            }

            return infoRespMsg;
        }

        /// <summary>
        /// Resets the module-loaded flags and sets the device mode-change flag, only when the
        /// function manager was resolved; it always returns true.
        /// </summary>
        private bool UpGradeSettings()
        {
            bool rc = true;

            if (functionManager != null)
            {
                UnloadApmModules();

                UnLoadLoadModule();
            }
            return rc;
        }

        /// <summary>
        /// Allow the plugin to get properties requested by the HMI
        /// </summary>
        /// <param name="infoId"></param>
        /// <returns>An UiResponseMessage containing the requested value</returns>
        protected override KernelInterfaces.Techno.UiResponseMessage GetInfoIdValue(string infoId)
        {
            // An empty infoId returns a response without a Value.
            GetInfoRsp infoRespMsg = new GetInfoRsp(panelId) { InfoId = infoId };

            if (!String.IsNullOrEmpty(infoId))
            {
                switch (infoId)
                {
                    case GET_PREVIOUS_SELECTION:
                        {
                            infoRespMsg.Value = GetPreviousSelectionFromModel();
                            break;
                        }
                    case GET_DEVICE_NAME:
                        {
                           infoRespMsg.Value = GetDeviceName();
                            break;
                        }
                    case CONTROL_PARAMETERS_STATUS:
                        {
                            // Reads the kernel directly; unlike the other cases, kernel is not
                            // checked for null.
                            infoRespMsg.Value = kernel.IsControlInterfacePlus;
                            break;
                        }
                    case OPTION_BOARD_SELECTION:
                        {
                            infoRespMsg.Value = CheckForCurrentCommunicationProtocol();                            
                            break;
                        }
                    case "SEPStatus":
                        {
                            infoRespMsg.Value = GetSepStatus();
                            break;
                        }
                    case GET_PROFISAFEREFERENCE_LIST:
                        {
                            infoRespMsg.Value = GetProfisafeReferencesList();
                            break;
                        }
                    case SlotCValidationNotRequiredFrom:
                        {
                            // Returns the threshold computed in InitializePresenter, for example
                            // 2.5 for a raw value of 25.
                            infoRespMsg.Value = _supportedFromFirmwareVersion;
                            break;
                        }
                    default:
                        // Unknown ids return the base response as is rather than the one built
                        // here.
                        return base.GetInfoIdValue(infoId);
                }
            }
            
            return infoRespMsg;      
        }
      
        /// <summary>
        /// Does nothing when the OK state attribute was not found at initialization.
        /// </summary>
        private void SetTopologyOkButtonState(bool buttonState)
        {
            if (_topologyBtnState != null)
            {
                _topologyBtnState.ChangeFrom(this, buttonState);
            }
        }

        /// <summary>
        /// Enables the OK button whenever a protocol is set and disables it when the protocol
        /// becomes an empty string.
        /// </summary>
        private void CurrentComProtocol_ValueChanged(object sender, IAttribute attribute)
        {
            if (attribute != null)
            {
                SetTopologyOkButtonState(attribute.AsString() != string.Empty);
            }
        }

        /// <summary>
        /// Resolves the device name attribute lazily and caches it; environmentPM must already be
        /// resolved because it is not checked for null. Returns an empty string when the attribute
        /// is missing.
        /// </summary>
        private string GetDeviceName()
        {
            string deviceName = string.Empty;

            if (attributeDeviceName == null)
            {
                attributeDeviceName = environmentPM.GetElement(DeviceNamePath) as IAttribute;
            }

            if (attributeDeviceName != null)
            {
                deviceName = attributeDeviceName.AsString();
            }

            return deviceName;
        }

        /// <summary>
        /// Updating the values selected by the user to the model.
        /// </summary>
        /// <param name="newValue"></param>
        private void UpdateValueToModel(SelectedReferenceData newValue)
        {
            if (newValue != null)
            {
                if (topologyPM != null)
                {
                    IParameter param = topologyPM.GetElement(PATH_TMP_DRIVE_IDENTIFICATION) as IParameter;
                    if (param != null)
                    {
                        attributeFamily     = param.GetAttribute(DRIVE_FAMILY_PATH_MODEL);
                        attributeIp         = param.GetAttribute(DRIVE_IP_PATH_MODEL);
                        attributeOcct       = param.GetAttribute(DRIVE_OCCT_PATH_MODEL);
                        attributeReference  = param.GetAttribute(REFERENCE_SELECTED_ITEM_PATH_MODEL);
                        attributeVersion    = param.GetAttribute(FIRMWARE_VERSION_SELECTED_ITEM_PATH_MODEL);
                        attributeSupplyVoltage = param.GetAttribute(DRIVE_SUPPLY_VOLTAGE_PATH_MODEL);
                        attributeNominalPower = param.GetAttribute(DRIVE_NOMINALPOWER_PATH_MODEL);
                        attributeNominalCurrent = param.GetAttribute(DRIVE_NOMINALCURRENT_PATH_MODEL);
                        attributeOptionBoard1 = topologyPM.GetElement(OPTION_BOARD1_SELECTED_ITEM_PATH) as IAttribute;
                        attributeOptionBoard2 = topologyPM.GetElement(OPTION_BOARD2_SELECTED_ITEM_PATH) as IAttribute;
                        attributeOptionBoard3 = topologyPM.GetElement(OPTION_BOARD3_SELECTED_ITEM_PATH) as IAttribute;
                        attributeMCE = topologyPM.GetElement(MCE_SELECTED_ITEM_PATH) as IAttribute;
                        attributeHardwareType = param.GetAttribute(DRIVE_HARDWARETYPE);
                        attributeCalSupported  = param.GetAttribute("Drive_IsCALPolicySupported");
                        // Holds the OCCT code chosen by family; it stays empty for families not
                        // listed, so the OCCT attribute is then left unchanged.
                        string value = string.Empty;

                        if (attributeFamily != null && !string.IsNullOrEmpty(newValue.Family))
                        {
                            attributeFamily.ChangeFrom(this, newValue.Family, true);
                            // Maps the family to an OCCT code and, for module families, an MCE
                            // name; for example "MCELHD" writes "MCE Low harmonic drive" to MCE
                            // and "1" to OCCT, while "Standard" writes only "0" to OCCT.
                            switch (newValue.Family)
                            {
                                case STANDARD_FAMILY:
                                    value = "0";
                                    break;
                                case "IP21LHD":
                                    value = "0";
                                    break;
                                case "MCECompact":
                                    value = "1";
                                    if (attributeMCE != null)
                                        attributeMCE.ChangeFrom(this, "MCE Compact Drive", true);
                                    break;
                                case "MCELHD":
                                    value = "1";
                                    if (attributeMCE != null)
                                        attributeMCE.ChangeFrom(this, "MCE Low harmonic drive", true);
                                    break;
                                case "APMStandard":
                                    value = "0";
                                    if (attributeMCE != null)
                                        attributeMCE.ChangeFrom(this, "APM Standard Module", true);
                                    break;
                                case "APMLowHarmonic":
                                    value = "0";
                                    if (attributeMCE != null)
                                        attributeMCE.ChangeFrom(this, "APM Low Harmonic", true);
                                    break;
                                case "APMLStandard":
                                    value = "1";
                                    if (attributeMCE != null)
                                        attributeMCE.ChangeFrom(this, "APM Liquid", true);
                                    break;
                                case "FSP":
                                    value = "2";
                                    if (attributeMCE != null)
                                        attributeMCE.ChangeFrom(this, "Floor Standing Drive", true);
                                    break;
                                case "MultiDrive":
                                    value = "1";
                                    if (attributeMCE != null)
                                        attributeMCE.ChangeFrom(this, "MCE Multi Drive", true);
                                    break;
                            }
                            
                            if (attributeOcct != null && !string.IsNullOrEmpty(value))
                            {
                                attributeOcct.ChangeFrom(this, value, true);
                            }
                        }

                        if (attributeIp != null && !string.IsNullOrEmpty(newValue.IP))
                        {
                            attributeIp.ChangeFrom(this, newValue.IP, true);
                        }                        

                        if (attributeReference != null && !string.IsNullOrEmpty(newValue.Reference))
                        {
                            attributeReference.ChangeFrom(this, newValue.Reference, true);
                        }

                        if (attributeVersion != null && !string.IsNullOrEmpty(newValue.Version))
                        {
                            attributeVersion.ChangeFrom(this, newValue.Version, true);
                        }

                        if (attributeSupplyVoltage != null && !string.IsNullOrEmpty(newValue.Voltage))
                        {
                            attributeSupplyVoltage.ChangeFrom(this, newValue.Voltage, true);
                        }

                        if (attributeNominalPower != null && !string.IsNullOrEmpty(newValue.Power))
                        {
                            attributeNominalPower.ChangeFrom(this, newValue.Power, true);
                        }

                        if (attributeNominalCurrent != null && !string.IsNullOrEmpty(newValue.Current))
                        {
                            attributeNominalCurrent.ChangeFrom(this, newValue.Current, true);
                        }

                        // The device name attribute is not resolved in this method, so this write
                        // happens only after GetDeviceName or GetPreviousSelectionFromModel cached
                        // it; unlike the other fields, an empty name is also written.
                        if (attributeDeviceName != null)
                        {
                            attributeDeviceName.ChangeFrom(this, newValue.DeviceName, true);
                        }

                        if (attributeHardwareType != null && !string.IsNullOrEmpty(newValue.HardwareType))
                        {
                            attributeHardwareType.ChangeFrom(this, newValue.HardwareType, true);
                         }

                        if (attributeOptionBoard1 != null && !string.IsNullOrEmpty(newValue.OptionBoard1))
                        {
                            attributeOptionBoard1.ChangeFrom(this, newValue.OptionBoard1, true);
                        }

                        if (attributeOptionBoard2 != null && !string.IsNullOrEmpty(newValue.OptionBoard2))
                        {
                            attributeOptionBoard2.ChangeFrom(this, newValue.OptionBoard2, true);
                        }

                        if (attributeOptionBoard3 != null && !string.IsNullOrEmpty(newValue.OptionBoard3))
                        {
                            attributeOptionBoard3.ChangeFrom(this, newValue.OptionBoard3, true);
                            }

                        // The CAL policy attribute is only ever set to "YES" here; other versions
                        // leave it unchanged.
                        if (CalNonCalFirmware.Equals(newValue.Version) && attributeCalSupported != null)
                        {
                            attributeCalSupported.ChangeFrom(this, "YES", true);
                         }
                    }
                }
            }
        }

        /// <summary>
        /// To get the previous selection of Reference and Firmware version from model.
        /// </summary>
        /// <returns>Firmware version and Reference values</returns>
        private SelectedReferenceData GetPreviousSelectionFromModel()
        {
            SelectedReferenceData selectedData = new SelectedReferenceData();
            if (topologyPM != null)
            {
                IParameter param = topologyPM.GetElement(PATH_TMP_DRIVE_IDENTIFICATION) as IParameter;
                if (param != null)
                {
                    attributeFamily     = param.GetAttribute(DRIVE_FAMILY_PATH_MODEL);
                    attributeIp         = param.GetAttribute(DRIVE_IP_PATH_MODEL);
                    attributeReference  = param.GetAttribute(REFERENCE_SELECTED_ITEM_PATH_MODEL);
                    attributeVersion    = param.GetAttribute(FIRMWARE_VERSION_SELECTED_ITEM_PATH_MODEL);
                    attributeSupplyVoltage = param.GetAttribute(DRIVE_SUPPLY_VOLTAGE_PATH_MODEL);
                    attributeNominalPower = param.GetAttribute(DRIVE_NOMINALPOWER_PATH_MODEL);
                    attributeNominalCurrent = param.GetAttribute(DRIVE_NOMINALCURRENT_PATH_MODEL);
                    attributeOptionBoard1 = topologyPM.GetElement(OPTION_BOARD1_SELECTED_ITEM_PATH) as IAttribute;
                    attributeOptionBoard2 = topologyPM.GetElement(OPTION_BOARD2_SELECTED_ITEM_PATH) as IAttribute;
                    attributeOptionBoard3 = topologyPM.GetElement(OPTION_BOARD3_SELECTED_ITEM_PATH) as IAttribute;
                    attributeMCE = topologyPM.GetElement(MCE_SELECTED_ITEM_PATH) as IAttribute;
                    // Cached on first use, as in GetDeviceName.
                    if (attributeDeviceName == null)
                    {
                        attributeDeviceName = environmentPM.GetElement(DeviceNamePath) as IAttribute;
                    }
                    attributeHardwareType = param.GetAttribute(DRIVE_HARDWARETYPE);
                }
            }

            if (attributeFamily != null)
            {
                selectedData.Family = attributeFamily.AsString();
            }

            // Without an IP attribute the IP is derived from the family: "Standard" gives "IP2x",
            // and "IP55" is reported as family "Standard" with IP "IP5x".
            if (attributeIp != null)
            {
                selectedData.IP = attributeIp.AsString();
            }
            else if (selectedData.Family == STANDARD_FAMILY)
            {
                selectedData.IP = IP2x;
            }
            else if (selectedData.Family == IP55_FAMILY)
            {
                selectedData.Family = STANDARD_FAMILY;
                selectedData.IP = IP5x;
            }

            if (attributeReference != null)
            {
                selectedData.Reference = attributeReference.AsString();
            }

            if (attributeVersion != null)
            {
                selectedData.Version = attributeVersion.AsString();
            }

            if (attributeSupplyVoltage != null)
            {
                selectedData.Voltage = attributeSupplyVoltage.AsString();
            }

            if (attributeNominalPower != null)
            {
                selectedData.Power = attributeNominalPower.AsString();
            }

            if (attributeNominalCurrent != null)
            {
                selectedData.Current = attributeNominalCurrent.AsString();
            }

            if (attributeDeviceName != null)
            {
                selectedData.DeviceName = attributeDeviceName.AsString();
            }

            if (attributeHardwareType != null)
            {
                selectedData.HardwareType = attributeHardwareType.AsString();
            }

            if (attributeOptionBoard1 != null)
            {
                selectedData.OptionBoard1 = attributeOptionBoard1.AsString();
            }

            if (attributeOptionBoard2 != null)
            {
                selectedData.OptionBoard2 = attributeOptionBoard2.AsString();
            }

            if (attributeOptionBoard3 != null)
            {
                selectedData.OptionBoard3 = attributeOptionBoard3.AsString();
            }

            // Fields whose attribute is missing keep the default values of a new
            // SelectedReferenceData.
            return selectedData;
        }

        /// <summary>
        /// Displaying the confirmation message before modifying the topology
        /// </summary>
        /// <param name="moduleModified">moduleModified</param>
        /// <returns>bool</returns>
        private bool DisplayPartialFactorySettingsMessage(bool moduleModified)
        {
            bool status = false;

            if (functionManager != null)
            {
                object[] obj = functionManager.DisplayComplexDialogBoxNoBorder("ModifyTopologySafetyDialogBox", new object[] { false, RENLAVO.FM.MsgStyle.vbYesNo | RENLAVO.FM.MsgStyle.vbQuestion });

                // Any result whose first element is not "0" counts as confirmation.
                if (obj != null && obj[0].ToString() != DIALOG_CANCEL)
                {
                    if (moduleModified)
                    {
                        UnloadApmModules();

                        UnLoadLoadModule();
                    }
                    status = true;
                }
            }

            return status;
        }

        /// <summary>
        /// Displaying the confirmation message before downgrading the topology
        /// </summary>
        /// <param name="moduleModified">moduleModified</param>
        /// <returns>bool</returns>
        private bool DisplayDownGradeSettingsMessage(bool moduleModified)
        {
            bool status = false;

            if (functionManager != null)
            {
                object[] obj = functionManager.DisplayComplexDialogBoxNoBorder("ModifyTopologySafetyDialogBox", new object[] { false, RENLAVO.FM.MsgStyle.vbYesNo | RENLAVO.FM.MsgStyle.vbQuestion, "DownGrade" });

                if (obj != null && obj[0].ToString() != DIALOG_CANCEL)
                {
                    if (moduleModified)
                    {
                        UnloadApmModules();

                        UnLoadLoadModule();
                    }
                    status = true;
                }
            }

            return status;
        }

        /// <summary>
        /// Only sets the mode-change flag on the system device; when systemDevice is not a
        /// SystemDeviceBrick nothing happens.
        /// </summary>
        private void UnLoadLoadModule()
        {
            SystemDeviceBrick dtmDevice = systemDevice as SystemDeviceBrick;

            if (dtmDevice != null)
            {
                dtmDevice.ModeChangingBetweenStandardAndExpert = true;
            }
        }

        /// <summary>
        /// Sets the loaded flag of each of the five listed modules to "NO"; a missing parameters
        /// manager or attribute is skipped through the null-conditional calls.
        /// </summary>
        private void UnloadApmModules()
        {
            SystemDeviceBrick dtmDevice = systemDevice as SystemDeviceBrick;            

            if (dtmDevice != null)
            {
                dtmDevice.ParametersManager?
                  .GetAttribute("MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|CFG#APMSEModule_Temp|PRM#APMSEModule_Identification|ATB#APMSEModule_APMSEModuleLoaded")
                  ?.ChangeFrom(this, "NO", true);
                dtmDevice.ParametersManager?.
                    GetAttribute("MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|CFG#APMSE_LH_Module_Temp|PRM#APMSE_LH_Module_Identification|ATB#APMSE_LH_Module_APMSE_LH_ModuleLoaded")
                    ?.ChangeFrom(this, "NO", true);
                dtmDevice.ParametersManager?
                    .GetAttribute("MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|CFG#APMLSEModule_Temp|PRM#APMLSEModule_Identification|ATB#APMLSEModule_APMLSEModuleLoaded")
                    ?.ChangeFrom(this, "NO", true);
                dtmDevice.ParametersManager?
                    .GetAttribute("MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|CFG#AfeModule_Temp|PRM#AfeModule_Identification|ATB#AfeModule_AfeModuleLoaded")
                    ?.ChangeFrom(this, "NO", true);
                dtmDevice.ParametersManager?
                    .GetAttribute("MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|CFG#BUModule_Temp|PRM#BUModule_Identification|ATB#BUModule_BUModuleLoaded")
                    ?.ChangeFrom(this, "NO", true);
            }
        }

        /// <summary>
        /// Will check for current communication protocol.
        /// </summary>
        /// <returns>Boolean.</returns>
        private bool CheckForCurrentCommunicationProtocol()
        {
            bool isOptioonBoardVisible = false;
            IAttribute currentCommProtocolAttr = environmentPM.GetElement(CURRENT_COMM_PROTOCOL) as IAttribute;
            if (currentCommProtocolAttr != null &&
                currentCommProtocolAttr.AsString().Equals(ETHERNET_IP_ID, StringComparison.InvariantCultureIgnoreCase))
            {
                isOptioonBoardVisible = true;
            }

            return isOptioonBoardVisible;
        }

        /// <summary>
        /// Sends the resolved reference-filter path to the HMI; the path is empty if the kernel is
        /// missing.
        /// </summary>
        private void GetReferenceFilteringConfiguration()
        {
            string filepath = LoadReferenceInforamtion();
            SendInfoToHMI(REFERENCE_FILTERING_CONTENT, filepath);
        }

        /// <summary>
        /// Sends the supported values of each option-board slot to its combo box.
        /// </summary>
        private void GetOptionBoardSupportedValues()
        {
            if (topologyPM != null)
            {
                IExtendedAttribute optionBoard1 = topologyPM.GetElement(string.Format(OPTION_BOARD_ITEMS_PATH, OPTION_BOARD_SLOT1)) as IExtendedAttribute;

                // Slot 1 values are copied without duplicates and in their first-seen order, so
                // ["A","B","A"] becomes ["A","B"].
                List<string> groupList = new List<string>();
                

                if (optionBoard1 != null)
                {
                    List<string> optionBoard1SupportedValues = optionBoard1.GetProperty("SupportedValues").AsObject() as List<string>;
                    foreach (string item in optionBoard1SupportedValues)
                    {
                        if (!groupList.Contains(item))
                        { 
                            groupList.Add(item);
                         }
                    }
                }

                if (groupList != null)
                {
                    // groupList is never null, so slot 1 always receives an event, possibly with
                    // an empty list.
                    SendInfoToHMI(COMBO_OPTION_BOARD1, groupList);
                }

                IExtendedAttribute optionBoard2 = topologyPM.GetElement(string.Format(OPTION_BOARD_ITEMS_PATH, OPTION_BOARD_SLOT2)) as IExtendedAttribute;

                // Slots 2 and 3 are sent unchanged, and only when their attribute and value list
                // exist.
                if (optionBoard2 != null)
                {
                    List<string> optionBoard2SupportedValues = optionBoard2.GetProperty("SupportedValues").AsObject() as List<string>;
                    if (optionBoard2SupportedValues != null)
                    {
                        SendInfoToHMI(COMBO_OPTION_BOARD2, optionBoard2SupportedValues);
                    }
                }

                IExtendedAttribute optionBoard3 = topologyPM.GetElement(string.Format(OPTION_BOARD_ITEMS_PATH, OPTION_BOARD_SLOT3)) as IExtendedAttribute;

                if (optionBoard3 != null)
                {
                    List<string> optionBoard3SupportedValues = optionBoard3.GetProperty("SupportedValues").AsObject() as List<string>;
                    if (optionBoard3SupportedValues != null)
                    {
                        SendInfoToHMI(COMBO_OPTION_BOARD3, optionBoard3SupportedValues);
                    }
                }
            }
        }

        /// <summary>
        /// Used to send the values to UI.
        /// </summary>
        private void SendInfoToHMI(string infoId, object newValue)
        {
            EventInfo freqInfo = new EventInfo(panelId) { InfoId = infoId, Value = newValue };
            UiEventMessage[] eventInfoArray = new EventInfo[] { freqInfo };
            NotifyHMIEventOccured(eventInfoArray);
        }
        /// <summary>
        /// Builds the absolute path of the reference-filter file; with a zipped data folder it
        /// extracts the file and returns the extracted path, keeping the extraction result for
        /// ReleasePresenter.
        /// </summary>
        private string LoadReferenceInforamtion()
        {
            string filePath = string.Empty;

            try
            {
                filePath = kernel?.GetFullAbsoluteDataPath(null, _ReferenceFilterConfigurationFilePath);
                // Extraction happens only for a zipped data folder; otherwise the absolute path is
                // returned as is.
                if (kernel != null && kernel.FilesManager.DataFolderZipped)
                {
                    tempFileInformation = kernel.FilesManager.ExtractFileToIsoLatedStorage(filePath);
                    filePath = tempFileInformation[0];
                }
            }
            catch (Exception)
            {
            }
            // Exceptions are swallowed, so a failed extraction returns the absolute path built
            // before it, or an empty string if building the path failed.
            return filePath;
        }

        /// <summary>
        /// False when there is no kernel; otherwise the result of showing the single entry point
        /// information.
        /// </summary>
        private bool GetSepStatus()
        {
            if (kernel == null)
            {
                return false;
            }

            var sepStatus = new CommonDtmShared.SingleEntryPointInformation(kernel);
            var status = sepStatus.DisplaySingleEntryPointInformation();

            return status;
        }


        /// <summary>
        /// Writes a value to the RAM value attribute of a device parameter, for example id X gives
        /// "MDL#DeviceParameters|CFG#RAM|PRM#X|ATB#Value". Nothing happens when the device module
        /// element is absent, the id is empty or the attribute cannot be found.
        /// </summary>
        private void UpdateValueInModel(string paramId, ushort value)
        {
            bool kernelContainsDeviceModuleElement = kernel?.ElementsProvider?.ContainsElement(kernel.DomainId + deviceModuleElementId) ?? false;

            if (kernelContainsDeviceModuleElement)
            {
                ParametersManager.Architecture.ParametersManagerBrick deviceModuleManager =
                    kernel?.ElementsProvider?.GetElement<ParametersManager.Architecture.ParametersManagerBrick>(kernel.DomainId + deviceModuleElementId);

                if (!string.IsNullOrEmpty(paramId))
                {
                    string path = "MDL#DeviceParameters|CFG#RAM|PRM#" + paramId + "|ATB#Value";
                    IAttribute attributeBuffer = deviceModuleManager?.parameterManagerPort?.GetAttribute(path);
                    attributeBuffer?.ChangeFrom(this, value, true);
                }
            }
        }

        /// <summary>
        /// Reads the id attribute of every Reference element in document order. Any exception ends
        /// the loop and returns the ids collected so far, so a missing file yields an empty list.
        /// </summary>
        private List<string> GetProfisafeReferencesList()
        {
            List<string> referenceList = new List<string>();
            try
            {
                string filePath = GetProfisafeReferencesFilePath();
                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, XmlDocument does not fetch external resources referenced by
                // the file.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(filePath);
                XmlNodeList productList = xmlDoc?.GetElementsByTagName("Reference");
                foreach (XmlNode product in productList)
                {
                    referenceList.Add(product.Attributes["id"].Value);
                }
            }
            catch (Exception)
            {
            }
            return referenceList;

        }

        /// <summary>
        /// Builds the absolute path of the references file and, for a zipped data folder, returns
        /// the path of its extracted copy. Returns an empty string when there is no kernel or
        /// building the path throws.
        /// </summary>
        private string GetProfisafeReferencesFilePath()
        {
            string filePath = string.Empty;

            try
            {
                string downloadPath = "data\\FortisDtm.OB.Profisafe\\Device\\ProfisafeReferences.xml";
                if (kernel != null)
                {
                    filePath = kernel.GetFullAbsoluteDataPath(null, downloadPath);
                    if (filePath != null && kernel.FilesManager != null && kernel.FilesManager.DataFolderZipped)
                    {
                        filePath = kernel.FilesManager.ExtractFileToIsoLatedStorage(filePath)[0];
                    }
                }
            }
            catch (Exception)
            {
            }
            return filePath;
        }

        /// <summary>
        /// Writes the visibility flag only when the attribute was resolved at initialization.
        /// </summary>
        private void UpdateOB3SlotVisible(bool newValue)
        {
            if(oB3SlotVisibleAttr != null)
            {
                oB3SlotVisibleAttr.ChangeFrom(this, newValue);
            }
        }
    }
}
