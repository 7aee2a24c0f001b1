/*
 * Prepares the brick to work with its device model by wiring it to a long list of attributes,
 * mostly taken from the extra-data parameter manager port, the RAM configuration and the device
 * model. Pretreatments caches these attributes in fields, attaches change handlers to many of
 * them, and builds lookup data: persisted group names, mutable parameter lists, Ethernet, Profinet
 * and security parameter ids, the monitored parameter set and a Modbus address map. Once the
 * attributes are cached, it calls follow-up updates that act on the model. The block that needs
 * the port, the device model and the RAM configuration all present is skipped as a whole when any
 * of the three is null. isInPretreatmentsMode is raised at entry and lowered either after the
 * follow-up updates or in the catch block. Handlers are attached with += and are not removed in
 * this method, so each further call attaches them again.
 */
using CommonParameterTemplates;
using FortisParametersManager.Properties;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Descriptors;
using ParametersManager.Valorizations.Configurations;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace FortisParametersManager
{
    /// <summary>
    /// FortisParametersManagerBrick is a brick that exports as services the Dtm Parameter Manager services.
    /// </summary>
    public partial class FortisParametersManagerBrick : CommonDtmComponent.CommonDtmParameterManager.DtmParameterManagerBrick, ArchitectureLayer.Services.IAsynchronousServiceLauncher
    {
        #region protected methods
       

        /// <summary>
        /// Pretreatments are operations on device model which purpose is for example to copy a value from one parameter to another.       
        /// </summary>
        /// <remarks>
        /// Pretreatments are applied only on the Model root, not on device configurations.
        /// It is recommended however to perform more precisely pretreatments in the DtmConfigurationManagerBrick via the Pretreatments abstract method.
        /// </remarks>
        protected virtual void Pretreatments(bool bConfLoading)
        {
            // Everything runs inside one try. An exception at any step jumps to the catch, so the
            // fields after that step stay unassigned and their handlers are never attached.
            try
            {                
                // Both flags are raised before any attribute is read or written, so every
                // ChangeFrom call and handler run during the wiring happens while they are set.
                bParameterInitialisationInProgress = true;
                isInPretreatmentsMode = true;
                provider = deviceModel;
                // The device brick is looked up only on the first call and reused after that. Its
                // element id comes from formatting deviceBrickId with kernel.DomainId.
                if (dtmDeviceBrick == null)
                {
                    dtmDeviceBrick = kernel.ElementsProvider.GetElement<RENLAVO.SysDev.Architecture.DeviceBrick>(string.Format(deviceBrickId, kernel.DomainId));
                }
                // Both ports come from _baseHandlerManager. Most uses of the extra-data port below
                // are guarded by a null check or by ?., so a missing port yields null fields
                // rather than an exception.
                systExtraPMPort = _baseHandlerManager.GetExtraDataParameterManagerPort();
                systDevicePMPort = _baseHandlerManager.GetSystemDeviceParameterManagerPort();
                
                // Access to attribute value of protocol selection
                currentComProtocol = systExtraPMPort?.GetAttribute(CURRENT_COMM_PROTOCOL);

                // Each missing model, configuration or parameter skips only its own part. The
                // later parts still run.
                if (systExtraPMPort != null)
                {
                    IModel model = systExtraPMPort.GetModel(ENVIRONEMENT_MODEL_ID);
                    if (model != null)
                    {
                        IConfiguration configuration = model.GetConfiguration(DEVICE_STATES_CONFIG); 
                        if (configuration != null)
                        {
                            IParameter parameter;
                            // Modification of the current injection attribute
                            parameter = configuration.GetParameter(CURRENT_INJECTION);
                            currentDCInjection = parameter.GetAttribute("value");
                            if (currentDCInjection != null)
                            {
                                currentDCInjection.ValueChanged += currentInjectionAttribute_ValueChanged;
                            }
                            // Modification of the motor running status attribute
                            parameter = configuration.GetParameter(MOTOR_RUNNING);
                            motorRunningStatus = parameter.GetAttribute("value");
                            motorRunningStatus.ValueChanged += motorRunningAtt_ValueChanged;
                        }
                        // continueInLockMode is only cached. No change handler is attached to it.
                        var protectionConfiguration = model.GetConfiguration("ProtectionStates");
                        if (protectionConfiguration != null)
                        {
                            IParameter continueInLockModeParam = protectionConfiguration.GetParameter("ContinueInLockMode");
                            if (continueInLockModeParam != null)
                            {
                                continueInLockMode = continueInLockModeParam.GetAttribute("value");
                            }
                        }

                        // DEVICE_STATES_CONFIG is looked up again on the same model, so this block
                        // reads the same configuration as the one above.
                        var deviceStateConfiguration = model.GetConfiguration(DEVICE_STATES_CONFIG);
                        if (deviceStateConfiguration != null)
                        {
                            IParameter serviceSparepart = deviceStateConfiguration.GetParameter("IsServiceSparepartManagement");
                            if (serviceSparepart != null)
                            {
                                // The spare-part attribute is cached and subscribed only when the
                                // IsServiceSparepartManagement parameter exists.
                                ServiceSparepartManagement = serviceSparepart.GetAttribute("value");
                                ServiceSparepartManagement.ValueChanged += ServiceSparepartManagement_ValueChanged;
                            }
                        }
                    }
                }

                // Initialisation of mutable parameters list
                if (systExtraPMPort != null && deviceModel != null && ramConfiguration != null)
                {
                    // persistedGroupNames is rebuilt on every call. The Contains check keeps a
                    // single entry per id even if two groups share one.
                    persistedGroupNames = new List<string>();
                    foreach (IGroup group in deviceModel.GetGroups())
                    {
                        if (group.IsPersistent)
                        {
                            if (!persistedGroupNames.Contains(group.Id))
                            {
                                persistedGroupNames.Add(group.Id);
                            }
                            // Only persistent groups are changed. Each one has Persisted set to
                            // false and gets five handlers, so parameter additions and removals,
                            // sub-group changes and clears on that group reach the brick.
                            group.Persisted = false;
                            group.OnParameterAdded += DeviceModelGroupModified;
                            group.OnParameterRemoved += DeviceModelGroupModified;
                            group.OnSubGroupAdded += DeviceModelSubGroupAddedOrRemoved;
                            group.OnSubGroupRemoved += DeviceModelSubGroupAddedOrRemoved;
                            group.OnGroupCleared += DeviceModelGroupCleared;
                        }
                    }
                    // A RAM parameter joins the mutable lists only when it is a DeviceParameter
                    // and has a MutableValue attribute that is an IExtendedAttribute whose string
                    // equals GatingOff. The two lists are appended to together, and they are not
                    // cleared here.
                    foreach (IParameter parameter in ramConfiguration.GetParameters())
                    {
                        DeviceParameter deviceParameter = parameter as DeviceParameter;
                        if (deviceParameter != null)
                        {
                            IExtendedAttribute mutableValueAttribute = parameter.GetAttribute("MutableValue") as IExtendedAttribute;
                            if (mutableValueAttribute != null)
                            {
                                string mutableValueAttStringValue = mutableValueAttribute.AsString();
                                if (mutableValueAttStringValue != null && mutableValueAttStringValue == GatingOff)
                                {
                                    // The read-only property of the parameter's Value attribute is
                                    // stored, not the attribute itself.
                                    m_MutableParameterList.Add(deviceParameter.GetAttribute("Value").GetProperty(PropertyReadonly));
                                    m_MutableParameterIdList.Add(deviceParameter.Id);
                                }
                            }
                        }
                    }

                    editingMode = systExtraPMPort.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#EditingMode");
                    if (editingMode != null)
                    {
                        editingMode.ValueChanged += editingMode_ValueChanged;
                    }
                    compMode = systExtraPMPort.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#SupportsCompareEx");
                    // compMode is written only when its string form differs from "6". When it
                    // already holds that value, no change is made.
                    if (compMode != null && compMode.ToString() != "6")
                    {
                        compMode.ChangeFrom(this, "6", true);
                    }
                    allowModification = systExtraPMPort.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#AllowModification");
                    presetActive = systExtraPMPort.GetAttribute(PresetConfigPath);
                    if (allowModification != null)
                    {
                        allowModification.ValueChanged += allowModification_ValueChanged;
                        // The menu state is set once from the current value. Later changes reach
                        // allowModification_ValueChanged.
                        UpdateDeviceMenuState(allowModification.AsBoolean());
                    }

                    currentOperationLabelAttribute = systExtraPMPort.GetAttribute(CurrentoperationLabel) as StringAttribute;
                    if (currentOperationLabelAttribute != null)
                    {
                        // The label shows the initializing text during the wiring. It is set back
                        // to an empty string after isInPretreatmentsMode is lowered.
                        currentOperationLabelAttribute.ChangeFrom(this, Properties.Resources.INITIALIZING_PARAMETERS, true);
                    }
                    // The as cast gives null when the attribute is missing or is not a
                    // BooleanAttribute.
                    rollingAttrib = systExtraPMPort.GetAttribute(RollingModeattr) as BooleanAttribute;
                    connexionAttribute = systExtraPMPort.GetAttribute(AttributeConnexionPath);
                    currentUCAttribute = systExtraPMPort.GetAttribute(CurrentUcPath);
                    deviceCreationStatusAtt = systExtraPMPort.GetAttribute(deviceCreationStatusAttribPath);
                    synchronizationAtt = systExtraPMPort.GetAttribute(SynchronizationStatusAttributPath);
                    if (synchronizationAtt != null)
                    {
                        synchronizationAtt.ValueChanged += synchronizationAtt_ValueChanged;
                    }
                    apmLockEnabledAtt = systExtraPMPort.GetAttribute(apmLockenabledAttribPath);
                    simulationModeActiveAtt = systExtraPMPort.GetAttribute(simulationModeActiveAttribPath);
                    DeviceStatusAttrib = systExtraPMPort.GetAttribute(DeviceStatusPath);
                    RegistrationTextAttrib = systExtraPMPort.GetAttribute(RegistrationTextDataPath);
                    if (connexionAttribute != null)
                    {
                        connexionAttribute.ValueChanged += connexionAttribute_ValueChanged;
                    }

                    // These four Value attributes are read from the RAM configuration by parameter
                    // id.
                    cnfsAttribute = ramConfiguration.GetParameter("CNFS").GetAttribute("Value");
                    cnf1Attribute = ramConfiguration.GetParameter("CNF1").GetAttribute("Value");
                    cnf2Attribute = ramConfiguration.GetParameter("CNF2").GetAttribute("Value");

                    chmAttribute = ramConfiguration.GetParameter("CHM").GetAttribute("Value");

                    // Changes to CNF1, CNF2 and CHM all go to UpdateConfigurationMode. A change to
                    // CNFS goes to SetActiveConfiguration instead.
                    cnf1Attribute.ValueChanged += UpdateConfigurationMode;
                    cnf2Attribute.ValueChanged += UpdateConfigurationMode;
                    chmAttribute.ValueChanged += UpdateConfigurationMode;

                    cnfsAttribute.ValueChanged += SetActiveConfiguration;

                    // CGTY is optional. Its Value attribute is cached only when the parameter
                    // exists, and no handler is attached to it.
                    var cgtyParameter = ramConfiguration.GetParameter("CGTY");
                    if (cgtyParameter != null)
                    {
                        cgtyAttribute = cgtyParameter.GetAttribute("Value");
                    }

                    dtmSyncAttribute = systExtraPMPort.GetAttribute(DtmSyncAttbValuePath);

                    if (dtmSyncAttribute != null)
                    {
                        dtmSyncAttribute.ValueChanged += dtmSyncAttribute_ValueChanged;
                    }

                    // The refresh-status attribute comes from the function manager's parameter
                    // manager, not from the extra-data port. It is skipped when the function
                    // manager or its manager is null.
                    if (functionManager != null && functionManager.parametersManager != null)                  
                    {
                        refreshConfigStatusAtb = functionManager.parametersManager.GetAttribute(RefreshConfiStatusAtbPath);
                        if (refreshConfigStatusAtb != null)
                        {                            
                            refreshConfigStatusAtb.ValueChanged += refreshConfigStatusAtb_ValueChanged;
                        }
                    }

                    // GpObject runs before the unit dictionary is filled and before the RAM
                    // configuration pretreatment below.
                    fortisParameterHandler.GpObject();

                    if (deviceModel != null)
                    {
                        IConfiguration unitConfiguration = deviceModel.GetConfiguration(ConfUnitId);
                        if (unitConfiguration != null)
                        {
                            foreach (IParameter parameter in unitConfiguration.GetParameters())
                            {
                                // The dictionary keeps the first parameter seen for each id. Later
                                // duplicates, and entries added by an earlier call, are never
                                // replaced.
                                if (!dicoUnitParameterById.ContainsKey(parameter.Id))
                                {
                                    dicoUnitParameterById.Add(parameter.Id, parameter);
                                }
                            }
                        }

                        if (ramConfiguration != null)
                        {
                            // The handler is first initialized from the current configuration and
                            // then from the linked one. GpOfRAM is computed from the RAM
                            // configuration's id and stored before ConfigurationPretreatment
                            // receives it together with bConfLoading and false.
                            fortisParameterHandler.InitializeFromCurrentConfiguration();
                            fortisParameterHandler.InitializeFromLinkedParamConfiguration();
                            GpOfRAM = GetGpForConfig(ramConfiguration.Id);
                            ConfigurationPretreatment(bConfLoading, ramConfiguration, false, GpOfRAM);
                            ramConfiguration.GetParameter("VGP").GetAttribute("Value");
                        }

                        #region Ethernet Parameters
                        // The Ethernet groups each add their parameter ids to their own list. A
                        // missing group leaves its list as it was, and existing entries are kept.
                        IGroup ethernetParameterAdvanced = deviceModel.GetGroup("EthernetParameterAdvancedGroup");
                        if (ethernetParameterAdvanced != null)
                        {
                            foreach (IParameter parameter in ethernetParameterAdvanced.GetParameters())
                            {
                                _ethernetAdvanceList.Add(parameter.Id);
                            }
                        }
                        #endregion

                        #region Ethernet Parameters
                        IGroup ethernetParameterOption = deviceModel.GetGroup("EthernetParameterOptionGroup");
                        if (ethernetParameterOption != null)
                        {
                            foreach (IParameter parameter in ethernetParameterOption.GetParameters())
                            {
                                _optionEthernetParametersList.Add(parameter.Id);
                            }
                        }
                        #endregion
                        #region Profinet Parameters
                        // Unlike the other group lists, the Profinet list skips parameters whose
                        // Id is null.
                        IGroup profinetParameterOption = deviceModel.GetGroup("ProfinetSettingParameterList");
                        if (profinetParameterOption != null)
                        {
                            foreach (IParameter parameter in profinetParameterOption.GetParameters())
                            {
                                if (parameter.Id != null)
                                {
                                    _profinetParametersList.Add(parameter.Id);
                                }
                            }
                        }
                        #endregion

                        #region Device Ethernet Parameters
                        IGroup ethernetDeviceParameters = deviceModel.GetGroup("EthernetDeviceParameterGroup");
                        if (ethernetDeviceParameters != null)
                        {
                            foreach (IParameter parameter in ethernetDeviceParameters.GetParameters())
                            {
                                _ethernetDeviceParametersList.Add(parameter.Id);
                            }
                        }
                        #endregion

                        // Every non-null parameter of the security configuration adds its id.
                        // Among those that are CALSecurityPolicyParameters, only
                        // SecurityPolicyPrmOption and SecurityPolicyPrmDpac have their SlotId set
                        // to CAL_DPAC; the others keep their slot.
                        IConfiguration securityPolicyConfig = deviceModel.GetConfiguration("SecurityPolicyConfiguration");
                        if (securityPolicyConfig != null)
                        {
                            foreach (IParameter parameter in securityPolicyConfig.GetParameters())
                            {
                                if (parameter != null)
                                {
                                    _securityParamList.Add(parameter.Id);
                                    CALSecurityPolicyParameters calSecurityParam = parameter as CALSecurityPolicyParameters;
                                    if (calSecurityParam != null)
                                    {
                                        if (calSecurityParam.Id == "SecurityPolicyPrmOption" || calSecurityParam.Id == "SecurityPolicyPrmDpac")
                                        {
                                            calSecurityParam.SlotId = ArchitectureLayer.SecureCommunication.SlotId.CAL_DPAC;
                                        }
                                    }
                                }
                            }
                        }
                        IGroup monitoring = deviceModel.GetGroup("MonitoringParameterList");
                        // When the monitoring handler already has a monitored parameter set, that
                        // set is used and the group pretreatments are skipped. When it returns
                        // null, three monitoring groups and two IO groups are pretreated here
                        // instead.
                        if (_baseHandlerManager.DtmMonitoringParameterHandlerV2.GetMonitoredParameters() != null)
                        {
                            monitoredParameters = _baseHandlerManager.DtmMonitoringParameterHandlerV2.GetMonitoredParameters();
                        }
                        else
                        {
                            MonitoringGroupPretreatments("MonitoringParameterList");
                            MonitoringGroupPretreatments("OperateMonitoringSupportedParameters");
                            MonitoringGroupPretreatments("OperateIOSupportedParameters");
                            IoGroupPretreatments("OperateIOSupportedParameters");
                            IoGroupPretreatments("OperateAllIOAnalogParameters");
                        }

                        // Every configured IO group is pretreated, whichever branch ran above. In
                        // the null branch, a group already treated above is treated again if it
                        // also appears in ListOfIOGroups.
                        foreach (string configuredIoGroupId in _baseHandlerManager.DtmMonitoringParameterHandlerV2.ListOfIOGroups)
                        {
                            IoGroupPretreatments(configuredIoGroupId);
                        }

                        // Range checking is switched off on the Value attribute only for group
                        // parameters whose id is in monitoredParameters. A parameter with no Value
                        // attribute or no range is left alone.
                        if (monitoring != null)
                        {
                            foreach (IParameter parameter in monitoring.GetParameters())
                            {
                                string idOfParameter = parameter.Id;
                                if (monitoredParameters.Contains(idOfParameter))
                                {
                                    IAttribute attribute = parameter.GetAttribute("Value");
                                    if (attribute != null && attribute.Range != null)
                                    {
                                        attribute.Range.CheckRangeEnabled = false;
                                    }
                                }
                            }
                        }

                        IGroup diagnosticGroup = deviceModel.GetGroup("Monitoring");
                        if (diagnosticGroup != null)
                        {                            
                            // Range checks are disabled across the whole Monitoring group, not
                            // only for the monitored ids.
                            DisableRangeCheck(diagnosticGroup);                                                                                                             
                        }

                        //To update the paramters to the current protocol on first download
                        UpdateCurrentProtocol("IOScanningConfiguration");
                        UpdateCurrentProtocol("IOScanningConfigurationOption");
                        // Both IO-scanning configurations are updated to the current protocol
                        // before the brick parameters are updated with false.
                        UpdateBrickParameters(false);
                        // The RAM configuration is passed as both source and target, with Value
                        // and CusConf0Value as the attribute names.
                        CopyConfiguration("Value", "CusConf0Value", ramConfiguration, ramConfiguration);
                    }
                }
                // UpdateFdrStatus is outside the guarded block, so it runs even when the port, the
                // model or the RAM configuration is missing.
                UpdateFdrStatus();

                if (systExtraPMPort != null)
                {
                    showPersistCheckboxAttr = systExtraPMPort.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ShowPersistCheckbox");
                    isPS3FdtAttr = systExtraPMPort.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#IsPS3Fdt");
                    persistAttribute = systExtraPMPort.GetAttribute("MDL#ExtraDataPM|CFG#ErrorStaus|ATB#Persist");

                    // isPS3Fdt stays false when the attribute is missing. The checkbox is shown as
                    // its negation: when isPS3Fdt is true, ShowPersistCheckbox is set to false.
                    bool isPS3Fdt = false;
                    if (isPS3FdtAttr != null)
                    {
                        isPS3FdtAttr.ValueChanged += OnIsPS3FdtAttributeValueChanged;
                        isPS3Fdt = isPS3FdtAttr.AsBoolean();
                    }

                    if (showPersistCheckboxAttr != null)
                    {
                        showPersistCheckboxAttr.ChangeFrom(this, !isPS3Fdt);
                    }

                    if (persistAttribute != null)
                    {
                        // Three outcomes. When not PS3 and the attribute is false, it is written
                        // false again and diagnostic persistence is updated with false. When PS3,
                        // it is forced to true. When not PS3 and the attribute is already true,
                        // nothing is changed.
                        bool isAttributeLatched = persistAttribute.AsBoolean();
                        if (!isPS3Fdt && !isAttributeLatched)
                        {
                            persistAttribute.ChangeFrom(this, false, true);
                            UpdateDiagnosticParametersPersistance(false);
                        }
                        else if (isPS3Fdt)
                        {
                            persistAttribute.ChangeFrom(this, true, true);
                        }

                        // The handler is attached only after the writes above, so
                        // OnPersistAttributeValueChanged is not yet subscribed when those values
                        // are set.
                        persistAttribute.ValueChanged += OnPersistAttributeValueChanged;
                    }
                }

                var setParameterGroup = deviceModel.GetGroup("SetParametre");
                if (setParameterGroup != null)
                {
                    // The map is built only when GetParameters returns a List<IParameter>. Any
                    // other collection type leaves modbusAddressParameterId untouched by this
                    // call.
                    List<IParameter> setParameters = setParameterGroup.GetParameters() as List<IParameter>;
                    if (setParameters != null)
                    {
                        modbusAddressParameterId = new Dictionary<int, string>(setParameters.Count);
                        foreach (var param in setParameters)
                        {
                            int mbAdd;
                            var attribute = GetAttributeOfParameterFromRAM(param.Id, "mbAddress");
                            // Gaining some execution speed with loading numbers in invariant culture 
                            if (attribute != null &&
                                int.TryParse(attribute.AsString(), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out mbAdd) &&
                                !modbusAddressParameterId.ContainsKey(mbAdd))
                            {
                                // An entry is added only when mbAddress parses as an integer under
                                // the invariant culture. On a duplicate address the first
                                // parameter is kept: if two parameters both have mbAddress "100",
                                // only the first is mapped to 100.
                                modbusAddressParameterId.Add(mbAdd, param.Id);
                            }
                        }
                    }
                }
                // These attributes are read through ?., so they are null when the port is missing.
                // No handler is attached to any of them here.
                activeParameterSetAttribute = systExtraPMPort?.GetAttribute("MDL#Environment|CFG#SketchviewStates|PRM#ParameterSwitchingSet|ATB#ActiveSet");

                CmdAndRefRelatedRcbAttrib = systExtraPMPort?.GetAttribute("MDL#Environment|CFG#SketchviewStates|PRM#CmdAndRefRelatedParams|ATB#RcbActive");

                CmdAndRefRelatedRfcAttrib = systExtraPMPort?.GetAttribute("MDL#Environment|CFG#SketchviewStates|PRM#CmdAndRefRelatedParams|ATB#RfcActive");
                CmdAndRefRelatedFloAttrib = systExtraPMPort?.GetAttribute("MDL#Environment|CFG#SketchviewStates|PRM#CmdAndRefRelatedParams|ATB#FloActive");
                CmdAndRefRelatedCcsAttrib = systExtraPMPort?.GetAttribute("MDL#Environment|CFG#SketchviewStates|PRM#CmdAndRefRelatedParams|ATB#CcsActive");

                commandActiveAttribute = systExtraPMPort?.GetAttribute("MDL#Environment|CFG#ATVCommandState|PRM#State_IsConnected|ATB#command.state");
                switchingConfiguration = deviceModel.GetConfiguration("SwitchingEnumParameters");

                // Each attribute is read from the RAM parameter with the given id. Most use Value,
                // while the BRH ones use the editing attribute.
                cha1Attribute = GetAttributeOfParameterFromRAM("CHA1", "Value");
                cha2Attribute = GetAttributeOfParameterFromRAM("CHA2", "Value");
                rcbAttribute = GetAttributeOfParameterFromRAM("RCB", "Value");
                rfcAttribute = GetAttributeOfParameterFromRAM("RFC", "Value");
                floAttribute = GetAttributeOfParameterFromRAM("FLO", "Value");
                ccsAttribute = GetAttributeOfParameterFromRAM("CCS", "Value");
                ftdAttribute = GetAttributeOfParameterFromRAM("FTD", "Value");
                f2dAttribute = GetAttributeOfParameterFromRAM("F2D", "Value");
                frhAttribute = GetAttributeOfParameterFromRAM("FRH", "Value");

                il1rAttribute = GetAttributeOfParameterFromRAM("IL1R", "Value");
                cmdAttribute = GetAttributeOfParameterFromRAM("CMD", "Value");
                cmd1Attribute = GetAttributeOfParameterFromRAM("CMD1", "Value");
                cmd2Attribute = GetAttributeOfParameterFromRAM("CMD2", "Value");
                cmd3Attribute = GetAttributeOfParameterFromRAM("CMD3", "Value");
                cmd4Attribute = GetAttributeOfParameterFromRAM("CMD4", "Value");


                // brhAttribute is cached but gets no handler, unlike BRH0 to BRH6 below.
                brhAttribute = GetAttributeOfParameterFromRAM(BrhParam, "editing");
                brh0Attribute = GetAttributeOfParameterFromRAM("BRH0", "editing");
                brh1Attribute = GetAttributeOfParameterFromRAM("BRH1", "editing");
                brh2Attribute = GetAttributeOfParameterFromRAM("BRH2", "editing");
                brh3Attribute = GetAttributeOfParameterFromRAM("BRH3", "editing");
                brh4Attribute = GetAttributeOfParameterFromRAM("BRH4", "editing");
                brh5Attribute = GetAttributeOfParameterFromRAM("BRH5", "editing");
                brh6Attribute = GetAttributeOfParameterFromRAM("BRH6", "editing");

                ap11Attribute = GetAttributeOfParameterFromRAM("AP11", "Value");
                ap25Attribute = GetAttributeOfParameterFromRAM(Ap25ParameterID, "Value");



                // Each subscription below is made only when its attribute was found. A missing
                // parameter simply goes without a handler.
                if (frhAttribute != null)
                {
                    frhAttribute.ValueChanged += frhAttribute_ValueChanged;
                }
                if (il1rAttribute != null)
                {
                    // IL1R and CMD, CMD1 to CMD4 all share registerBitAttribute_ValueChanged, so
                    // that handler receives changes from all six attributes.
                    il1rAttribute.ValueChanged += registerBitAttribute_ValueChanged;
                }
                if (cmdAttribute != null)
                {
                    cmdAttribute.ValueChanged += registerBitAttribute_ValueChanged;
                }
                if (cmd1Attribute != null)
                {
                    cmd1Attribute.ValueChanged += registerBitAttribute_ValueChanged;
                }

                if (cmd2Attribute != null)
                {
                    cmd2Attribute.ValueChanged += registerBitAttribute_ValueChanged;
                }

                if (cmd3Attribute != null)
                {
                    cmd3Attribute.ValueChanged += registerBitAttribute_ValueChanged;
                }

                if (cmd4Attribute != null)
                {
                    cmd4Attribute.ValueChanged += registerBitAttribute_ValueChanged;
                }
                if (cha1Attribute != null)
                {
                    // CHA1 and CHA2 share one handler.
                    cha1Attribute.ValueChanged += chaxAttribute_ValueChanged;
                }
                if (cha2Attribute != null)
                {
                    cha2Attribute.ValueChanged += chaxAttribute_ValueChanged;
                }

                if (rcbAttribute != null)
                {
                    // RCB, RFC, FLO and CCS all route to rcbAttribute_ValueChanged.
                    rcbAttribute.ValueChanged += rcbAttribute_ValueChanged;
                }
                if (rfcAttribute != null)
                {
                    rfcAttribute.ValueChanged += rcbAttribute_ValueChanged;
                }
                if (floAttribute != null)
                {
                    floAttribute.ValueChanged += rcbAttribute_ValueChanged;
                }
                if (ccsAttribute != null)
                {
                    ccsAttribute.ValueChanged += rcbAttribute_ValueChanged;
                }

                if (brh0Attribute != null)
                {
                    // The editing attributes of BRH0 to BRH6 all share
                    // brhRegisterBitAttribute_ValueChanged.
                    brh0Attribute.ValueChanged += brhRegisterBitAttribute_ValueChanged;
                }
                if (brh1Attribute != null)
                {
                    brh1Attribute.ValueChanged += brhRegisterBitAttribute_ValueChanged;
                }
                if (brh2Attribute != null)
                {
                    brh2Attribute.ValueChanged += brhRegisterBitAttribute_ValueChanged;
                }
                if (brh3Attribute != null)
                {
                    brh3Attribute.ValueChanged += brhRegisterBitAttribute_ValueChanged;
                }
                if (brh4Attribute != null)
                {
                    brh4Attribute.ValueChanged += brhRegisterBitAttribute_ValueChanged;
                }
                if (brh5Attribute != null)
                {
                    brh5Attribute.ValueChanged += brhRegisterBitAttribute_ValueChanged;
                }
                if (brh6Attribute != null)
                {
                    brh6Attribute.ValueChanged += brhRegisterBitAttribute_ValueChanged;
                }

                if (ap11Attribute != null)
                {
                    // AP11 and AP25 each get their own handler.
                    ap11Attribute.ValueChanged += ap11Attribute_ValueChanged;
                }
                if (ap25Attribute != null)
                {
                    ap25Attribute.ValueChanged += ap25Attribute_ValueChanged;
                }

                // Both updates run after every attribute above is cached and while
                // isInPretreatmentsMode is still raised.
                ActivateParameterSet();
                CmdAndRefRelatedParamsUpdate();
                //To update the values the fault context parameters while loading from ADF file
                UpdateDefaultValuesForFaultContextParameters();
                // The flag is lowered before the preset copy, the BRH display changes and the
                // handshake subscription below, so those steps run outside pretreatments mode.
                isInPretreatmentsMode = false;
                if (currentOperationLabelAttribute != null)
                {
                    currentOperationLabelAttribute.ChangeFrom(this, "", true);
                }

                // The group named by PresetGroupName gates the copy, but the parameters copied
                // come from PresetParamGroup.
                if (deviceModel.GetGroup(PresetGroupName) != null)
                {
                    var groupPreset = deviceModel.GetGroup("PresetParamGroup");
                    if (groupPreset != null)
                    {
                        foreach (var param in groupPreset.GetParameters())
                        {
                            // The copier is reset for each parameter so that only the Value to
                            // Conf0Value mapping applies. Each parameter is copied onto itself.
                            modelCopier.Reset();
                            modelCopier.AddAttributeToCopy("Value", "Conf0Value");
                            modelCopier.CopyParameter(param, param);
                        }
                    }
                }

                // The ignore list is replaced on every call with these three ids.
                listOfParametersToIgnoreFromGp = new List<string>() { "PN0", "PN1", "PN2" };

                // Every RAM parameter whose id is in BrhBitParameters and that is a
                // DeviceParameter is changed. Its DisplayedFactoryValue gets the string "False",
                // which is what false.ToString() returns, and ReadOnly is cleared.
                foreach (IParameter parameter in ramConfiguration.GetParameters())
                {   
                    if (BrhBitParameters.Contains(parameter.Id))
                    {
                        DeviceParameter xP = parameter as DeviceParameter;
                        if (xP != null)
                        {
                            // Display parameters even if they were set with hide factory value in the adf file.
                            xP.DisplayedFactoryValue = false.ToString();
                            xP.ReadOnly = false;
                        }
                    }

                }
                // The state parameter is read through the device brick's own parameter manager.
                // MultiConf and ActiveConf keep their earlier values when the parameter is not a
                // DeviceConfigStateParameters.
                DeviceConfigStateParameters prm = dtmDeviceBrick.ParametersManager.GetModel(DevicePMModelId).GetConfiguration("DeviceConfigStateManagement").GetParameter("DeviceConfigStatePrm") as DeviceConfigStateParameters;
                if (prm != null)
                {

                    MultiConf = prm.MultiConfState.ToString();
                    ActiveConf = prm.ActiveConfNb.ToString();
                }

                // The handshake attribute is read through ?., so it is null and left unsubscribed
                // when the port is missing.
                _isHandshakeDoneAttribute = systExtraPMPort?.GetAttribute("MDL#Environment|CFG#AdditionnalStates|CFG#ProtectionStates|ATB#IsHandshakeDone");

                if (_isHandshakeDoneAttribute != null)
                {
                    _isHandshakeDoneAttribute.ValueChanged += OnAccessManageValueChanged;
                }   

            }
            catch (Exception)
            {
                // A failed wiring step leaves normal mode, as the end of the wiring does.
                isInPretreatmentsMode = false;
            }
        }


        #endregion protected methods
    }
}
