/*
 * Keeps a drive's four stored configurations (0 to 3) in step with the RAM parameter set, and
 * decides which configuration services, grid column headers, parameter groups, SoMove tabs,
 * command functions and tree-view nodes are enabled or shown. Most methods read shared attributes
 * held on the brick, mainly the synchronization attribute, the APM lock flag, MultiConf and
 * ActiveConf. They then push the result through the device brick's FunctionManager, the GUI
 * manager or attribute ChangeFrom calls. GetExistedConfs caches its per-configuration flags in
 * fields that EnableOrDisableConfigurationService and later calls reuse.
 * ManageApmRelatedRestrictions sets tab and function visibility first, then walks the PanelBuilder
 * and ApmSe trees. Most methods catch every exception and only log it or drop it, so a failure
 * stops the update partway through without reaching the caller.
 */
using ArchitectureLayer.Services;
using CommonDtmComponent.CommonDtmParameterManager;
using CommonDtmInterfaces;
using CommonDtmShared;
using CommonParameterTemplates;
using RENLAVO.SysDev.Architecture;
using FortisInterpreter;
using KernelInterfaces;
using Newtonsoft.Json;
using ParametersManager;
using ParametersManager.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Files;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Parameters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.CodeDom;
using System.CodeDom.Compiler;
using Microsoft.CSharp;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
using System.Diagnostics;


namespace FortisParametersManager
{
    public partial class FortisParametersManagerBrick : DtmParameterManagerBrick, IAsynchronousServiceLauncher
    {
        #region multiconfiguration customization

        /// <summary>
        /// Copies the Value of the incoming parameter into one or more CusConfNValue attributes of
        /// the matching RAM parameter, chosen by its ParamType and by MultiConf. The optional flag
        /// widens a Motor update to the other configurations when MultiConf is "3".
        /// </summary>
        public void UpdateRamConfigurationParameter(IParameter param, bool isMultiMotorParameterUpdateRequired = false)
        {
            try
            {
                IExtendedAttribute attUpdated = null;
                // Attribute names for the four stored configurations; index N matches
                // configuration N.
                string conf0 = "CusConf0Value";
                string conf1 = "CusConf1Value";
                string conf2 = "CusConf2Value";
                string conf3 = "CusConf3Value";

                // dest is the attribute name for the active configuration, used wherever only the
                // current configuration should change.
                string dest = GetActiveConfiguration(ActiveConf);
                string paramType = "NotClassified";
                // The target is looked up in ramConfiguration by the incoming parameter's Id,
                // while the value written comes from the incoming parameter itself, read as a
                // string.
                attUpdated = ramConfiguration.GetParameter(param?.Id)?.GetAttribute("Value");
                string valuteToBeUpdated = param?.GetAttribute("Value")?.AsString();
                // Nothing is written unless the RAM Value attribute exists and belongs to a
                // BaseDeviceParameter, since ParamType is only available there.
                if (attUpdated != null && attUpdated.Parent is BaseDeviceParameter par)
                {
                    paramType = par.ParamType;
                    // A ParamType that matches none of the case labels falls out of the switch and
                    // writes nothing.
                    switch (paramType)
                    {
                        //param not Classified, return...
                        case "NotClassfied":
                            break;
                        //motor, with 3 confs update corresponding conf (and the other confs if required)
                        case "Motor":
                            // With three motor configurations only the active one changes, unless
                            // the caller asks for a multi-motor update.
                            if (MultiConf == "3")
                            {
                                par.SetAttributeValue(dest, valuteToBeUpdated, true);
                                // The flag adds configurations 1 to 3; configuration 0 is written
                                // only when dest itself names it. For example, with dest
                                // "CusConf2Value" and the flag set, attributes 1, 2 and 3 receive
                                // the value and 0 keeps its old one.
                                if (isMultiMotorParameterUpdateRequired)
                                {
                                    par.SetAttributeValue(conf1, valuteToBeUpdated, true);
                                    par.SetAttributeValue(conf2, valuteToBeUpdated, true);
                                    par.SetAttributeValue(conf3, valuteToBeUpdated, true);
                                }
                            }
                            else if (MultiConf == "2")
                            {
                                // With MultiConf "2" a motor value is shared, so all four
                                // configurations receive the same value.
                                par.SetAttributeValue(conf0, valuteToBeUpdated, true);
                                par.SetAttributeValue(conf1, valuteToBeUpdated, true);
                                par.SetAttributeValue(conf2, valuteToBeUpdated, true);
                                par.SetAttributeValue(conf3, valuteToBeUpdated, true);
                            }
                            else
                            {
                                // Any other MultiConf value updates only the active configuration.
                                par.SetAttributeValue(dest, valuteToBeUpdated, true);
                            }

                            break;
                        //user, update corresponding conf
                        case "User":
                            // User parameters always follow the active configuration, whatever
                            // MultiConf is.
                            par.SetAttributeValue(dest, valuteToBeUpdated, true);
                            break;
                        //common, update conf0 only or all confs
                        case "Common":
                            // With a single configuration only configuration 0 is kept current;
                            // with any other MultiConf value, common parameters are written to all
                            // four.
                            if (MultiConf == "1")
                            {
                                par.SetAttributeValue(conf0, valuteToBeUpdated, true);
                            }
                            else
                            {
                                par.SetAttributeValue(conf0, valuteToBeUpdated, true);
                                par.SetAttributeValue(conf1, valuteToBeUpdated, true);
                                par.SetAttributeValue(conf2, valuteToBeUpdated, true);
                                par.SetAttributeValue(conf3, valuteToBeUpdated, true);
                            }

                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // Attributes set before a failure keep their new values; the exception only
                // reaches debug output.
                Debug.WriteLine(e.Message);
            }
        }

        #endregion

        #region Update Multiconfiguration status
        /// <summary>
        /// Method to update multiconfiguration status
        /// </summary>
        /// <param name="multiConfig"></param>
        public void UpdateMultiConfigStatus(string multiConfig)
        {
            // When the device is synchronized, all four configuration services are disabled
            // whatever multiConfig says. With "NO" the services follow multiConfig. Any other
            // synchronization value changes nothing.
            try
            {
                #region Monitoring Plus Integration
                // When the device is synchronized the configuration services are disabled.
                if (synchronizationAtt.AsString() == SynchronizedYes)
                {
                    // The null-conditional on dtmDeviceBrick skips the call when no device brick
                    // is attached.
                    dtmDeviceBrick?.FunctionManager.DisableFunctions(Config0Service, Config1Service, Config2Service, Config3Service);
                }

                #endregion

                else if (synchronizationAtt.AsString() == "NO")
                {
                    // Single-configuration mode forces both the active and the multi-configuration
                    // setting to "1" before anything else reads them.
                    if (multiConfig == "1")
                    {
                        ActiveConf = "1";
                        MultiConf = "1";
                        // The new mode is passed to the drive functions so they see the same
                        // MultiConf and ActiveConf values as this brick.
                        DriveFunctionsUtility driveFunctionUtilityInstance = new DriveFunctionsUtility();
                        driveFunctionUtilityInstance.UpdateMultiConfStatus(dtmDeviceBrick, MultiConf, ActiveConf);
                        // If the configuration-selection attribute is not already "CNF0", it is
                        // changed to index 1. The final true argument is the same flag used by the
                        // other ChangeFrom calls in this file.
                        if (cnfsAttribute.AsString() != "CNF0")
                        {
                            cnfsAttribute.ChangeFrom(this, 1, true);
                        }

                        // In single-configuration mode no configuration service is offered, so all
                        // four are disabled.
                        dtmDeviceBrick.FunctionManager.DisableFunctions(Config0Service, Config1Service, Config2Service, Config3Service);
                    }
                    else
                    {
                        // With more than one configuration, the stored and unsaved states on the
                        // device decide which services are available.
                        EnableOrDisableConfigurationService();
                    }
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
            }
        }

        #endregion

        #region Configuration Service Visibility
        /// <summary>
        /// Method to get list of existing configuration in device
        /// </summary>
        /// <returns></returns>
        public List<string> GetExistedConfs()
        {
            try
            {
                // The device parameter manager is fetched again on every call, by domain id plus
                // module id, and cached in _devicePm. If it is missing, the stored flags keep
                // their earlier values.
                _devicePm = this.kernel?.ElementsProvider?.GetElement<ParametersManagerBrick>(this.kernel.DomainId + DeviceModuleElementId);
                if (_devicePm != null)
                {
                    IModel model = _devicePm.GetModel(DevicePMModelId);
                    IConfiguration rootConf = model?.GetConfiguration("DeviceConfigStateManagement");
                    IParameter devConfigPrm = rootConf?.GetParameter("DeviceConfigStatePrm");
                    if (devConfigPrm != null)
                    {
                        // Each ConfNStored attribute is parsed as a boolean. A missing attribute
                        // leaves the matching _confNExists field unchanged from the previous call.
                        string existStatus = devConfigPrm.GetAttributeValue("Conf0Stored");
                        if (existStatus != null)
                        {
                            // bool.TryParse sets the field to false when the text is not a valid
                            // boolean. The line below then forces configuration 0 back to true
                            // regardless.
                            bool.TryParse(existStatus, out _conf0Exists);
                        }
                        //config no. 0 always exists in device
                        _conf0Exists = true;
                        existStatus = devConfigPrm.GetAttributeValue("Conf1Stored");
                        if (existStatus != null)
                        {
                            bool.TryParse(existStatus, out _conf1Exists);
                        }
                        // Same parse for configurations 2 and 3; "True" and "true" both parse as
                        // true.
                        existStatus = devConfigPrm.GetAttributeValue("Conf2Stored");
                        if (existStatus != null)
                        {
                            bool.TryParse(existStatus, out _conf2Exists);
                        }
                        existStatus = devConfigPrm.GetAttributeValue("Conf3Stored");
                        if (existStatus != null)
                        {
                            bool.TryParse(existStatus, out _conf3Exists);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A lookup failure is only logged; the list below is still built from whatever
                // flags were last set.
                Debug.WriteLine(e.Message);
            }

            // Configuration 0's service is always first. For example, flags 1 true, 2 false and 3
            // true give [Config0Service, Config1Service, Config3Service].
            List<string> existedConfigs = new List<string> { Config0Service };

            if (_conf1Exists)
            {
                existedConfigs.Add(Config1Service);
            }

            if (_conf2Exists)
            {
                existedConfigs.Add(Config2Service);
            }

            if (_conf3Exists)
            {
                existedConfigs.Add(Config3Service);
            }

            return existedConfigs;
        }

        /// <summary>
        /// Method to enable or disable configuration service
        /// </summary>
        public void EnableOrDisableConfigurationService()
        {
            try
            {
                // Existing configurations are enabled first and unsaved ones disabled afterwards.
                // A service returned by both calls therefore ends up disabled.
                List<string> existedConfigs = GetExistedConfs();
                dtmDeviceBrick?.FunctionManager?.EnableFunctions(existedConfigs?.ToArray());
                List<string> unSavedConfigs = GetUnsavedConfs();
                // FunctionManager is not null-guarded here, unlike on the enable call. A null
                // FunctionManager raises an exception that the catch below logs.
                dtmDeviceBrick?.FunctionManager.DisableFunctions(unSavedConfigs?.ToArray());
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
            }
        }

        #endregion

        #region Column Header

        public void ChangeGridColumnHeaderName(string columnHeaderName, string confName)
        {
            // The header change is sent only when systemDevice is a SystemDeviceBrick. Otherwise
            // the panels keep their old headers, but the project-name update below still runs.
            var device = systemDevice as SystemDeviceBrick;

            if(device != null)
            {
                // The same {columnHeaderName, confName} pair is sent to each of the twelve grid
                // and menu panels, so every view labels the value column alike.
                device.guiManager.SetFunctionalProperty(DEVICE_GRID_PANEL_ID, _SET_COLUMN_HEADER, new string[] { columnHeaderName, confName});
                device.guiManager.SetFunctionalProperty(DEVICE_MENU_GRID_PANEL_ID, _SET_COLUMN_HEADER, new string[] { columnHeaderName, confName});
                device.guiManager.SetFunctionalProperty(DEVICE_MODIFIED_PANEL_ID, _SET_COLUMN_HEADER, new string[] { columnHeaderName, confName});
                device.guiManager.SetFunctionalProperty(DEVICE_MCE_GRID_PANEL_ID, _SET_COLUMN_HEADER, new string[] { columnHeaderName, confName});
                device.guiManager.SetFunctionalProperty(DEVICE_MCE_MENU_GRID_PANEL_ID, _SET_COLUMN_HEADER, new string[] { columnHeaderName, confName});
                device.guiManager.SetFunctionalProperty(CANOPEN_OPTION_CARD_GRID_PANEL_ID, _SET_COLUMN_HEADER, new string[] { columnHeaderName, confName});
                device.guiManager.SetFunctionalProperty(DEVICENET_OPTION_CARD_MENU_PANEL_ID, _SET_COLUMN_HEADER, new string[] { columnHeaderName, confName});
                device.guiManager.SetFunctionalProperty(POWERLINK_OPTION_CARD_MENU_PANEL_ID, _SET_COLUMN_HEADER, new string[] { columnHeaderName, confName});
                device.guiManager.SetFunctionalProperty(PROFIBUSDPV_OPTION_CARD_MENU_PANEL_ID, _SET_COLUMN_HEADER, new string[] { columnHeaderName, confName});
                device.guiManager.SetFunctionalProperty(ETHERCAT_OPTION_CARD_MENU_PANEL_ID, _SET_COLUMN_HEADER, new string[] { columnHeaderName, confName});
                device.guiManager.SetFunctionalProperty(DIGITAL_ENCODER_OPTION_CARD_PANEL_ID, _SET_COLUMN_HEADER, new string[] { columnHeaderName, confName});
                device.guiManager.SetFunctionalProperty(HTL_DIGITAL_ENCODER_OPTION_CARD_PANEL_ID, _SET_COLUMN_HEADER, new string[] { columnHeaderName, confName});
            }

            #region Monitoring Plus
            // This lookup has no try/catch, so a missing kernel or ElementsProvider throws to the
            // caller. A missing parameter manager is simply skipped.
            ParametersManagerBrick levelPmb = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(EXTRADATAPM_SYSTEM);
            if (levelPmb != null)
            {
                // Tracking the Project Name
                IAttribute projectAttributeName = levelPmb.GetElement(ProjectName) as IAttribute;
                if (projectAttributeName != null)
                {
                    // The project-name attribute in the extra-data model is overwritten with
                    // confName, so it follows the configuration name shown in the headers.
                    projectAttributeName.ChangeFrom(this, confName, true);
                }
            }
            #endregion
        }

        #endregion

        #region Multi-configuration customization

        public void ActivateConfiguration(eMultiConfId activeConfiguration)
        {
            try
            {
                // The progress label and rolling indicator are set before the copy and cleared
                // after it. On the normal path the UI shows a configuration change in progress for
                // exactly the duration of the copy.
                currentOperationLabelAttribute?.ChangeFrom(this, Properties.Resources.ConfChangeInProgress);
                rollingAttrib?.ChangeFrom(this, true);
                // The editing mode is saved so it can be restored after the copy if this method
                // switched it off.
                object previousEditMode = editingMode.AsObject();

                string triggerUserCommand = currentUCAttribute.AsString();
                bool editingModeWasChanged = false;
                // Editing mode is switched off for the copy only when the change was not started
                // by connecting from an offline project or the home page, or by loading from the
                // device. It is also left alone in continue-in-locked mode and while a saved
                // project is opening.
                if (!triggerUserCommand.EndsWith(CONNECT_FROM_OFFLINE_PROJECT)
                    && !triggerUserCommand.EndsWith(CONNECT_FROM_HOME_PAGE)
                    && !triggerUserCommand.EndsWith(LOAD_FROM_DEVICE)
                    && !isItContinueInLockedMode
                    && !openingTheSavedProject
                    )
                {
                    editingMode.ChangeFrom(this, false);
                    editingModeWasChanged = true;
                }

                // bConfigurationChangeInProgress stays true only for the duration of
                // CopyConfiguration, so other code can tell copy-driven changes from user edits.
                bConfigurationChangeInProgress = true;
                string destination = "CusConf0Value";
                // Maps the enum to its stored-configuration attribute. For example, Conf2 gives
                // "CusConf2Value", and an unlisted value keeps the default "CusConf0Value".
                switch (activeConfiguration)
                {
                    case eMultiConfId.Conf0:
                        destination = "CusConf0Value";
                        break;
                    case eMultiConfId.Conf1:
                        destination = "CusConf1Value";
                        break;
                    case eMultiConfId.Conf2:
                        destination = "CusConf2Value";
                        break;
                    case eMultiConfId.Conf3:
                        destination = "CusConf3Value";
                        break;
                    default:
                        break;
                }

                // The selected CusConfNValue name and "Value" are passed with ramConfiguration as
                // both configuration arguments, so the copy stays within the RAM parameter set.
                CopyConfiguration(destination, "Value", this.ramConfiguration, ramConfiguration);
                bConfigurationChangeInProgress = false;

                // Writes the configuration's numeric enum value to debug output.
                Debug.Write(string.Concat("Multi Conf: Sotto conf", (int)activeConfiguration));
                // Editing mode is restored only if this method turned it off, something else has
                // not already turned it back on, and locked mode was not entered meanwhile.
                if (editingModeWasChanged && !editingMode.AsBoolean()
                    && !isItContinueInLockedMode)
                {
                    editingMode.ChangeFrom(this, previousEditMode, true);
                }

                // Clearing the label and the rolling flag ends the progress state set at the
                // start.
                currentOperationLabelAttribute?.ChangeFrom(this, string.Empty);
                rollingAttrib?.ChangeFrom(this, false);
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
            }
        }
        #endregion

        #region Implementing interface IAsynchronousServiceLauncher
        /// <summary>
        /// Required by IAsynchronousServiceLauncher; completion notifications are not used by this
        /// brick.
        /// </summary>
        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner owner, object[] result)
        {
        }
        #endregion

        #region Public Method
        public void ShowAndHideSYTMParametersGroup()
        {
            try
            {
                // The SYTM group is attached under the generic-function group only when
                // GetAp11Value returns true; any other result detaches it.
                if (GetAp11Value() == true)
                {
                    this.AddOrRemoveParametersGroupToParentGroup(SYTM_Parameters_Group, GenericFunction_Group, true);
                }
                else
                {
                    this.AddOrRemoveParametersGroupToParentGroup(SYTM_Parameters_Group, GenericFunction_Group, false);
                }
            }
            catch (Exception)
            {
            }
        }

        /*
         * ShowAndHideTimeDelayParametersGroup() - This function checks if TDC Parameter service is present to
         * add and remove TimeDelay_Parameters_Group group based on 
         * PlacementOfTimeBasedProtectionAp25 (P_TDP_PLCMT_ADP025) parameter value
         */
        public void ShowAndHideTimeDelayParametersGroup()
        {
            try 
            {
                // When the TDC parameter service exists, this method leaves the time-delay group
                // untouched. Only drives without that service derive its visibility from the Ap25
                // parameter.
                if (!this.dtmDeviceBrick.SynchronousServiceExists(TDCParameterService))
                {
                    string valueFromRam = GetAttributeOfParameterFromRAM(Ap25ParameterID, "Value")?.AsDisplayedValue()?.ToString();
                    // The displayed Ap25 value from RAM must be exactly "1" to show the group; an
                    // empty or missing value hides it.
                    if (!string.IsNullOrEmpty(valueFromRam) && valueFromRam.Equals("1", StringComparison.InvariantCultureIgnoreCase))
                    {
                        this.AddOrRemoveParametersGroupToParentGroup(TimeDelay_Parameters_Group, GenericFunction_Group, true);
                    }
                    else
                    {
                        this.AddOrRemoveParametersGroupToParentGroup(TimeDelay_Parameters_Group, GenericFunction_Group, false);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /*
        * ShowAndHideSlewingControlParametersGroup() - This function checks if Slewing Control parameter "PlacementOfCudgingProtectionAp25" Parameter Value is equal to 4, and according that the Slewing Control group is shown in Menu_Navigation_Panel tree, else the parameter group is removed from Menu_Navigation_Panel tree
        */
        public void ShowAndHideSlewingControlParametersGroup()
        {
            try 
            {
                // Reads the same Ap25 parameter as the time-delay check, so the two groups are
                // mutually exclusive. For example, "4" shows slewing control under hoisting and
                // hides time delay, while "1" does the reverse when no TDC service exists.
                string valueFromRam = GetAttributeOfParameterFromRAM(Ap25ParameterID, "Value")?.AsDisplayedValue()?.ToString();
                if (!string.IsNullOrEmpty(valueFromRam) && valueFromRam.Equals("4", StringComparison.InvariantCultureIgnoreCase))
                {
                    this.AddOrRemoveParametersGroupToParentGroup(Slewing_Control_Group, Hoisting_Group, true);
                }
                else
                {
                    this.AddOrRemoveParametersGroupToParentGroup(Slewing_Control_Group, Hoisting_Group, false);
                }
            }
            catch (Exception e)
            {
                // Unlike the two sibling methods, failures here are traced rather than dropped.
                Trace.WriteLine("FORTIS::ShowAndHideSlewingControlParametersGroup()::Exception occured message: " + e.Message);
            }
        }

        #endregion

        #region EthernetConfiguration and PumpProtectionList
        /// <summary>
        /// This method returns the list of parameter which are to be shown in advance 
        /// section of the ethernet configuration
        /// </summary>
        public List<string> GetEthernetAdvanceList
        {
            get
            {
                // These list properties return the backing fields as they stand.
                // GetEthernetBasicList below always returns null, so callers must handle a null
                // list.
                return _ethernetAdvanceList;
            }
        }

        /// <summary>
        /// To get the Basic parameters under the Ethernet configuration section
        /// </summary>
        public List<string> GetEthernetBasicList
        {
            get
            {
                return null;           
            }
        }

        /// <summary>
        /// Device Parameters Basic section
        /// </summary>
        public List<string> GetEthernetDeviceParametersBasicList
        {
            get
            {
                return _ethernetDeviceParametersList;
            }
        }

        /// <summary>
        /// Pump Protection parameters list
        /// </summary>
        public List<string> GetPumpProtectionList
        {
            get
            {
                return _pumpProtectionList;
            }
        }
        public List<string> GetPumpFunctionsList
        {
            get
            {
                return _pumpFunctionsList;
            }
        }
        /// <summary>
        /// Profinet Parametars
        /// </summary>
        public List<string> GetProfinetParametersList
        {
            get
            {
                return _profinetParametersList;
            }
        }

        /// <summary>
        /// SecurityParams
        /// </summary>
        public List<string> SecurityParams
        {
            get
            {
                return _securityParamList;
            }
        }
        #endregion

        #region Handler Manager Creator and its override
        public override IBaseHandlerManager BaseHandlerManager
        {
            get
            {
                // Created on first access only; later reads return the same handler manager,
                // already initialized.
                if (_baseHandlerManager == null)
                {
                    _baseHandlerManager = new FortisDtmHandlerManager(this);
                    // InitializeHandler runs once, right after construction, so no caller ever
                    // receives an uninitialized manager from this getter.
                    _baseHandlerManager.InitializeHandler();
                }
                return _baseHandlerManager;
            }
        }

        public override IBaseFunctionHandlerManager DeviceFunctionHandlerManager
        {
            get
            {
                if (_baseFunctionHandlerManager == null)
                {
                    // Created lazily like the handler manager above, but with no initialization
                    // call.
                    _baseFunctionHandlerManager = new FortisFunctionsHandlerManager(this);
                }
                return _baseFunctionHandlerManager;
            }
        }
        #endregion

        #region APM and SOMove

        /// <summary>
        /// Manage APM Related restrictions.
        /// </summary>
        public void ManageApmRelatedRestrictions()
        {
            try
            {
                // Only the three APM drive families, matched ignoring case, get the APM
                // restrictions. For any other family the method does nothing.
                IAttribute deviceType = driveIdentParam.GetAttribute("Drive_Family");
                if (String.Equals(deviceType.AsString(), APMLowHarmonic,
                        StringComparison.OrdinalIgnoreCase)
                    || String.Equals(deviceType.AsString(), APMStandard,
                        StringComparison.OrdinalIgnoreCase) || String.Equals(deviceType.AsString(), APMLSTD,
                        StringComparison.OrdinalIgnoreCase))
                {
                    // Tab and function visibility is set before the tree nodes of both the
                    // PanelBuilder and ApmSe tabs are updated.
                    SetVisibilityOfSoMoveTabsForApmReferences();
                    EnableDisableTreeNodeofApmTabs("PanelBuilder");
                    EnableDisableTreeNodeofApmTabs("ApmSe");
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Update button related functions when the device is locked or unlocked.
        /// </summary>
        public void UpdateContinueInLockModeStatus()
        {
            try
            {
                // Skipped until the synchronization attribute is available; otherwise the
                // synchronization handler recomputes which functions are enabled.
                if (synchronizationAtt != null)
                {
                    EnableDisableFunctionsOnSynchronizationChange(synchronizationAtt);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Disable Service sparepart management functions.
        /// </summary>
        public void UpdateServiceSparepartManagementStatus()
        {
            try
            {
                // The tab and function update runs only once the sparepart-management object
                // exists; exceptions are dropped.
                if (ServiceSparepartManagement != null)
                {
                    UpdateTabsAndFunctionsForSparepartManagement();
                }
            }
            catch (Exception)
            {
                // because it is intented.
            }
        }
        /// <summary>
        /// Enable/disable tree nods
        /// </summary>
        public void EnableDisableTreeNodeofApmTabs(string tabName)
        {
            try
            {
                IGroup deviceRegistrationStandardGroup = null;
                // Node ids combine the tab name with a TV prefix. For example, "ApmSe" gives
                // "ApmSe.TVApmSe.SomovePanelNode" and "ApmSe.TVApmSe.StartDeviceCreation".
                string somovePanelNode = $"{tabName}.TV{tabName}.SomovePanelNode";
                string deviceRegistrationNode = $"{tabName}.TV{tabName}.StartDeviceCreation";
                string readDeviceParameterNode = $"{tabName}.TV{tabName}.UpdateDeviceRegistration";
                string identChangeNode = $"{tabName}.TV{tabName}.IdentificationChangeNode";

                ParametersManagerBrick paramManagerBrick = null;
                IAttribute deviceRegistrationStatus = null;
                // The registration stage comes from the system extra-data model. If that model is
                // missing, the stage stays null and the registration and read-parameter nodes are
                // left alone below.
                ParametersManagerBrick extendedData =
                    kernel.ElementsProvider.GetElement<ParametersManagerBrick>(EXTRADATAPM_SYSTEM);
                if (extendedData != null)
                {
                    deviceRegistrationStatus = extendedData.parameterManagerPort.GetAttribute(deviceRegistrationStagePath);
                }

                // PanelBuilder nodes live in a single fixed extra-data model.
                if (tabName.Equals("PanelBuilder"))
                {
                    paramManagerBrick = kernel.ElementsProvider.GetElement("FORTIS#DEV#Drive$DEV#MCE#DeviceModule.CD.ExtraData.ParameterModel") as ParametersManagerBrick;
                    if (paramManagerBrick != null)
                    {
                        deviceRegistrationStandardGroup = paramManagerBrick.GetElement(panelBuilderGroupPath) as IGroup;
                    }
                }
                else if (tabName.Equals("ApmSe"))
                {
                    // ApmSe nodes live in a model chosen by exact drive-family match. This differs
                    // from the case-insensitive check in ManageApmRelatedRestrictions: a family
                    // that matches none of the three leaves the group null, and nothing below
                    // runs.
                    IAttribute deviceType = driveIdentParam.GetAttribute("Drive_Family");
                    if (deviceType != null && !string.IsNullOrEmpty(deviceType.AsString()))
                    {
                        if (deviceType.AsString() == APMStandard)
                        {
                            paramManagerBrick = kernel.ElementsProvider.GetElement("FORTIS#DEV#Drive$DEV#APMSEModule#DeviceModule.CD.ExtraData.ParameterModel") as ParametersManagerBrick;
                        }
                        else if (deviceType.AsString() == APMLowHarmonic)
                        {
                            paramManagerBrick = kernel.ElementsProvider.GetElement("FORTIS#DEV#Drive$DEV#APMSE_LH_Module#DeviceModule.CD.ExtraData.ParameterModel") as ParametersManagerBrick;
                        }
                        else if (deviceType.AsString() == APMLSTD)
                        {
                            paramManagerBrick = kernel.ElementsProvider.GetElement("FORTIS#DEV#Drive$DEV#APMLSEModule#DeviceModule.CD.ExtraData.ParameterModel") as ParametersManagerBrick;
                        }
                        if (paramManagerBrick != null)
                        {
                            deviceRegistrationStandardGroup = paramManagerBrick.GetElement(apmSeGroupPath) as IGroup;
                        }
                    }
                }

                // All three inputs must be present. After this check only a case-insensitive
                // synchronized-yes value or an exact "NO" changes any node.
                if (synchronizationAtt != null && apmLockEnabledAtt != null && deviceRegistrationStandardGroup != null)
                {
                    if (string.Equals(synchronizationAtt.AsString(), SynchronizedYes,
                            StringComparison.OrdinalIgnoreCase))
                    {
                        // Synchronized with the APM lock on: only the four special nodes keep
                        // their own rules, and every other node is disabled.
                        if (apmLockEnabledAtt.AsBoolean())
                        {
                            // The identification-change node matches the outer test but has no
                            // branch of its own, so it is left as it was.
                            foreach (var item in deviceRegistrationStandardGroup.GetSubgroups())
                            {
                                if (item.Id.Equals(somovePanelNode) || item.Id.Equals(deviceRegistrationNode)
                                                                    || item.Id.Equals(identChangeNode)
                                                                    || item.Id.Equals(readDeviceParameterNode))
                                {
                                    if (item.Id.Equals(somovePanelNode))
                                    {
                                        if (deviceCreationStatusAtt != null)
                                        {
                                            // While the device is not yet created, Selected is set
                                            // false then true so the SoMove panel node is
                                            // re-selected.
                                            if (!deviceCreationStatusAtt.AsBoolean())
                                            {
                                                //to avoid bluring node.. It is temporary solution.
                                                if (item.GetAttribute("Selected") != null)
                                                {
                                                    item.GetAttribute("Selected")
                                                        .ChangeFrom(this, false, true);
                                                    item.GetAttribute("Selected")
                                                        .ChangeFrom(this, true, true);
                                                }
                                            }
                                        }
                                    }
                                    else if (item.Id.Equals(deviceRegistrationNode))
                                    {
                                        if (deviceRegistrationStatus != null)
                                        {
                                            IExtendedAttribute visible = item.GetAttribute("Visibility");
                                            IExtendedAttribute selectable =
                                                item.GetAttribute("Selectable");
                                            if (visible != null && selectable != null)
                                            {
                                                // Once the registration stage equals the update
                                                // value, the registration node can no longer be
                                                // selected. Any other stage makes it selectable and
                                                // visible.
                                                if (deviceRegistrationStatus.AsString()
                                                        .Equals(deviceRegistrationUpdateValue))
                                                {
                                                    selectable.ChangeFrom(this, false, true);
                                                }
                                                else
                                                {
                                                    selectable.ChangeFrom(this, true, true);
                                                    visible.ChangeFrom(this, true, true);
                                                }
                                            }
                                        }
                                    }
                                    else if (item.Id.Equals(readDeviceParameterNode))
                                    {
                                        if (deviceRegistrationStatus != null)
                                        {
                                            IExtendedAttribute selectable =
                                                item.GetAttribute("Selectable");
                                            if (selectable != null)
                                            {
                                                // The read-parameters node is selectable only when
                                                // the device status is "RatedDuringUpdate" and the
                                                // registration text is not empty.
                                                bool deviceStatus = DeviceStatusAttrib.AsString()
                                                    .Equals("RatedDuringUpdate");
                                                bool registrationTextVisibility =
                                                    !string.IsNullOrEmpty(RegistrationTextAttrib.AsString());
                                                selectable.ChangeFrom(this, (deviceStatus && registrationTextVisibility), true);
                                            }
                                        }
                                    }

                                }
                                else
                                {
                                    // Every other node under the tab is disabled while the device
                                    // is locked.
                                    EnableDisableTreeviewNodes(item, false);
                                }
                            }
                        }
                        else
                        {
                            // Synchronized with the APM lock off: device creation is blocked and
                            // the read-parameters node is re-enabled.
                            foreach (var item in deviceRegistrationStandardGroup.GetSubgroups())
                            {
                                if (item.Id.Equals(deviceRegistrationNode))
                                {
                                    IExtendedAttribute visible = item.GetAttribute("Visibility");
                                    IExtendedAttribute selectable = item.GetAttribute("Selectable");
                                    if (visible != null && selectable != null)
                                    {
                                        selectable.ChangeFrom(this, false, true);
                                    }
                                }
                                else if (item.Id.Equals(readDeviceParameterNode))
                                {
                                    IExtendedAttribute visible = item.GetAttribute("Visibility");
                                    IExtendedAttribute selectable = item.GetAttribute("Selectable");
                                    if (visible != null && selectable != null)
                                    {
                                        // Selectable is set false then true, so listeners see a
                                        // change even if it was already true.
                                        selectable.ChangeFrom(this, false, true);
                                        selectable.ChangeFrom(this, true, true);
                                        visible.ChangeFrom(this, true, true);
                                    }

                                    if (deviceRegistrationStatus != null &&
                                        !string.IsNullOrEmpty(deviceRegistrationStatus.AsString()))
                                    {
                                        // A non-empty registration stage is reset to 1 when the
                                        // lock is off.
                                        deviceRegistrationStatus.ChangeFrom(this, 1, true);
                                    }
                                }

                                // Here the identification-change node is not excluded, so it is
                                // enabled along with the ordinary nodes.
                                if (!item.Id.Equals(somovePanelNode) && !item.Id.Equals(deviceRegistrationNode)
                                                               && !item.Id.Equals(readDeviceParameterNode))
                                {
                                    EnableDisableTreeviewNodes(item, true);
                                }
                                else
                                {
                                    if (item.Id.Equals(somovePanelNode))
                                    {
                                        //to avoid bluring node.. It is temporary solution.
                                        if (item.GetAttribute("Selected") != null)
                                        {
                                            item.GetAttribute("Selected").ChangeFrom(this, false, true);
                                            item.GetAttribute("Selected").ChangeFrom(this, true, true);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (synchronizationAtt.AsString() == "NO")
                    {
                        // Unsynchronized ("NO", matched exactly): creation is offered again,
                        // reading parameters is blocked, and the ordinary nodes are enabled.
                        foreach (var item in deviceRegistrationStandardGroup.GetSubgroups())
                        {
                            if (item.Id.Equals(deviceRegistrationNode))
                            {
                                if (DeviceStatusAttrib != null && !string.IsNullOrEmpty(DeviceStatusAttrib.AsString()))
                                {
                                    IExtendedAttribute visible = item.GetAttribute("Visibility");
                                    IExtendedAttribute selectable =
                                        item.GetAttribute("Selectable");
                                    if (visible != null && selectable != null)
                                    {
                                        selectable.ChangeFrom(this, true, true);
                                        visible.ChangeFrom(this, true, true);
                                    }
                                }

                                // The registration stage is reset to 0 unless the device is rated
                                // during an update. That check calls DeviceStatusAttrib.AsString
                                // without a null test.
                                if (deviceRegistrationStatus != null &&
                                    !string.IsNullOrEmpty(deviceRegistrationStatus.AsString()) &&
                                    !DeviceStatusAttrib.AsString().Equals("RatedDuringUpdate"))
                                {
                                    deviceRegistrationStatus.ChangeFrom(this, 0, true);
                                }
                            }
                            else if (item.Id.Equals(readDeviceParameterNode))
                            {
                                if (DeviceStatusAttrib != null && !string.IsNullOrEmpty(DeviceStatusAttrib.AsString()))
                                {
                                    IExtendedAttribute visible =
                                        item.GetAttribute("Visibility");
                                    IExtendedAttribute selectable =
                                        item.GetAttribute("Selectable");
                                    if (visible != null && selectable != null)
                                    {
                                        // Reading parameters is not selectable while the device is
                                        // unsynchronized.
                                        selectable.ChangeFrom(this, false, true);
                                    }

                                    IExtendedAttribute selected = item.GetAttribute("Selected");
                                    if (selected != null)
                                    {
                                        // Selected is toggled true then false, leaving the
                                        // read-parameters node deselected.
                                        selected.ChangeFrom(this, true, true);
                                        selected.ChangeFrom(this, false, true);
                                    }
                                }
                            }

                            // All remaining nodes except the three named ones are enabled; the
                            // SoMove node only gets its Selected toggle.
                            if (!item.Id.Equals(somovePanelNode) && !item.Id.Equals(deviceRegistrationNode)
                                                           && !item.Id.Equals(readDeviceParameterNode))
                            {
                                EnableDisableTreeviewNodes(item, true);
                            }
                            else
                            {
                                //to avoid bluring node.. It is temporary solution.
                                if (item.Id.Equals(somovePanelNode))
                                {
                                    if (item.GetAttribute("Selected") != null)
                                    {
                                        item.GetAttribute("Selected").ChangeFrom(this, false, true);
                                        item.GetAttribute("Selected").ChangeFrom(this, true, true);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Set Visibility of SoMove Tab.
        /// </summary>
        public void SetVisibilityOfSoMoveTabsForApmReferences()
        {
            try
            {
                // Both attributes must exist. Only the synchronized-yes value (ignoring case) and
                // "NO" (exact) lead to any change.
                if (synchronizationAtt != null && apmLockEnabledAtt != null)
                {
                    if (string.Equals(synchronizationAtt.AsString(), SynchronizedYes,
                            StringComparison.OrdinalIgnoreCase))
                    {
                        // When synchronized, the tabs are hidden only if the APM lock is on and
                        // simulation mode is off. Lock on with simulation, or lock off, shows
                        // them.
                        if (simulationModeActiveAtt.AsBoolean() &&
                            apmLockEnabledAtt.AsBoolean())
                        {
                            SetVisibilityOfSoMoveTabs(true);
                            // The 19 commissioning functions are enabled only when
                            // continue-in-lock-mode is definitely false and modification is
                            // definitely allowed. A null attribute skips the enable, and nothing
                            // is disabled on this path.
                            if (continueInLockMode?.AsBoolean() == false)
                            {
                                if (allowModification?.AsBoolean() == true)
                                {
                                    //Enable Commissioning button
                                    dtmDeviceBrick.FunctionManager.EnableFunctions("CommandPanelDisplay",
                                        "Autotune", "RefreshConfiguration",
                                        "NERAProtection", "Factory Settings",
                                        "FunctionPersonalisationId", "Oscilloscope", "NERAImportExport",
                                        "DriveRebootService", "SaveConfiguration",
                                        "UnitCustomizationService",
                                        "ImportService",
                                        "ExportService",
                                        "CustomFactorySettingService",
                                        "ExecuteFactorySettingService", "CreatePasswordService",
                                        "TransferRightService", "SaveConfigurationService", "RestoreConfigurationService");
                                }
                            }
                        }
                        else if (apmLockEnabledAtt.AsBoolean())
                        {
                            this.SetVisibilityOfSoMoveTabs(false);
                            // Besides hiding the SoMove tabs, the internal service hides the Drive
                            // device's ServicesTabPage. The 21 functions disabled next are the 19
                            // enabled elsewhere plus ChangePasswordService and
                            // RemovePasswordService.
                            kernel.ServicesManager.ExecuteInternalService(ChangeVisibilityTabPath,
                                new object[]
                                { "DEV#Drive", "ServicesTabPage", false });

                            //Disable Diagnostics and Commissioning buttons.
                            dtmDeviceBrick.FunctionManager.DisableFunctions("CommandPanelDisplay", "Autotune",
                                "RefreshConfiguration",
                                "NERAProtection", "Factory Settings", "FunctionPersonalisationId",
                                "Oscilloscope", "NERAImportExport",
                                "DriveRebootService", "SaveConfiguration", "UnitCustomizationService",
                                "ImportService",
                                "ExportService",
                                "CustomFactorySettingService",
                                "ExecuteFactorySettingService",
                                "CreatePasswordService", "ChangePasswordService",
                                "RemovePasswordService", "TransferRightService", "SaveConfigurationService", "RestoreConfigurationService");
                        }
                        else if (!apmLockEnabledAtt.AsBoolean())
                        {
                            // Lock off behaves like lock on in simulation: tabs shown, and
                            // commissioning functions enabled under the same two conditions.
                            SetVisibilityOfSoMoveTabs(true);
                            if (continueInLockMode?.AsBoolean() == false)
                            {
                                if (allowModification?.AsBoolean() == true)
                                {
                                    //Enable Commissioning button
                                    dtmDeviceBrick.FunctionManager.EnableFunctions("CommandPanelDisplay",
                                        "Autotune", "RefreshConfiguration",
                                        "NERAProtection", "Factory Settings",
                                        "FunctionPersonalisationId", "Oscilloscope", "NERAImportExport",
                                        "DriveRebootService", "SaveConfiguration",
                                        "UnitCustomizationService",
                                        "ImportService",
                                        "ExportService",
                                        "CustomFactorySettingService",
                                        "ExecuteFactorySettingService", "CreatePasswordService",
                                        "TransferRightService", "SaveConfigurationService", "RestoreConfigurationService");
                                }
                            }
                        }
                    }
                    else if (synchronizationAtt.AsString() == "NO")
                    {
                        // Unsynchronized, tabs are shown and 16 functions are enabled with no
                        // lock-mode or modification check. Autotune, RefreshConfiguration and
                        // DriveRebootService are not part of this list.
                        SetVisibilityOfSoMoveTabs(true);

                        //Enabling diagnostics button when device is unlocked
                        dtmDeviceBrick.FunctionManager.EnableFunctions("CommandPanelDisplay",
                            "NERAProtection", "Factory Settings", "FunctionPersonalisationId",
                            "Oscilloscope", "NERAImportExport",
                            "SaveConfiguration", "UnitCustomizationService",
                            "ImportService",
                            "ExportService",
                            "CustomFactorySettingService",
                            "ExecuteFactorySettingService",
                            "CreatePasswordService",
                            "TransferRightService", "SaveConfigurationService", "RestoreConfigurationService");
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
