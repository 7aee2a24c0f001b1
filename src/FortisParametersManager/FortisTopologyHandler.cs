/*
 * Reacts to a drive topology being applied by syncing the device parameter model with the drive's
 * current reference and option boards. OnTopologyApplied is the entry point. It compares the
 * interpreter's current values with the stored identification values to find reference and
 * option-board changes, refreshes identification parameters, and resets option-board and AEMC
 * parameters when those changes call for it. It then rearranges parameter groups according to the
 * Drive_OCCT and OB2 reference attributes, sets INRT, and enables or disables the configuration
 * services. The handler keeps the collaborators fetched in the constructor, plus three slot-change
 * flags that carry results from the change checks to the option-board reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ArchitectureLayer.Architecture;
using CommonDtmComponent.DtmOperations;
using CommonDtmInterfaces;
using CommonParameterTemplates;
using CommonParametersManager;
using RENLAVO.SysDev.Architecture;
using KernelInterfaces;
using ParametersManager.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

namespace FortisParametersManager
{
#pragma warning disable CA1508
    internal class FortisTopologyHandler : DtmTopologyHandler
    {
        /// <summary>
        /// Element id of the device brick that the constructor resolves through the kernel's
        /// elements provider; that brick supplies the RAM parameters, protocol manager and function
        /// manager used below.
        /// </summary>
        private const string deviceBrickId = "FORTIS#DEV#Drive#DeviceModule.DD.Device";

        /// <summary>
        /// Attribute that is set to "true" after each topology application, except the first one
        /// that follows opening a saved project.
        /// </summary>
        private const string ProcessParameterModifiedAttributePath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ProcessParameterModified";
        /// <summary>
        /// Synchronization state attribute; when its string value is exactly "YES", the four
        /// configuration services are disabled at the end of OnTopologyApplied.
        /// </summary>
        private const string SynchronizationStatusAttributPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";

        /// <summary>
        /// Group that is attached under CompleteSettings only when Drive_OCCT reads "1".
        /// </summary>
        private const string cabinetGroupId = "CabIOFunctions"; 
        private const string INRTParameter = "INRT";//Inrush delay relay Start Stop
        /// <summary>
        /// The four service names below are disabled together when the synchronization attribute
        /// reads "YES".
        /// </summary>
        private const string Config0Service = "Config0Service";
        private const string Config1Service = "Config1Service";
        private const string Config2Service = "Config2Service";
        private const string Config3Service = "Config3Service";
        public FortisParametersManagerBrick _fortisPmBrick;
        private readonly IBaseHandlerManager _baseHandlerManager;
        private IModel deviceModel;
        private ISystemDevice systemDevice;
        private DeviceBrick dtmDeviceBrick;
        private ParametersManager.Valorizations.Configurations.IConfiguration currentConfiguration;
        private IAttribute processParameterModifiedAttribute;
        private IParametersManagerPort systExtraPMPort;
        /// <summary>
        /// Set from IsOptionBoardChanged on each initialized topology application;
        /// ResetOptionBoardParameters resets ADRC when it is true.
        /// </summary>
        private bool obSlotChanged = false;
        /// <summary>
        /// True when the interpreter's O1CT differs from the stored Drive_O1CT; cleared after the
        /// slot A parameters have been reset.
        /// </summary>
        private bool obSlotAChanged = false;
        /// <summary>
        /// True when the interpreter's O2CT differs from the stored Drive_O2CT; cleared after the
        /// slot B parameters have been reset.
        /// </summary>
        private bool obSlotBChanged = false;
        private IAttribute synchronizationAtt;
        private IParametersManagerPort systDevicePMPort;

        public FortisTopologyHandler(IBaseHandlerManager baseHandlerManager)
            : base(baseHandlerManager)
        {
            // Every collaborator is fetched once here and reused on each topology application, so
            // later calls see the configuration and ports as they were at construction.
            _baseHandlerManager = baseHandlerManager;
            _fortisPmBrick = _baseHandlerManager.GetParametersManagerBrick() as FortisParametersManagerBrick;
            this.currentConfiguration = baseHandlerManager.GetCurrentConfiguration();
            this.systemDevice = this._baseHandlerManager.GetSystemDevice();
            // The inherited _systemDevice is the same object viewed as a SystemDeviceBrick; the
            // device-brick lookup below goes through its Kernel, so that cast must succeed for
            // construction to complete.
            this._systemDevice = systemDevice as SystemDeviceBrick;
            this.systDevicePMPort = _baseHandlerManager.GetSystemDeviceParameterManagerPort();
            systExtraPMPort = _baseHandlerManager.GetExtraDataParameterManagerPort();
            // The synchronization attribute is resolved here only when the extra-data port exists;
            // otherwise it stays null and the "YES" check in OnTopologyApplied fails.
            synchronizationAtt = systExtraPMPort?.GetAttribute(SynchronizationStatusAttributPath);
            dtmDeviceBrick = this._systemDevice.Kernel.ElementsProvider.GetElement<DeviceBrick>(string.Format(deviceBrickId, this._systemDevice.Kernel.DomainId));
            // Null when the brick is not a FortisParametersManagerBrick or has no
            // "DeviceParameters" model; every group rearrangement then does nothing.
            deviceModel = _fortisPmBrick?.GetModel("DeviceParameters");
        }
        
        /// <summary>
        /// Runs the topology update: change checks, identification refresh, resets, group
        /// rearrangement, INRT and services, in that order. When the system device is missing or
        /// its topology is not initialized, only GP consistency is flagged on, and the common tail
        /// still runs.
        /// </summary>
        public override void OnTopologyApplied()
        {
            // #No.DTM.PM.00.00080
            bool isAEMCSetRequired = false;
            bool obSlotAChangedFromUI = false;
            // #No.DTM.PM.00.00081
            // #No.DTM.PM.00.00001
            if (this._systemDevice != null && this.systemDevice != null && this.systemDevice.IsTopologyInitialized)
            {
                // This flag stays true for the whole update below and is cleared once the brick
                // parameters have been updated.
                _fortisPmBrick.modifyTopologyInProgress = true;
                // All comparisons are made before UpdateIdentificationParameters below, so they
                // compare the interpreter's current values with the identification values stored
                // before that call.
                bool isRefChanged = IsReferenceChanged();
                bool isOBChanged = IsOptionBoardChanged();
                isAEMCSetRequired = IsAEMCSetRequired();
                /*Check changes in topology for Slot A board*/
                obSlotAChangedFromUI = IsOptionBoardSlotAUpdated();
                obSlotChanged = isOBChanged;
                obSlotAChanged = obSlotAChangedFromUI;
                // O2CT (slot B) is compared directly here, because IsOptionBoardChanged only
                // reports the combined result for all three slots.
                obSlotBChanged = _fortisPmBrick.ActiveGP.ps3Interpreter.GetParameterCurrentValue("O2CT") != _fortisPmBrick.GetIdentificationParameter("Drive_O2CT");
                if (isRefChanged)
                {
                    PreReferenceConfigurationIdentification(currentConfiguration);
                    UpdateAdditionalIdentificationParameter();
                }
                // Consistency is disabled when switching between standard and expert mode, or when
                // consistency is on and an option board changed. Re-enabling below only checks the
                // mode switch or a board change.
                if(this._systemDevice.ModeChangingBetweenStandardAndExpert || (_fortisPmBrick.bConsistencyEnabled && isOBChanged))
                {
                    _baseHandlerManager.GpConsistencyHandler.DisableConsistency();
                }
                _baseHandlerManager.DtmIdentificationParameterHandler.UpdateIdentificationParameters(true);
                // Update of AEMC done before UpdateBrickParameters in order to avoid 
                // modification's loss of the parameters which have been modified in Reset then Set mode
                // Reset AEMC parameter to OFF when reference is changed from LXM32D to LXM32U 
                // as AEMC has different factory setting for LXM32D and LXM32U  
                if (isAEMCSetRequired && !IsActiveProtocol())
                {
                    UpdateAEMCParameter();
                }
                //Update the CommissioningJournal group and Identification and other dependent parameter modification 
                //For ex: When Option board inserted/removed the Slot editable parameters/Identification parameter/CommissioningJournal group gets updated accordingly so the group need to be updated accordingly
                _fortisPmBrick.UpdateBrickParameters(true);
                if (this._systemDevice.ModeChangingBetweenStandardAndExpert || isOBChanged)
                {
                    _baseHandlerManager.GpConsistencyHandler.EnableConsistency();
                    _baseHandlerManager.GpConsistencyHandler.IsGpConsistencyEnable = true;
                }
                _fortisPmBrick.modifyTopologyInProgress = false;
            }
            else
            {
                _baseHandlerManager.GpConsistencyHandler.IsGpConsistencyEnable = true;
            }
            // Update the InsertIndex group and identification while using menu Insert
             UpdateAdditionalIdentificationParameter();
            // #No.DTM.PM.00.546
            ((IBaseHandler)_baseHandlerManager).KernelInstance.ServicesManager.ExecuteInternalService("SetCurrentControlParameters");
            //To avoid clear  event by clear handler when the project is added for the first time
            if (!_fortisPmBrick.openingTheSavedProject)
            {
                if(systExtraPMPort != null)
                {
                    processParameterModifiedAttribute = systExtraPMPort.GetAttribute(ProcessParameterModifiedAttributePath);
                    if (processParameterModifiedAttribute != null)
                    {
                        processParameterModifiedAttribute.ChangeFrom(this, "true");
                    }
                }
            }
            else
            {
                _fortisPmBrick.openingTheSavedProject = false;
            }

            IAttribute attri = systExtraPMPort?.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#TopologyCreated");
            if (attri != null && attri != null)
            {
                attri.ChangeFrom(this, true);
            }

            // obSlotChanged is set by the change checks above, so the board reset runs only after
            // an option-board change.
            if(obSlotChanged && obSlotAChangedFromUI)
            {
                ResetOptionBoardParameters();
            }
            // The group rearrangements below read deviceModel, the device parameter model.
            UpdateOBParameterGroups();
            // The cabinet and channel rearrangements need Drive_OCCT to be "1";
            // RemoveP24DFromGroup needs it to be "0". At most one of the two outcomes applies on a
            // given call.
            UpdateCabinetParameterGroups();
            UpdateChannelCabinetParameterGroups();
            this.RemoveP24DFromGroup();
            _fortisPmBrick.ShowAndHideSYTMParametersGroup();
            _fortisPmBrick.ShowAndHideTimeDelayParametersGroup();
            _fortisPmBrick.ShowAndHideSlewingControlParametersGroup();
            SetINRTParameter();
            // An ordinal comparison against "YES", so "yes" or a null attribute falls through to
            // the brick's own service enabling.
            if (string.Equals(synchronizationAtt?.AsString(),"YES", StringComparison.Ordinal))
            {
                dtmDeviceBrick?.FunctionManager?.DisableFunctions(new[] { Config0Service, Config1Service, Config2Service, Config3Service });
            }
            else
            {
                _fortisPmBrick.EnableOrDisableConfigurationService();
            }
            _fortisPmBrick.ManageApmRelatedRestrictions();
        }
        /// <summary>
        /// Writes the computed INRT value back to its Value attribute, then passes the owning
        /// parameter to the brick's RAM configuration update. Without an argument, the attribute
        /// comes from the current configuration's INRT parameter.
        /// </summary>
        private void SetINRTParameter(IAttribute valueAttriubteINRT = null)
        {
            //#ErrorAlarmManagement
            if (valueAttriubteINRT == null)
            {
                valueAttriubteINRT = currentConfiguration?.GetParameter(INRTParameter).GetAttribute("Value");
            }
            // paramINRTUpdateRequired always comes back true, so the RAM update is always
            // requested whenever the attribute's parent is an IParameter.
            ushort value = GetINRTParameterValue(valueAttriubteINRT, out bool paramINRTUpdateRequired);
            valueAttriubteINRT?.ChangeFrom(this, value);
            // With no attribute, or with a parent that is not an IParameter, the value write and
            // the RAM update are both skipped.
            var _paramINRT = valueAttriubteINRT?.Parent as IParameter;
            if (_paramINRT != null)
            {
                _fortisPmBrick.UpdateRamConfigurationParameter(_paramINRT, paramINRTUpdateRequired);
            }
        }
        /// <summary>
        /// Returns the current INRT value, replaced by a size-based one only when all three hold:
        /// possible values are known, the current value is not among them, and
        /// IsINRTUpdationRequired agrees. Example: possible values {30,40,50}, INRT 20, default VGP
        /// 10 and default NCVI 12 give 40.
        /// </summary>
        private ushort GetINRTParameterValue(IAttribute valueAttriubteINRT, out bool paramINRTUpdateRequired)
        {
            // When the interpreter or the active GP yields no possible values, the dictionary is
            // null and the current value is returned unchanged.
            Dictionary<string, Int32> _possiblesValues = _fortisPmBrick.ActiveGP?.ps3Interpreter?.GetParameterPossibleValues(INRTParameter);
            ushort valueINRT = (ushort)_fortisPmBrick.GetParameterValue(INRTParameter, valueAttriubteINRT, _fortisPmBrick.ActiveGP.ps3Interpreter);
            ushort valueVGP = (ushort)_fortisPmBrick.ActiveGP.ps3Interpreter.GetParameterDefaultValue("VGP");//factory setting
            ushort valueNCVI = (ushort)_fortisPmBrick.ActiveGP.ps3Interpreter.GetParameterDefaultValue("NCVI");//NCVI Range Is between 0 to 20, Considering Minimum value of Drive_VSize
            // #No.DTM.PM.00.04820
            if (_possiblesValues != null && !_possiblesValues.ContainsValue(Convert.ToInt32(valueINRT)) && IsINRTUpdationRequired(valueVGP, valueINRT))
            {
                // Thresholds on the NCVI default: 0..9 gives 30, 10..20 gives 40, and anything
                // above 20 gives 50.
                if (valueNCVI <= 9)
                {
                    valueINRT = 30;
                }
                else if (valueNCVI <= 20)
                {
                    valueINRT = 40;
                }
                else
                {
                    valueINRT = 50;
                }
            }
            paramINRTUpdateRequired = true;
            return valueINRT;
        }

        /// <summary>
        /// True only for a VGP of 10 or more combined with an INRT of exactly 20. For example, VGP
        /// 11 with INRT 20 is true; VGP 9 with INRT 20, or VGP 10 with INRT 30, is false.
        /// </summary>
        private bool IsINRTUpdationRequired(ushort vgpValue, ushort inrtValue)
        {
            // Factory setting Value for VGP = 10(240v) or 11(120v),inrt Possible values= 20,30,40,50.
            // For VGP = 10 or 11 only INRT = 20, need to be updated to 30,40 and 50. As per option board's VSIZE factory setting in INRT
            // if inrt value is 30 or 40 or 50 no need to update.So the condition is used.
            // It will solve Factory setting issue for Option boards after removing and again adding back to communication expansion slot
            // Hence making the code as defensive driven.
            if (vgpValue >= 10 && inrtValue == 20)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// When Drive_OCCT reads exactly "0", removes the parameter whose element Id is "P24D" from
        /// the ErrorAlarmManagement group of the device model.
        /// </summary>
        private void RemoveP24DFromGroup() //#No.DTM.PM.00.07182
        {
            //#No.DTM.PM.12.03169
            IAttribute drive_OCCT = systDevicePMPort.GetAttribute("MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_OCCT");
            if (drive_OCCT != null && !string.IsNullOrEmpty(drive_OCCT.AsString()) && string.Equals(drive_OCCT.AsString(), "0", StringComparison.Ordinal))
            {
                string groupId = "ErrorAlarmManagement";
                IGroup currentGroup = deviceModel?.GetGroup(groupId);
                if (currentGroup != null)
                {
                    Dictionary<string, IParameter> parametersInGroup = currentGroup.GetParametersByLocalId();
                    // The match is made on the element Id, but removal uses the group's local key.
                    // Only the first match is removed; the loop stops right after it.
                    foreach (KeyValuePair<string, IParameter> parameter in parametersInGroup)
                    {
                        if (string.Equals(((ParametersManager.Valorizations.Element)parameter.Value).Id, "P24D", StringComparison.Ordinal))
                        {
                            currentGroup.RemoveParameter(parameter.Key);
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// When Drive_OCCT reads "1", adds every parameter of the MCE channel group to both the
        /// slow and fast channel groups under its own Id. Nothing is added unless all three groups
        /// exist.
        /// </summary>
        private void UpdateChannelCabinetParameterGroups()
        {
            IAttribute drive_OFST = systDevicePMPort.GetAttribute("MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_OCCT");
            if (drive_OFST != null && !string.IsNullOrEmpty(drive_OFST.AsString()) && string.Equals(drive_OFST.AsString(), "1", StringComparison.Ordinal) && deviceModel != null)
            {
                IGroup mceGroup = deviceModel.GetGroup("MCEFamilyChannelParameters");
                IGroup slowGroup = deviceModel.GetGroup("SlowSupportedChannelParameters");
                IGroup fastGroup = deviceModel.GetGroup("FastSupportedChannelParameters");
                if (slowGroup == null || fastGroup == null || mceGroup == null)
                {
                    return;
                }
                foreach (IParameter mceParameter in mceGroup.GetParameters())
                {
                    //copy parameter from MCE channel to slow and fast
                    slowGroup.AddParameter(mceParameter, mceParameter.Id);
                    fastGroup.AddParameter(mceParameter, mceParameter.Id);
                }
            }
        }

        /// <summary>
        /// When Drive_OCCT reads "1", attaches the cabinet group under CompleteSettings and each
        /// ConfigurationR60..R66 group that exists under Relay. A missing group is skipped on its
        /// own, without stopping the others.
        /// </summary>
        private void UpdateCabinetParameterGroups()
        {
            List<string> configurationRGroups = new List<string> { "ConfigurationR60", "ConfigurationR61", "ConfigurationR62", "ConfigurationR63", "ConfigurationR64", "ConfigurationR65", "ConfigurationR66" };
            //#No.DTM.PM.12.03169
            IAttribute drive_OFST = systDevicePMPort.GetAttribute("MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_OCCT");
            if (drive_OFST != null && !string.IsNullOrEmpty(drive_OFST.AsString()) && string.Equals(drive_OFST.AsString(), "1", StringComparison.Ordinal) && deviceModel != null)
            {
                IGroup completeSettingsGroup = deviceModel.GetGroup("CompleteSettings");
                IGroup cabinetGroup = deviceModel.GetGroup(cabinetGroupId);
                if (completeSettingsGroup != null && cabinetGroup != null)
                {
                    completeSettingsGroup.AddSubGroup(cabinetGroup);
                }
                IGroup relayGroup = deviceModel.GetGroup("Relay");
                foreach (string configurationRGroup in configurationRGroups)
                {
                    IGroup mceGroup = deviceModel.GetGroup(configurationRGroup);
                    if (relayGroup != null && mceGroup != null)
                    {//copy group from MCE channel relay to relay
                        relayGroup.AddSubGroup(mceGroup);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps under CompleteSettings at most one of the four option-board groups, the one
        /// matching the OB2 reference, and removes the other three.
        /// </summary>
        private void UpdateOBParameterGroups()
        {
            if (deviceModel != null)
            {
                //#VariationKey.OB
                string currentValueAttriubte = null;
                string analogEncoderOBID = "AnalogEncoder";
                string encoderConfigurationOBID = "EncoderConfiguration";
                string resolverModuleOBID = "ResolverModule";
                string htlEncoderModuleOBID = "HTLEncoderModule";
                List<string> analogEncoderOBGroups = new List<string> { analogEncoderOBID, encoderConfigurationOBID, resolverModuleOBID, htlEncoderModuleOBID };
                IGroup completeSettingsGroup = deviceModel.GetGroup("CompleteSettings");
                if (completeSettingsGroup != null)
                {
                    //#No.DTM.PM.12.03169
                    currentValueAttriubte = systDevicePMPort.GetAttribute("MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|CFG#OB2_Temp|PRM#OB2_Identification|ATB#OB2_Reference").AsString();
                    // Maps the OB2 reference string to its group id; any unmatched reference
                    // leaves no id to keep.
                    switch (currentValueAttriubte)
                    {
                        case "VW3A3422":
                            currentValueAttriubte = analogEncoderOBID;
                            break;
                        case "VW3A3420":
                            currentValueAttriubte = encoderConfigurationOBID;
                            break;
                        case "VW3A3423":
                            currentValueAttriubte = resolverModuleOBID;
                            break;
                        case "VW3A3424":
                            currentValueAttriubte = htlEncoderModuleOBID;
                            break;
                        default:
                            currentValueAttriubte = string.Empty;
                            break;
                    }
                    IGroup OBGroup = deviceModel.GetGroup(currentValueAttriubte);
                    if (OBGroup != null)
                    {
                        completeSettingsGroup.AddSubGroup(OBGroup);
                    }
                    // Each of the four ids that differs from the selected one is removed. When the
                    // reference matched nothing, all four ids are removed.
                    foreach (string grpId in analogEncoderOBGroups)
                    {
                        if (!grpId.Equals(currentValueAttriubte))
                        {
                            completeSettingsGroup.RemoveSubGroup(grpId);
                        }
                    }
                }
            }
        }

        //#No.DTM.PM.07.00975
        private void ResetOptionBoardParameters()
        {
            if (obSlotChanged)
            {
                List<string> parametersToResetOB2 = new List<string>
                {
                    "ADRC"
                };
                ResetParametersManually(parametersToResetOB2);
            }
         if (obSlotBChanged)//Analog encoder
         {
             List<string> parametersToResetOB2 = new List<string>
              {
                  "UECP", "UECV", "PGI", "ENC", "ENU", "ENRI", "TOST"
              };
                ResetParametersManually(parametersToResetOB2);
                obSlotBChanged = false;
         }
         if (obSlotAChanged)//Drive-MCT
          {
              List<string> ResetParam = new List<string>
              {
                 "OCA1", "OCA2", "OCA3", "OCA4" ,"OCA5", "OCA6", "TOMA1", "OMA2", "OMA3", "OMA4", "OMA5", "OMA6"
               };
              ResetParametersManually(ResetParam);
              obSlotAChanged = false;
          }
        }
        //#No.DTM.PM.07.00975
        private void ResetParametersManually(List<string> parametersToResetManually)
        {
            if (parametersToResetManually != null && parametersToResetManually.Count > 0)
            {
                string parameterRamPath = "MDL#DeviceParameters|CFG#RAM|PRM#";
                foreach (string item in parametersToResetManually)
                {
                    if (dtmDeviceBrick != null)
                    {
                        IParameter interfaceParameter = dtmDeviceBrick.ParametersManager.GetElement(parameterRamPath + item) as IParameter;
                        if (interfaceParameter != null)
                        {
                            DeviceParameter actualParameter;
                            IAttribute valueAttribute;
                            actualParameter = interfaceParameter as DeviceParameter;
                            valueAttribute = dtmDeviceBrick.ParametersManager.GetElement(parameterRamPath + item + "|ATB#Value") as IAttribute;
                            if (actualParameter != null && valueAttribute != null)
                            {
                                string defaultValue = actualParameter.DisplayedFactoryValue;
                                valueAttribute.ChangeFromDisplayedString(this, defaultValue);
                            }
                        }
                    }
                }
            }
        }
        //#No.DTM.PM.07.01065
        private void UpdateAEMCParameter()
        {
            if (currentConfiguration == null)
            {
                return;
            }
            ParametersManager.Valorizations.Parameters.IParameter aemcparameter = currentConfiguration.GetParameter("AEMC");
            if (aemcparameter == null)
            {
                return;
            }
            IAttribute aemcValueAttribute = aemcparameter?.GetAttribute("Value");
            if (aemcValueAttribute == null)
            {
                return;
            }
            aemcValueAttribute.ChangeFrom(this, 0);
        }

        //#No.DTM.PM.07.02189
        //This should be executed once a device is connected.
        private bool IsActiveProtocol()
        {
            bool isActiveProtocol = false;
            if (dtmDeviceBrick != null && !string.IsNullOrEmpty(dtmDeviceBrick.ProtocolManager.GetActiveProtocol()))
            {
                isActiveProtocol = true;
            }
            return isActiveProtocol;
        }

        /// <summary>
        /// Update the Identification Parameters.
        /// </summary>
        private void UpdateAdditionalIdentificationParameter()
        {
            //To get proper values in "SIZE" on first creation of TopologyChanged
            if (currentConfiguration != null)
            {
                _fortisPmBrick.UpdateIdentificationParameter(currentConfiguration, "SIZE");
                //Expert mode additional parameters
                if (currentConfiguration.GetParameter("OCCT") != null)
                {
                    _fortisPmBrick.UpdateIdentificationParameter(currentConfiguration, "OCCT");
                }
                if (currentConfiguration.GetParameter("WCAL") != null)
                {
                    _fortisPmBrick.UpdateIdentificationParameter(currentConfiguration, "WCAL");
                }
                if (currentConfiguration.GetParameter("EFW1") != null)
                {
                    _fortisPmBrick.UpdateIdentificationParameter(currentConfiguration, "EFW1");
                }
            }
        }

        /// <summary>
        /// Refreshes nine reference-dependent identification parameters after a reference change;
        /// the O1CT step also sets the communication frame size.
        /// </summary>
        private void PreReferenceConfigurationIdentification(ParametersManager.Valorizations.Configurations.IConfiguration configuration)
        {
            UpdateRefIdentificationParameter(configuration, "NCV");   
            UpdateRefIdentificationParameter(configuration, "VCAL");
            UpdateRefIdentificationParameter(configuration, "O1CT");
            UpdateRefIdentificationParameter(configuration, "O1CG");
            UpdateRefIdentificationParameter(configuration, "O2CT");
            UpdateRefIdentificationParameter(configuration, "O2CG");
            UpdateRefIdentificationParameter(configuration, "O3CT");
            UpdateRefIdentificationParameter(configuration, "O3CG");
            UpdateRefIdentificationParameter(configuration, "PWVU");
        }

        //This function is used for Updating all Identification Parameter
        //None Expert mode parameter are Size, Reference, OCCT, WCAL and Extended
        private void UpdateRefIdentificationParameter(ParametersManager.Valorizations.Configurations.IConfiguration configuration, string ParamId)
        {
            IAttribute configParamAtt = configuration?.GetParameter(ParamId)?.GetAttribute("Value");
            if (configParamAtt != null)
            {
                // #No.DTM.PM.06.00081, #No.DTM.PM.07.00620
                if (string.Equals(ParamId, "O1CT", StringComparison.Ordinal) || string.Equals(ParamId, "O2CT", StringComparison.Ordinal) || string.Equals(ParamId, "O3CT", StringComparison.Ordinal))
                {
                    ushort valueCurrent = (ushort)_fortisPmBrick.ActiveGP.ps3Interpreter.GetParameterCurrentValue(ParamId);
                    configParamAtt.ChangeFrom(this, valueCurrent);
                }
                else
                {
                    configParamAtt.ChangeFrom(this, _fortisPmBrick.GetIdentificationParameter("Drive_" + ParamId));
                }
            }
            //#No.DTM.PM.07.02189
            if (string.Equals(ParamId, "O1CT", StringComparison.Ordinal) && configParamAtt != null && dtmDeviceBrick != null)
            {
                if (string.Equals(configParamAtt?.AsString(), "PNT", StringComparison.Ordinal))
                {
                    dtmDeviceBrick.ProtocolManager.SetCommunicationFrameSizeReduced(true);
                }
                else
                {
                    dtmDeviceBrick.ProtocolManager.SetCommunicationFrameSizeReduced(false);
                }
            }
        }

        /// <summary>
        /// True when the interpreter's current O1CT differs from the stored Drive_O1CT.
        /// </summary>
        private bool IsOptionBoardSlotAUpdated()
        {
            bool setOB = false;
            if (_fortisPmBrick.ActiveGP.ps3Interpreter.GetParameterCurrentValue("O1CT") != _fortisPmBrick.GetIdentificationParameter("Drive_O1CT"))
            {
                setOB = true;
            }
            return setOB;
        }

        /// <summary>
        ///  #No.DTM.PM.07.01065
        /// The AEMC parameter should be reset before the reference/firmware version is updated in the device. 
        /// AEMC is being reset only whenever there is an option board associated with the DTM is to be identified.
        /// This is done as part of requirements to simplify the commissioning by adding second IDLE state.
        /// </summary>
        /// <returns>Returns true if the reference is determined to be LXM 32D or LXM32U, otherwise returns false.</returns>
        private bool IsAEMCSetRequired()
        {
            bool requiresAEMCReset = false;
            ushort currentFMVersion = _baseHandlerManager.DtmIdentificationParameterHandler.GetCurrentIdentificationValue("Drive_VGP");
            ushort desiredFMVersion = _baseHandlerManager.DtmIdentificationParameterHandler.GetValue("Drive_VGP");
            if (currentFMVersion != desiredFMVersion && currentFMVersion < 12 && desiredFMVersion >= 12)
            {
                requiresAEMCReset = true;
            }
            return requiresAEMCReset;
        }

        /// <summary>
        /// All three slots are checked without stopping early, so the O3CT-dependent reset still
        /// runs when slot 1 or 2 already differs.
        /// </summary>
        private bool IsOptionBoardChanged()
        {
            bool setOB = false;
            long driveO1CT = _fortisPmBrick.ActiveGP.ps3Interpreter.GetParameterCurrentValue("O1CT");
            if (driveO1CT != _fortisPmBrick.GetIdentificationParameter("Drive_O1CT"))
            {
                setOB = true;
            }
            driveO1CT = _fortisPmBrick.ActiveGP.ps3Interpreter.GetParameterCurrentValue("O2CT");
            if (driveO1CT != _fortisPmBrick.GetIdentificationParameter("Drive_O2CT"))
            {
                setOB = true;
            }
            driveO1CT = _fortisPmBrick.ActiveGP.ps3Interpreter.GetParameterCurrentValue("O3CT");
            ushort driveO3CTValue = _fortisPmBrick.GetIdentificationParameter("Drive_O3CT");
            if (driveO1CT != driveO3CTValue)
            {
                // Runs only when O3CT differs; the called method narrows this further to current
                // values of 136 or 143.
                ResetSMVersionPwdIfOB3Removed(driveO1CT, driveO3CTValue);
                setOB = true;
            }
            return setOB;
        }
        //Reset SM3 version if option board 3 is removed.
        private void ResetSMVersionPwdIfOB3Removed(long curValue, ushort driveO3CTValue)
        {
            // && binds tighter than ||, so the test reads (cur 136 and stored not 136) or (cur 143
            // and stored not 143).
            if (curValue.Equals(136) && !driveO3CTValue.Equals(136) || curValue.Equals(143) && !driveO3CTValue.Equals(143))
            {
                if (currentConfiguration != null)
                {
                    IExtendedAttribute configurationParamAtt = currentConfiguration.GetParameter("O3SV")?.GetAttribute("Value");
                    if (configurationParamAtt != null)
                    {
                        ((IAttribute)configurationParamAtt).ChangeFrom(this, 0);
                    }
                }
                ParametersManager.Valorizations.Configurations.IConfiguration configurations = deviceModel?.GetConfiguration("SafetyPwdConf");
                if (configurations != null)
                {
                    IExtendedAttribute passwordAAttribute = configurations.GetParameter("SFMPWDA")?.GetAttribute("Value");
                    if (passwordAAttribute != null)
                    {
                        ((IAttribute)passwordAAttribute).ChangeFrom(this, 0);
                    }
                    IExtendedAttribute passwordBAttribute = configurations.GetParameter("SFMPWDB")?.GetAttribute("Value");
                    if (passwordBAttribute != null)
                    {
                        ((IAttribute)passwordBAttribute).ChangeFrom(this, 0);
                    }
                    IExtendedAttribute passwordCAttribute = configurations.GetParameter("SFMPWDC")?.GetAttribute("Value");
                    if (passwordCAttribute == null) { return; }
                    ((IAttribute)passwordCAttribute).ChangeFrom(this, 0);
                }
            }
        }


        //This function should be executed before new IPM is swapper in current one
        private bool IsReferenceChanged()
        {
            bool setRef = false;
            if (_fortisPmBrick.ActiveGP.ps3Interpreter.GetParameterCurrentValue("NCV") != _fortisPmBrick.GetIdentificationParameter("Drive_NCV"))
            {
                setRef = true;
            }
            if (_fortisPmBrick.ActiveGP.ps3Interpreter.GetParameterCurrentValue("VCAL") != _fortisPmBrick.GetIdentificationParameter("Drive_VCAL"))
            {
                setRef = true;
            }
            return setRef;
        }
    }
#pragma warning restore CA1508
}
