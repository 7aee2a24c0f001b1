using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections;
using System.Reflection;

using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using System.ComponentModel.Design;
using CommonDtmComponent.CommonDtmParameterManager;
using System.Globalization;
using CommonDtmInterfaces;
using ArchitectureLayer.Services;
using CommonParameterTemplates;
using System.Xml.Serialization;
using GUIManager;
using CommonDtmShared;

namespace FortisParametersManager
{
    using FortisInterpreter;
    using ParametersManager.Architecture;
    using ParametersManager.Services;
    using ParametersManager.Valorizations.Attributes.Enum;
    using ParametersManager.Valorizations.Attributes.Mixed;

    /// <summary>
    /// FortisParametersManager brick class.
    /// </summary>
    public partial class FortisParametersManagerBrick : DtmParameterManagerBrick, IAsynchronousServiceLauncher
    {
        /// <summary>
        /// Handles the ValueChanged event of the synchronizationAttribute control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="attribute">The synchronization attribute.</param>
        private void synchronizationAtt_ValueChanged(object sender, IAttribute attribute)
        {
            // The order of these steps matters. The parameter set and the command and reference
            // flags are recomputed from the new synchronization state before the multi-config
            // functions and the status message are updated.
            EnableDisableFunctionsOnSynchronizationChange(attribute);
            ActivateParameterSet();
            CmdAndRefRelatedParamsUpdate();
            // [CS 4.6.2.0] Updated Multi Conf Function 
            EnableDisableMultiConfigFunctions(attribute);
            UpdateFdrStatusMessage();
            this.ManageApmRelatedRestrictions();
            if (protectionManager != null)
            {
                protectionManager.UpdateDataSourceStatus();
            }

            // Reset the option card calibration support when the device is not synchronized
            if (attribute != null && attribute.AsString() == "NO")
            {
                this.ResetOptionCardCalSupportsValue();
            }
        }

        /// <summary>
        /// Resets  Attribute isCalOptionCardSupportsA
        /// </summary>
        private void ResetOptionCardCalSupportsValue()
        {
            IAttribute isOptionCardCalSupportsAttribute = systExtraPMPort?.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#CalAttributes|ATB#IsCalOptionCardSupportsCal");
            if (isOptionCardCalSupportsAttribute is null)
            {
                return;
            }

            // The flag is set back to true, not false, whenever the device is not synchronized.
            isOptionCardCalSupportsAttribute.ChangeFrom(this, true, true);
        }

        /// <summary>
        /// [CS 4.6.2.0] Disables Multi Config Functions based on scenerios, condition, etc
        /// </summary>
        /// <param name="synchronizationAttribute"></param>
        public void EnableDisableMultiConfigFunctions(IAttribute synchronizationAttribute)
        {
            // A. Connected
            if (synchronizationAttribute?.AsString() == SynchronizedYes)
            {
                // All four configuration services are disabled while connected. When disconnected,
                // they are only re-evaluated when MultiConf is not "1".
                dtmDeviceBrick.FunctionManager.DisableFunctions(new string[] { Config0Service, Config1Service, Config2Service, Config3Service });
            }
            else
            {
                // B. Forced Local - TDTM 
                if (MultiConf != "1")
                {
                    EnableOrDisableConfigurationService();  
                }
                else
                {
                    dtmDeviceBrick.FunctionManager.DisableFunctions(new string[] { Config0Service, Config1Service, Config2Service, Config3Service });
                }
            }
        }

        private void UpdateTabsAndFunctionsForSparepartManagement()
        {
            isServiceSparepartManagement = ServiceSparepartManagement.AsBoolean();
            bool isUiENabled = !isServiceSparepartManagement;
            this.kernel?.ServicesManager?.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", new Object[] {"System", "TopologyTabPage", isUiENabled});
            this.kernel?.ServicesManager?.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", new Object[] { "DEV#Drive", "ParametersListTabPage", isUiENabled });
            this.kernel?.ServicesManager?.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", new Object[] { "DEV#Drive", "OperateTab", isUiENabled });
            this.kernel?.ServicesManager?.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", new Object[] {"DEV#Drive", "DiagnosticTabPage", isUiENabled});
            this.kernel?.ServicesManager?.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", new Object[] {"DEV#Drive", "ScopeTabPage", isUiENabled});
            this.kernel?.ServicesManager?.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", new Object[] {"DEV#Drive", "FunctionsTabPage", isUiENabled});
            // Device menu functions are only disabled here. Leaving spare-part mode does not
            // enable them again in this method.
            if (isServiceSparepartManagement)
            {
                dtmDeviceBrick?.FunctionManager?.DisableFunctions(DeviceMenuFunctions);
            }

            // Getting Treeview and enable or disable services node based on sparepart management toggle
            this.GetAndLoadTreeNodeofServiceTab(isUiENabled);
        }

        private void GetAndLoadTreeNodeofServiceTab(bool isUiENabled)
        {
            ParametersManagerBrick extraPM = this.kernel?.ElementsProvider?.GetElement("FORTIS#DEV#Drive$DEV#Services#DeviceModule.CD.ExtraData.ParameterModel") as ParametersManagerBrick;
            if (extraPM != null)
            {
                servicesGroup = extraPM.GetElement(servicesGroupPath) as IGroup;
            }

            if (servicesGroup != null)
            {
                IGroup identificationGroup = null;

                // The identification node's Selected state is the inverse of the UI state, so it
                // becomes selected in spare-part mode.
                foreach (IGroup groupTemp in servicesGroup.GetSubgroups())
                {
                    if (groupTemp.Id.Equals("Services.TVServices.IdentificationChangeNodeTest"))
                    {
                        identificationGroup = groupTemp;

                        if (identificationGroup.GetAttribute("Selected") != null)
                        {
                            identificationGroup.GetAttribute("Selected").ChangeFrom(this, !isUiENabled, true);
                        }
                    }
                }
            }

            // servicesGroup is overwritten with the group from this second model. If that lookup
            // fails, the previous group, possibly the one above, is reused.
            ParametersManagerBrick fortisPmpConfig = this.kernel?.ElementsProvider?.GetElement(EXTRADATAPM) as ParametersManagerBrick;
            if (fortisPmpConfig != null)
            {
                servicesGroup = fortisPmpConfig.GetElement(servicesGroupPath) as IGroup;
            }

            if (servicesGroup != null)
            {
                foreach (IGroup group in servicesGroup.GetSubgroups())
                {
                    if (group.GetAttribute("Selected") != null)
                    {
                        group.GetAttribute("Selected").ChangeFrom(this, isUiENabled, true);
                    }

                    if (group.GetAttribute("Selectable") != null)
                    {
                        group.GetAttribute("Selectable").ChangeFrom(this, isUiENabled, true);
                    }
                }
            }
        }

        /// <summary>
        /// Handles the AttributeValueChanged event of the CurrentInjectionAttribute control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="attribute">The attribute.</param>
        private void currentInjectionAttribute_ValueChanged(object sender, IAttribute attribute)
        {
            try
            {
                UpdateGattingOffStatus();
                // The command-state running flag is only cleared when current injection has ended
                // and the motor has also stopped. Any failure in this handler is swallowed.
                if (!attribute.AsBoolean() && !motorRunningStatus.AsBoolean())
                {
                    ParametersManagerBrick atvCommandParametersManager = kernel.ElementsProvider.GetElement(kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel") as ParametersManagerBrick;
                    IAttribute    atvCommandStateRunningAttribute = atvCommandParametersManager.GetElement("MDL#Environment|CFG#ATVCommandState|PRM#State_Running|ATB#command.state") as IAttribute;
                    if (atvCommandStateRunningAttribute != null)
                    {
                        atvCommandStateRunningAttribute.ChangeFromString(this, "false", true);
                    }
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Preparation mode monitoring group configuration.
        /// </summary>
        /// <param name="groupName">Name of the group.</param>
        private void MonitoringGroupPretreatments(string groupName)
        {
            if (!String.IsNullOrEmpty(groupName))
            {
                IGroup monitoringGroup = deviceModel.GetGroup(groupName);
                if (monitoringGroup != null)
                {
                    foreach (IParameter monitoredParameter in monitoringGroup.GetParameters())
                    {
                        string monitoringKey = monitoredParameter.Id;
                        // The duplicate check makes sure the handler is only attached once, even
                        // if the same group is pretreated again.
                        if (monitoredParameters.Contains(monitoringKey) == false)
                        {
                            monitoredParameters.Add(monitoringKey);
                            monitoredParameter.GetAttribute("Value").ValueChanged += monitoredValue_ValueChanged;
                        }
                    }
                }
            }
        }

        private void IoGroupPretreatments(string groupName)
        {
            if (!String.IsNullOrEmpty(groupName))
            {
                IGroup monitoringGroup = deviceModel.GetGroup(groupName);
                if (monitoringGroup != null)
                {
                    foreach (IParameter monitoredParameter in monitoringGroup.GetParameters())
                    {
                        string monitoringKey = monitoredParameter.Id;
                        // Only the IDs are recorded here, each once. No value-change handler is
                        // attached to I/O parameters.
                        if (this._baseHandlerManager.DtmMonitoringParameterHandlerV2.ListOfIOGroupParameters.Contains(monitoringKey) == false)
                        {
                            this._baseHandlerManager.DtmMonitoringParameterHandlerV2.ListOfIOGroupParameters.Add(monitoringKey);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the struct_GP object registered in dicoGpByConfId for the given configuration.
        /// </summary>
        /// <param name="confName">Name of the conf.</param>
        /// <returns>object of struct_GP class</returns>
        private struct_GP GetGpForConfig(string confName)
        {
            confName = GetGpNameForConfig(confName);
            if (dicoGpByConfId.ContainsKey(confName))
                return dicoGpByConfId[confName];

            return null;
        }

        /// <summary>
        /// Checks if config is config0_behindAltivar or config1_behindAltivar and returns the config name as config0_behindAltivar
        /// </summary>
        /// <param name="config">Loaded configuration ID</param>
        /// <returns>new config  name</returns>
        public string GetGpNameForConfig(string config)
        {
            string confName = config;
            // Any ID in _DEVICE_CONFIG maps to its first entry, so all of these configurations
            // share one GP entry.
            if (_DEVICE_CONFIG.Contains(config))
            {
                confName = _DEVICE_CONFIG[0];
            }
            return confName;
        }

        /// <summary>
        /// Packs each 16-bit word as two ASCII characters, high byte first, and drops zero bytes.
        /// Example: { 0x4154, 0x5600 } gives "ATV", because the trailing zero low byte is skipped.
        /// </summary>
        private string GetUintToString(ushort[] nameArray)
        {
            var byteList = new List<byte>();

            for (int i = 0; i < nameArray.Length; i++)
            {
                // BitConverter gives the bytes in machine order. On a little-endian host,
                // bytesA[0] is the low byte and bytesA[1] is the high byte, so index 1 is appended
                // first.
                byte[] bytesA = BitConverter.GetBytes((short)nameArray[i]);
                if (bytesA != null && bytesA.Length > 0)
                {
                    // Zero bytes are left out wherever they appear, so a padded name shrinks
                    // rather than carrying NUL characters into the string.
                    if (bytesA[1] != 0)
                    {
                        byteList.Add(bytesA[1]);
                    }

                    if (bytesA[0] != 0)
                    {
                        byteList.Add(bytesA[0]);
                    }
                }
            }

            byte[] name = byteList.ToArray();
            return Encoding.ASCII.GetString(name);
        }

        /// <summary>
        /// Sets BRH special icon based on modified factory setting. 
        /// </summary>
        public void SetSpannerIconForBrhParameters()
        {
            //0 to 6 - BRH parameters range.
            for (int count = 0, val = 6; count <= val; count++)
            {
                string parameter = BrhParam + count;
                IParameter parameterObj = ramConfiguration?.GetParameter(parameter);
                DeviceParameter deviceParameter = parameterObj as DeviceParameter;
                IExtendedAttribute brhParameterAttribute = parameterObj?.GetAttribute("Value");
                IAttribute modifiedAttributeFs = brhParameterAttribute?.GetProperty(PropertyModifiedfs);
                IAttribute modifiedAttributeEx = brhParameterAttribute?.GetProperty(PropertyModifiedex);

                if (deviceParameter != null)
                {
                    // The spanner flags are raised whenever the shown value differs from
                    // DisplayedFactoryValue. Parameters that are not DeviceParameter are skipped.
                    if (brhParameterAttribute?.AsString() != deviceParameter.DisplayedFactoryValue)
                    {
                        modifiedAttributeFs?.ChangeFrom(this, true, true);
                        modifiedAttributeEx?.ChangeFrom(this, true, true);
                    }
                    else
                    {
                        modifiedAttributeFs?.ChangeFrom(this, false, true);
                        modifiedAttributeEx?.ChangeFrom(this, false, true);
                    }
                }
            }
        }

        /// <summary>
        /// Sets BRH parameters default values and special icon based on modified factory setting.
        /// 
        /// </summary>
        /// <param name="value">Configured BRH parameter value from drive</param>
        private void SetBrhParametersDefaultValues(int value)
        {
            // Bit n of the drive value, counted from the least significant bit, decides the
            // factory value of BrhParam+n. Example: value 5 gives "0000000000000101", which
            // reversed starts "101", so BRH0 and BRH2 get BrhParamHigh and BRH1 gets BrhParamLow.
            string binaryDigits = Convert.ToString(value, 2).PadLeft(16, '0');

            char[] bits = null;
            int count = 0, lastBitNumber = 6; //0 to 6 - BRH parameter range.

            bits = binaryDigits?.ToCharArray();

            if (bits != null)
            {
                // The binary string is reversed so that bits[count] is bit number count. For
                // negative values the string is 32 characters long, so PadLeft has no effect and
                // the low bits still sit at the start.
                Array.Reverse(bits);

                for (; count <= lastBitNumber; count++)
                {
                    string parameter = BrhParam + count.ToString();
                    DeviceParameter deviceParameter = ramConfiguration?.GetParameter(parameter) as DeviceParameter;
                    IExtendedAttribute brhParameterAttribute = deviceParameter?.GetAttribute("Value");
                    IAttribute modifiedAttributeFs = brhParameterAttribute?.GetProperty(PropertyModifiedfs);
                    IAttribute modifiedAttributeEx = brhParameterAttribute?.GetProperty(PropertyModifiedex);

                    if (deviceParameter != null)
                    {
                        // Only bits 0 to 6 are read. The padded string always has at least 16
                        // characters, so bits[count] stays in range.
                        if (bits.Length >= count && bits[count].ToString().Equals("1"))
                        {
                            deviceParameter.DisplayedFactoryValue = BrhParamHigh;
                        }
                        else
                        {
                            deviceParameter.DisplayedFactoryValue = BrhParamLow;
                        }
                        // The modified flags compare the current value with the factory value just
                        // set, so they must be refreshed after DisplayedFactoryValue changes.
                        if (brhParameterAttribute?.AsString() != deviceParameter.DisplayedFactoryValue)
                        {
                            modifiedAttributeFs?.ChangeFrom(this, true, true);
                            modifiedAttributeEx?.ChangeFrom(this, true, true);
                        }
                        else
                        {
                            modifiedAttributeFs?.ChangeFrom(this, false, true);
                            modifiedAttributeEx?.ChangeFrom(this, false, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the parameterId based on mnemo id/direct reference resolution.
        /// </summary>
        /// <param name="deviceParameter">DS IDeviceParameter Info</param>
        /// <returns>ModelParameter Id</returns>
        private string GetParameterId(CommonParameterTemplates.DeviceParameter deviceParameter)
        {
            string parameterId = deviceParameter?.Id;
            if (deviceParameter != null && deviceParameter.HasLinkedAttributes())
            {
                parameterId = deviceParameter.Mnemo;
            }

            return parameterId;
        }

        /// <summary>
        /// Determines whether the monitored value is a numeric and validate int value.
        /// </summary>
        /// <param name="valueToTest">The value to test.</param>
        /// <param name="sMnemo">The mnemo name of monitoring parameter.</param>
        /// <returns>true if numeric</returns>
        private bool IsNumeric(string valueToTest, string sMnemo)
        {
            bool result = false;

            // Enumerations shown as numbers are never treated as numeric. Other values are parsed
            // with invariant culture, so "1,234.5" is accepted and "1234,5" is not.
            if (!isEnumTypeWithNumericDisplay.Contains(sMnemo))
            {
                double myNumber = 0.0;
                result = double.TryParse(valueToTest, NumberStyles.Number, CultureInfo.InvariantCulture, out myNumber);
            }

            return result;
        }

        /// <summary>
        /// Updates PWVU parameter value based on Drive reference formatted value
        /// </summary>
        /// <param name="configurationRAM">The drive config sub model</param>
        private void UpdatePWVUParameter(IConfiguration configurationRAM)
        {
            IAttribute PNDAttribute = driveIdentParam?.GetAttribute("Drive_PWVU");
            IAttribute value = configurationRAM?.GetParameter("PWVU")?.GetAttribute("Value");
            if (PNDAttribute != null && value != null)
            {
                IAttribute driveReference = driveIdentParam?.GetAttribute("Drive_Reference");
                // For references ending in "N4C", apart from the two listed models, PWVU and
                // Drive_PWVU are forced to 0. All other drives refresh the identification
                // parameters instead.
                if (driveReference != null && driveReference.AsString().EndsWith("N4C") && !driveReference.AsString().Equals("ATV930C31N4C") && !driveReference.AsString().Equals("ATV930C25N4C"))
                {
                    if (value.AsString() != "0")
                    {
                        value.ChangeFrom(this, 0, true);    //Synchronize the Switching frequency in HMI edit mode
                    }
                    if (PNDAttribute.AsString() != "0")
                    {
                        PNDAttribute.ChangeFrom(this, 0, true);
                    }
                }
                else
                {
                    _FortisIdentificationParametersHandler = ((IBaseHandlerManager)_baseHandlerManager).DtmParameterHandler as FortisIdentificationParametersHandler;
                    ((IBaseHandlerManager)_baseHandlerManager).DtmIdentificationParameterHandler.UpdateIdentificationParameters(false);
                }
            }

        }

        public bool CustomizeOemFactorySettingsForModbusIoProfileParam(string parameter)
        {
            bool status = false;
            IConfiguration IoScanningConfiguration = null;
            IoScanningConfiguration = deviceModel?.GetConfiguration("IOScanningConfiguration");
            if (IoScanningConfiguration != null)
            {
                BaseDeviceParameter parameterobj = (BaseDeviceParameter)IoScanningConfiguration.GetParameter(parameter);
                if (parameterobj != null)
                {
                    string value = IoScanningConfiguration.GetParameter(parameter).GetAttribute("Value").AsString();
                    if (!string.IsNullOrEmpty(value))
                    {
                        // The current I/O scanning value is stored as the OEM configuration-0
                        // value. False means the configuration, the parameter or a value was not
                        // found.
                        status = parameterobj.SetAttributeValue("OemConf0Value", value, true);
                    }
                }

            }
            return status;
        }
        public void ExecuteOemFactorySettingsForModbusIoProfileParam(string parameter)
        {
            IConfiguration IoScanningConfiguration = null;
            IoScanningConfiguration = deviceModel?.GetConfiguration("IOScanningConfiguration");

            if (IoScanningConfiguration != null)
            {
                IAttribute attr = IoScanningConfiguration.GetParameter(parameter).GetAttribute("Value");
                if (attr != null)
                {
                    //QSMP# 384197:Need to send format values in edit mode.
                    string value = IoScanningConfiguration.GetParameter(parameter).GetAttributeValue("OemConf0Value");
                    if (!string.IsNullOrEmpty(value))
                    {
                        // The stored OEM value is written back as a formatted string, so it goes
                        // through the edit-mode formatting.
                        attr.ChangeFromString(this, value.ToString(), true);
                    }
                }
            }
        }

        /// <summary>
        /// Get the list of preset parameters 
        /// </summary>
        /// <param name="group"> Group object</param>
        private void GetListofPresetParameters(IGroup group)
        {
            presetParamValuePair = new Dictionary<string, long>();
            foreach (IParameter item in group.GetParameters())
            {
                // Values come from the interpreter of the current RAM configuration. If there is
                // no entry for it, the dictionary stays empty. Duplicate IDs keep their first
                // value.
                if (dicoGpByConfId.ContainsKey(_ramConfigurationId))
                {
                    IFortisInterpreter ifi = dicoGpByConfId[_ramConfigurationId].ps3Interpreter;
                    if (ifi != null)
                    {
                        long value = ifi.GetParameterCurrentValue(item.Id);
                        if (!presetParamValuePair.ContainsKey(item.Id))
                        {
                            presetParamValuePair.Add(item.Id, value);
                        }
                    }
                }


            }
        }

        /// <summary>
        /// Updates command-and-reference-related parameters on value changes.
        /// </summary>
        private void CmdAndRefRelatedParamsUpdate()
        {
            bool rcbActive = IsChannelActive(rcbAttribute);
            bool rfcActive = IsChannelActive(rfcAttribute);
            bool floActive = IsChannelActive(floAttribute);
            bool ccsActive = IsChannelActive(ccsAttribute);
            // The command and reference flags are only written while the device is synchronized.
            // When it is not, they keep their last values.
            if (synchronizationAtt != null && string.Equals(synchronizationAtt.AsString(), SynchronizedYes))
            {
                CmdAndRefRelatedRcbAttrib.ChangeFrom(this, rcbActive, true);
                CmdAndRefRelatedRfcAttrib.ChangeFrom(this, rfcActive, true);
                CmdAndRefRelatedFloAttrib.ChangeFrom(this, floActive, true);
                CmdAndRefRelatedCcsAttrib.ChangeFrom(this, ccsActive, true);
            }
        }

        /// <summary>
        /// Activates the parameter set.
        /// </summary>
        private void ActivateParameterSet()
        {
            ParameterSet newParameterSet = GetActiveParameterSet();

            // The active set is published even when it is None. The per-parameter switching below
            // only runs for a real set.
            activeParameterSetAttribute.ChangeFrom(this, (ushort)newParameterSet);

            foreach (string adxxParameterId in adxxParameterIds)
            {
                int parameterNumber = GetParameterControlNumber(adxxParameterId);

                if (newParameterSet != ParameterSet.None)
                {
                    string sxyzParameterId = BuildSxyzParameterId(newParameterSet, parameterNumber);

                    UpdateSwitchingParameterOnValueChange(adxxParameterId, sxyzParameterId);
                }
            }
        }

        /// <summary>
        /// Gets the active parameter set.
        /// </summary>
        /// <returns>Active Parameter Set</returns>
        private ParameterSet GetActiveParameterSet()
        {
            ParameterSet parameterSet = ParameterSet.None;

            bool cha1Active = IsChannelActive(cha1Attribute);
            bool cha2Active = IsChannelActive(cha2Attribute);
            bool cha1Assigned = IsChannelAssigned(cha1Attribute);
            bool cha2Assigned = IsChannelAssigned(cha2Attribute);

            if (synchronizationAtt != null && string.Equals(synchronizationAtt.AsString(), SynchronizedYes))
            {
                // Channel 2, when assigned and active, takes priority and selects Set3. Otherwise
                // an assigned channel 1 selects Set2 when active and Set1 when not. When the
                // device is not synchronized, or channel 1 is unassigned, the result is None.
                if (cha2Active && cha2Assigned)
                {
                    parameterSet = ParameterSet.Set3;
                }
                else if (cha1Assigned)
                {
                    parameterSet = cha1Active ? ParameterSet.Set2 : ParameterSet.Set1;
                }
            }

            return parameterSet;
        }

        /// <summary>
        /// Updates the switching parameter on value changes.
        /// </summary>
        /// <param name="adxxParameterId">The adxx parameter id.</param>
        /// <param name="sxyzParameterId">The sxyz parameter id.</param>
        private void UpdateSwitchingParameterOnValueChange(string adxxParameterId, string sxyzParameterId)
        {
            if (string.IsNullOrEmpty(adxxParameterId) || string.IsNullOrEmpty(sxyzParameterId))
                return;

            IAttribute adxxValueAttribute = GetAttributeOfParameterFromRAM(adxxParameterId, "Value");
            if (adxxValueAttribute == null)
                return;

            IAttribute sxyzValueAttribute = GetAttributeOfParameterFromRAM(sxyzParameterId, "Value");
            if (sxyzValueAttribute == null)
                return;

            int adxxValue;
            // The ADxx value is a key into modbusAddressParameterId. A non-integer value or an
            // unknown key stops the update without writing anything.
            if (!int.TryParse(adxxValueAttribute.AsObject().ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out adxxValue))
                return;

            string adxxModbusAddress;
            if (!modbusAddressParameterId.TryGetValue(adxxValue, out adxxModbusAddress))
                return;

            IAttribute adxxUserParameterValueAttribute = GetAttributeOfParameterFromRAM(adxxModbusAddress, "Value");
            if (adxxUserParameterValueAttribute == null)
                return;

            object sxyzValueObject = sxyzValueAttribute.AsObject();

            object[] result = null;

            if (this.switchingConfiguration != null)
            {
                IParameter itemObj = this.switchingConfiguration.GetParameter(adxxModbusAddress + SwitchingParameterSuffix);

                if (null != itemObj)
                {
                    IExtendedAttribute parameterAttributeValue = itemObj.GetAttribute("Value");

                    IAttribute switchingParameterValue = parameterAttributeValue;

                    if (null != parameterAttributeValue)
                    {
                        int temp;

                        // The raw Sxyz value is written into the switching model parameter using
                        // the target attribute's width, Int16 or int, so its displayed form
                        // matches the user parameter's unit. Only then is it converted.
                        if (!int.TryParse(sxyzValueObject.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out temp))
                            return;

                        if (adxxUserParameterValueAttribute is Int16MixedAttribute)
                            switchingParameterValue.ChangeFrom(this, (Int16)temp);
                        else
                            switchingParameterValue.ChangeFrom(this, temp);

                        sxyzValueObject = switchingParameterValue.AsDisplayedValue();

                        // The displayed value of the switching parameter is converted into the
                        // display format of the ADxx target parameter before it is written in edit
                        // mode.
                        result = Kernel.ServicesManager.ExecuteInternalService(ParametersManagerServicesId, PMServicesType.ConvertToDisplayedValueService, adxxUserParameterValueAttribute, sxyzValueObject.ToString());
                    }
                    else
                    {
                        result = Kernel.ServicesManager.ExecuteInternalService(ParametersManagerServicesId, PMServicesType.ConvertToDisplayedValueService, adxxUserParameterValueAttribute, sxyzValueObject.ToString());
                    }
                }
                else
                {
                    result = Kernel.ServicesManager.ExecuteInternalService(ParametersManagerServicesId, PMServicesType.ConvertToDisplayedValueService, adxxUserParameterValueAttribute, sxyzValueObject.ToString());
                }
            }
            else
            {
                result = Kernel.ServicesManager.ExecuteInternalService(ParametersManagerServicesId, PMServicesType.ConvertToDisplayedValueService, adxxUserParameterValueAttribute, sxyzValueObject.ToString());
            }

            // A conversion that returns nothing leaves the target parameter unchanged.
            if (result != null && result.Length > 0 && result[0] != null)
            {
                string strEditModeVal = result[0].ToString();
                WriteEditModeValue(adxxModbusAddress, strEditModeVal);
            }
        }

        /// <summary>
        /// Writes the edit mode value.
        /// </summary>
        /// <remarks>
        /// The conversion of S0500-S0599 is done from ModelParameters (with meters per second) value to the value to be set in display unit with (Meters/second) and the edit mode value is set.
        /// The conversion of S1200-S1299 parameters from ModelParameters (with Hz) to the value to be set in display unit with (Hz) and the edit mode value
        /// </remarks>
        /// <param name="parameterId">The parameter id.</param>
        /// <param name="displayValue">The display value.</param>
        private void WriteEditModeValue(string parameterId, string displayValue)
        {
            bool isCommandActive;
            if (commandActiveAttribute != null)
                isCommandActive = commandActiveAttribute.AsBoolean();
            else
                isCommandActive = false;

            //* Check for empty string if so leave it*//
            if (!String.IsNullOrEmpty(parameterId))
            {
                IAttribute parameterModelAttribute = GetAttributeOfParameterFromRAM(parameterId, "Value");

                if (parameterModelAttribute != null)
                {
                    string ptmData = string.Empty;

                    // Enumerations take the displayed text as is. Numeric values keep only the
                    // part before the first space, which strips the unit. Example: "12.5 Hz"
                    // becomes "12.5".
                    if (parameterModelAttribute is IEnumAttribute)
                    {
                        ptmData = displayValue;
                    }
                    else
                    {
                        ptmData = GetValueWithoutUnit(displayValue);
                    }

                    bool synchronized;
                    if (synchronizationAtt != null)
                        synchronized = string.Equals(synchronizationAtt.AsString(), SynchronizedYes);
                    else
                        synchronized = false;

                    // Dummy call to wake up PM for executing _editInfos get
                    GetAttributeOfParameterFromRAM(parameterId, "editing");

                    // The value is changed first and edit mode is started afterwards, so edit mode
                    // opens with the converted value already in place.
                    object[] resultChange = Kernel.ServicesManager.ExecuteInternalService(ParametersManagerServicesId, PMServicesType.ChangeValueService, parameterModelAttribute, ptmData);
                    object[] resultStart = Kernel.ServicesManager.ExecuteInternalService(ParametersManagerServicesId, PMServicesType.StartEditModeService, parameterModelAttribute);
                }
            }
        }

        /// <summary>
        /// Gets the value without unit.
        /// </summary>
        /// <param name="numericText">The numeric text.</param>
        /// <returns>The value without unit.</returns>
        private static string GetValueWithoutUnit(string numericText)
        {
            if (string.IsNullOrEmpty(numericText))
                return string.Empty;

            string value = string.Empty;

            string[] splittedString = numericText.Split(' ');
            if (splittedString.Length > 0)
            {
                value = splittedString[0];
            }

            return value;
        }

        /// <summary>
        /// Gets the parameter control number.
        /// </summary>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <returns>generic control number</returns>
        private static int GetParameterControlNumber(string parameterName)
        {
            // The first run of digits in the name is taken as the control number. Example: "AD12"
            // gives 12, and a name with no digits gives 0.
            var regEx = new System.Text.RegularExpressions.Regex("(?<Index>\\d+)", System.Text.RegularExpressions.RegexOptions.Compiled);
            string indexAsString = regEx.Match(parameterName).Groups["Index"].Value;
            int index = 0;
            int.TryParse(indexAsString, NumberStyles.Integer, CultureInfo.CurrentCulture, out index);
            return index;
        }

        /// <summary>
        /// Builds the sxyz parameter id.
        /// </summary>
        /// <param name="parameterSet">The parameter set.</param>
        /// <param name="parameterNumber">The parameter number.</param>
        /// <returns>Sxy parameter id</returns>
        private static string BuildSxyzParameterId(ParameterSet parameterSet, int parameterNumber)
        {
            // The set number is the hundreds digit and the control number is two digits. Example:
            // Set2 with parameter number 5 gives "S205". Numbers of 100 or more produce extra
            // digits.
            return string.Format("S{0}{1}", (int)parameterSet, parameterNumber.ToString("d2", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Frequencies the threshold exceeded.
        /// </summary>
        /// <param name="frequencyThresholdAttribute">The frequency threshold attribute.</param>
        /// <returns>threshold status</returns>
        private bool FrequencyThresholdExceeded(IAttribute frequencyThresholdAttribute)
        {
            bool thresholdExceeded = false;
            string frhRawValue = GetRawValueFromDisplayedValue(frhAttribute.AsDisplayedValue(), frhAttribute.Parent.Id);
            string frequencyThresholdRawValue = GetRawValueFromDisplayedValue(frequencyThresholdAttribute.AsDisplayedValue(), frequencyThresholdAttribute.Parent.Id);

            int frhValue, frequencyThresholdValue;

            // The threshold only counts while the motor is running and both raw values parse as
            // integers. In every other case it is reported as not exceeded.
            if (motorRunningStatus != null && motorRunningStatus.AsBoolean() && int.TryParse(frhRawValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out frhValue) && int.TryParse(frequencyThresholdRawValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out frequencyThresholdValue))
            {
                thresholdExceeded = frhValue >= frequencyThresholdValue;
            }

            return thresholdExceeded;
        }

        /// <summary>
        /// Determines whether [is FRH active] [the specified code].
        /// </summary>
        /// <param name="code">The code.</param>
        /// <returns>
        /// 	<c>true</c> if [is FRH active] [the specified code]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsFRHActive(string code)
        {
            bool active = false;

            switch (code)
            {
                case "FTA":
                    active = FrequencyThresholdExceeded(ftdAttribute);
                    break;

                case "F2A":
                    active = FrequencyThresholdExceeded(f2dAttribute);
                    break;
            }

            return active;
        }

        /// <summary>
        /// Determines whether [is li active] [the specified li name].
        /// </summary>
        /// <param name="liName">Name of the li.</param>
        /// <returns>
        /// 	<c>true</c> if [is li active] [the specified li name]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsLIActive(string liName)
        {
            return IsLIRegisterBitActive(liName, il1rAttribute.AsString());
        }

        /// <summary>
        /// Determines whether [is cmd active] [the specified command name].
        /// </summary>
        /// <param name="cmdName">Name of the command.</param>
        /// <returns>
        /// 	<c>true</c> if [is cmd active] [the specified command name]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsCMDActive(string cmdName)
        {
            return IsCommandRegisterBitActive("CD", cmdName, cmdAttribute.AsString());
        }

        /// <summary>
        /// Determines whether [is cmd1 active] [the specified command name].
        /// </summary>
        /// <param name="cmdName">Name of the command.</param>
        /// <returns>
        /// 	<c>true</c> if [is cmd1 active] [the specified command name]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsCMD1Active(string cmdName)
        {
            return IsCommandRegisterBitActive("C1", cmdName, cmd1Attribute.AsString());
        }

        /// <summary>
        /// Determines whether [is cmd2 active] [the specified command name].
        /// </summary>
        /// <param name="cmdName">Name of the command.</param>
        /// <returns>
        /// 	<c>true</c> if [is cmd2 active] [the specified command name]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsCMD2Active(string cmdName)
        {
            return IsCommandRegisterBitActive("C2", cmdName, cmd2Attribute.AsString());
        }

        /// <summary>
        /// Determines whether [is cmd3 active] [the specified command name].
        /// </summary>
        /// <param name="cmdName">Name of the command.</param>
        /// <returns>
        /// 	<c>true</c> if [is cmd3 active] [the specified command name]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsCMD3Active(string cmdName)
        {
            return IsCommandRegisterBitActive("C3", cmdName, cmd3Attribute.AsString());
        }

        /// <summary>
        /// Determines whether [is cmd4 active] [the specified command name].
        /// </summary>
        /// <param name="cmdName">Name of the command.</param>
        /// <returns>
        /// 	<c>true</c> if [is cmd4 active] [the specified command name]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsCMD4Active(string cmdName)
        {
            return IsCommandRegisterBitActive("C4", cmdName, cmd4Attribute.AsString());
        }

        /// <summary>
        /// Determines whether [is channel assigned] [the specified channel attribute].
        /// </summary>
        /// <param name="channelAttribute">The channel attribute.</param>
        /// <returns>
        /// 	<c>true</c> if [is channel assigned] [the specified channel attribute]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsChannelAssigned(IAttribute channelAttribute)
        {
            string value = channelAttribute.AsDisplayedValue();
            string code = GetCodeOfEnumeration(channelAttribute.Parent.Id, value);

            // A null code counts as assigned, because null is not equal to "NO".
            return !string.Equals(code, "NO");
        }

        /// <summary>
        /// Determines whether [is channel active] [the specified channel attribute].
        /// </summary>
        /// <param name="channelAttribute">The channel attribute.</param>
        /// <returns>
        /// 	<c>true</c> if [is channel active] [the specified channel attribute]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsChannelActive(IAttribute channelAttribute)
        {
            string value = channelAttribute.AsDisplayedValue();
            string code = GetCodeOfEnumeration(channelAttribute.Parent.Id, value);

            bool active = false;
            if (code != null)
            {
                // The enumeration code is dispatched by its prefix. "CD" is tested before "C1" to
                // "C4", and FTA and F2A compare the frequency against its thresholds. Any other
                // code counts as inactive.
                if (code.StartsWith("LI", StringComparison.OrdinalIgnoreCase))
                {
                    active = IsLIActive(code);
                }
                else if (code.StartsWith("CD", StringComparison.OrdinalIgnoreCase))
                {
                    active = IsCMDActive(code);
                }
                else if (code.StartsWith("C1", StringComparison.OrdinalIgnoreCase))
                {
                    active = IsCMD1Active(code);
                }
                else if (code.StartsWith("C2", StringComparison.OrdinalIgnoreCase))
                {
                    active = IsCMD2Active(code);
                }
                else if (code.StartsWith("C3", StringComparison.OrdinalIgnoreCase))
                {
                    active = IsCMD3Active(code);
                }
                else if (code.StartsWith("C4", StringComparison.OrdinalIgnoreCase))
                {
                    active = IsCMD4Active(code);
                }
                else if (string.Equals(code, "FTA") || string.Equals(code, "F2A"))
                {
                    active = IsFRHActive(code);
                }
            }

            return active;
        }

        /// <summary>
        /// Gets the code of enumeration.
        /// </summary>
        /// <param name="parameterId">The parameter id.</param>
        /// <param name="displayedValue">The displayed value.</param>
        /// <returns>The code of enumeration.</returns>
        private string GetCodeOfEnumeration(string parameterId, string displayedValue)
        {
            string result = string.Empty;

            IEnumerableAttribute attrToConvert = GetAttributeOfParameterFromRAM(parameterId, "Value") as IEnumerableAttribute;
            if (attrToConvert != null)
            {
                result = attrToConvert.GetCodeValueFromDisplayedValue(displayedValue);
            }

            return result;
        }

        /// <summary>
        /// Gets the raw value from displayed value.
        /// </summary>
        /// <param name="displayedValue">The displayed value.</param>
        /// <param name="parameterId">The parameter id.</param>
        /// <returns>The raw value from displayed value.</returns>
        private string GetRawValueFromDisplayedValue(string displayedValue, string parameterId)
        {
            string rawValue = string.Empty;

            IAttribute attrToConvert = GetAttributeOfParameterFromRAM(parameterId, "Value");

            if (attrToConvert != null && !String.IsNullOrEmpty(displayedValue))
            {
                object[] results = Kernel.ServicesManager.ExecuteInternalService(ParametersManagerServicesId, PMServicesType.ConvertToRawValueService, attrToConvert, displayedValue);
                if (results != null && results.Length > 0 && results[0] != null)
                {
                    rawValue = results[0].ToString();
                }
            }

            return rawValue;
        }

        /// <summary>
        /// Determines whether [is command register bit active] [the specified prefix].
        /// </summary>
        /// <param name="prefix">The prefix.</param>
        /// <param name="commandName">Name of the command.</param>
        /// <param name="currentValue">The current value.</param>
        /// <returns>
        /// 	<c>true</c> if [is command register bit active] [the specified prefix]; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsCommandRegisterBitActive(string prefix, string commandName, string currentValue)
        {
            bool active = false;

            int index;
            // The register bit index is the text after the prefix. Example: "C103" with prefix
            // "C1" reads bit 3 of cmd1Attribute. An index of 16 or more throws, because the
            // BitArray holds only 16 bits.
            if (commandName.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && int.TryParse(commandName.Substring(prefix.Length), NumberStyles.Integer, CultureInfo.InvariantCulture, out index))
            {
                active = GetBits(currentValue)?[index] ?? false;
            }

            return active;
        }

        /// <summary>
        /// Determines whether [is li register bit active] [the specified registry name].
        /// </summary>
        /// <param name="registryName">Name of the registry.</param>
        /// <param name="currentValue">The current value.</param>
        /// <returns>
        /// 	<c>true</c> if [is li register bit active] [the specified registry name]; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsLIRegisterBitActive(string registryName, string currentValue)
        {
            bool active = false;
            int value;

            if (registryName.StartsWith("LI", StringComparison.OrdinalIgnoreCase) && int.TryParse(registryName.Substring("LI".Length), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                // Logic input names are counted from 1, so LI1 maps to bit 0 of the IL1R register.
                int index = value - 1;
                active = GetBits(currentValue)?[index] ?? false;
            }

            return active;
        }

        /// <summary>
        /// Gets the bits.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The bits.</returns>
        private static BitArray GetBits(string value)
        {
            // A value that is not a valid UInt16 gives null, and callers then treat the bit as
            // inactive. Negative text also fails here.
            if (UInt16.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var intValue))
            {
                // BitConverter produces two bytes, so the resulting BitArray holds 16 bits, with
                // bit 0 as the least significant bit on a little-endian host.
                return new BitArray(BitConverter.GetBytes(intValue));
            }

            return null;
        }

        /// <summary>
        /// Handles the ValueChanged event of the FRH attribute.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="attribute">The attribute.</param>
        private void frhAttribute_ValueChanged(object sender, IAttribute attribute)
        {
            ActivateParameterSet();
        }

        /// <summary>
        /// Handles the ValueChanged event of the chax attribute.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="attribute">The attribute.</param>
        private void chaxAttribute_ValueChanged(object sender, IAttribute attribute)
        {
            ActivateParameterSet();
        }

        /// <summary>
        /// Handles the AttributeValueChanged event of the MotorRunningAtt control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="attribute">The attribute.</param>
        private void motorRunningAtt_ValueChanged(object sender, IAttribute attribute)
        {
            UpdateGattingOffStatus();
            ActivateParameterSet();
        }

        /// <summary>
        /// Handles the ValueChanged event of the register bit attribute.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="attribute">The register bit attribute.</param>
        private void registerBitAttribute_ValueChanged(object sender, IAttribute attribute)
        {
            ActivateParameterSet();
            CmdAndRefRelatedParamsUpdate();
        }

        /// <summary>
        /// Handles the ValueChanged event of the rcb attribute.   
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="attribute">The attribute.</param>
        private void rcbAttribute_ValueChanged(object sender, IAttribute attribute)
        {
            CmdAndRefRelatedParamsUpdate();
        }

        /// <summary>
        /// Read FDRStatus and FD30 attribute, attache event hanglder for accessing vlalues on its change
        /// </summary>
        private void UpdateFdrStatus()
        {
            fdrStatusAttribute = systExtraPMPort.GetAttribute("MDL#Environment|CFG#ApplicativeStates|ATB#FdrStatus");
            IParameter fds1Parameter = deviceModel.GetConfiguration(_ramConfigurationId).GetParameter("FDS0");
            IParameter fdr0Parameter = deviceModel.GetConfiguration(_ramConfigurationId).GetParameter("FDR0");
            if (fds1Parameter != null && fdrStatusAttribute != null && fdr0Parameter != null)
            {
                fds1ValueAttribute = fds1Parameter.GetAttribute("Value");
                fdr0ValueAttribute = fdr0Parameter.GetAttribute("Value");
                if (fds1ValueAttribute != null)
                {
                    fds1ValueAttribute.ValueChanged += Fds1ValueAttributeOnValueChanged;
                }

                if (fdr0ValueAttribute != null)
                {
                    // FDR0 changes use the same handler as FDS0, so the status message is
                    // refreshed when either one changes.
                    fdr0ValueAttribute.ValueChanged += Fds1ValueAttributeOnValueChanged;
                }

                UpdateFdrStatusMessage();
            }
        }
    }
}
