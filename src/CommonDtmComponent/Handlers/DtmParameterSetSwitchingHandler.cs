/*
 * Keeps a device's parameter-set switching in step with channel and register states: it picks an
 * active parameter set from two channel selectors, then copies that set's S-parameter values into
 * the settings parameters they address. InitializeHandler reads the device and system parameter
 * managers. InitializeParameters caches the needed attributes, adds the watched ones to
 * ValueAttributes, builds a Modbus-address-to-parameter map and applies the set once. Only after
 * that does InitializeHandler subscribe to every watched attribute. Each later value change
 * re-runs ActivateParameterSet, and ReleaseHandler drops the subscriptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using CommonDtmShared.Common;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Services;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Attributes.Mixed;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

namespace CommonDtmComponent.Handlers
{
    /// <summary>
    /// This class handles the logic to update the switching parameters on value change of the parameter associated with the switching parameter.
    /// </summary> 
    public class DtmParameterSetSwitchingHandler
    {
        #region Public Constructors

        /// <summary>
        /// Nothing is looked up here. The device brick later supplies the device parameters manager
        /// and the internal services, and the system device supplies the extra-data parameters
        /// manager holding the environment model.
        /// </summary>
        public DtmParameterSetSwitchingHandler(IDeviceBrick deviceBrick, ISystemDevice systemDeviceBrick)
        {
            _deviceBrick = deviceBrick;
            _systemDevice = systemDeviceBrick;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Initialize the handler.
        /// </summary>        
        public void InitializeHandler()
        {
            // Any exception from the lookups or from subscribing is swallowed, so a failure
            // part-way leaves the handler partly set up with no error reported.
            try
            {
                // Without a device parameters manager, _deviceModel stays null and every
                // device-side lookup in InitializeParameters yields null, so only the environment
                // attributes can end up watched.
                _devicePm = _deviceBrick?.ParametersManager;
                if (_devicePm != null)
                    _deviceModel = _devicePm.GetModel("DeviceParameters");

                InitializeParameters();
                // Must come after InitializeParameters, which is what fills ValueAttributes.
                InitializeValueChangedEvent();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Release the handler.
        /// </summary>
        public void ReleaseHandler()
        {
            try
            {
                // Only unsubscribes: ValueAttributes keeps its entries and the cached attribute
                // fields stay set.
                foreach (IAttribute attribute in ValueAttributes)
                {
                    attribute.ValueChanged -= OnParameterValueAttribute_ValueChanged;
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Virtual, so a derived handler can extend the lookups, and anything it adds to
        /// ValueAttributes is subscribed by InitializeHandler. _ramConfiguration must be set before
        /// the settings map and the RAM attribute lookups. ActivateParameterSet runs last, so the
        /// first evaluation sees every cached attribute.
        /// </summary>
        protected virtual void InitializeParameters()
        {
            try
            {
                _ramConfiguration = _deviceModel?.GetConfiguration("RAM");
                IGroup settingsGroup = _deviceModel?.GetGroup(SettingsGroup);
                _systemExtraPmPort = _systemDevice?.ExtraDataParametersManager;
                IModel environmentPmPath = _systemExtraPmPort?.GetModel("Environment");

                if (settingsGroup != null)
                {
                    // The map is built only when the group exists and GetParameters returns a
                    // List<IParameter>; otherwise _modbusAddressParameterId stays null.
                    var settingParameters = settingsGroup.GetParameters() as List<IParameter>;
                    if (settingParameters != null)
                    {
                        _modbusAddressParameterId = new Dictionary<int, string>();
                        UpdateModbusAddressParameterId(settingParameters);
                    }
                }

                // Each Get… helper caches an attribute in a field and, when it exists, adds it to
                // ValueAttributes, so a later change to it re-triggers ActivateParameterSet.
                GetMotorRunningStatusFromEnvironmentPm(environmentPmPath);

                // ActiveSet receives the computed set number in ActivateParameterSet; it is
                // written to, not watched.
                _activeParameterSetAttribute =
                    _systemExtraPmPort?.GetAttribute("MDL#Environment|CFG#SketchviewStates|PRM#ParameterSwitchingSet|ATB#ActiveSet");
                GetSynchronizationParameter();
                // Holds the companion *_SwitchingParameter entries used in
                // UpdateSwitchingParameterOnValueChange; when this is missing, values are copied
                // without the enum step.
                _switchingConfiguration = _deviceModel?.GetConfiguration(SwitchingParameterEnum);
                // FTD and F2D are only read as thresholds and never added to ValueAttributes, so
                // changing a threshold alone does not re-evaluate the active set.
                _ftdAttribute = _ramConfiguration?.GetParameter(Ftd)?.GetAttribute("Value");
                _f2dAttribute = _ramConfiguration?.GetParameter(F2d)?.GetAttribute("Value");
                GetChaxParametersFromRam();
                GetIlr1ParameterFromRam();
                GetFrhParameterFromRam();
                GetCmdParametersFromRam();
                // Applies the current state once, before any subscription exists.
                ActivateParameterSet();
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Subscribe to the value change event of each watched attribute.
        /// </summary>
        private void InitializeValueChangedEvent()
        {
            // Every attribute gets the same handler, so a change to any one of them re-evaluates
            // both channels and rewrites the whole set.
            foreach (IAttribute attribute in ValueAttributes)
            {
                attribute.ValueChanged += OnParameterValueAttribute_ValueChanged;
            }
        }

        /// <summary>
        /// Sender and attribute are ignored; the full evaluation runs on each change.
        /// </summary>
        private void OnParameterValueAttribute_ValueChanged(object sender, IAttribute attribute)
        {
            ActivateParameterSet();
        }

        /// <summary>
        /// Get Motor Running Status from EnvironmentPmPath
        /// </summary>
        private void GetMotorRunningStatusFromEnvironmentPm(IModel environmentPmPath)
        {
            // The motor state gates the frequency-threshold channel sources. If the DeviceStates
            // configuration or the MotorRunning parameter is missing, the field stays null and
            // FrequencyThresholdExceeded reports false.
            IConfiguration deviceStateConfig =
                environmentPmPath?.GetConfiguration("DeviceStates");
            _motorRunningStatus =
                deviceStateConfig?.GetParameter("MotorRunning")?.GetAttribute("Value");
            if (_motorRunningStatus != null)
            {
                ValueAttributes.Add(_motorRunningStatus);
            }
        }

        /// <summary>
        /// Reads each settings parameter's RAM mbAddress, parses it as an invariant integer and
        /// maps the address to the parameter id. Parameters without mbAddress, with a non-numeric
        /// one, or whose address is already taken are skipped. So if two parameters both sit at
        /// 3001, the one listed first keeps 3001.
        /// </summary>
        private void UpdateModbusAddressParameterId(List<IParameter> settingParameters)
        {
            foreach (IParameter modbusParameter in settingParameters)
            {
                IExtendedAttribute modbusAddressAttribute =
                    _ramConfiguration?.GetParameter(modbusParameter.Id)
                        ?.GetAttribute("mbAddress") as
                        IExtendedAttribute;

                int modbusAddress;
                if (_modbusAddressParameterId != null && modbusAddressAttribute != null &&
                    int.TryParse(modbusAddressAttribute.AsString(), NumberStyles.Integer,
                        CultureInfo.InvariantCulture, out modbusAddress) &&
                    !_modbusAddressParameterId.ContainsKey(modbusAddress))
                {
                    _modbusAddressParameterId?.Add(modbusAddress, modbusParameter.Id);
                }
            }
        }

        private void GetSynchronizationParameter()
        {
            // The Synchronized value drives IsOnline. Because it is watched, going online or
            // offline immediately re-selects the set, and offline always yields DoNotApply.
            _synchronizationAtt =
                _systemExtraPmPort?
                    .GetAttribute(
                        "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value");
            if (_synchronizationAtt != null)
            {
                ValueAttributes.Add(_synchronizationAtt);
            }
        }

        /// <summary>
        /// CMD to CMD3 back the CD, C1, C2 and C3 channel codes in IsChannelActive. Each one found
        /// is watched, so a bit change re-evaluates the channels.
        /// </summary>
        private void GetCmdParametersFromRam()
        {
            _cmdAttribute = _ramConfiguration?.GetParameter(Cmd)?.GetAttribute("Value");
            _cmd1Attribute = _ramConfiguration?.GetParameter(Cmd1)?.GetAttribute("Value");
            _cmd2Attribute = _ramConfiguration?.GetParameter(Cmd2)?.GetAttribute("Value");
            _cmd3Attribute = _ramConfiguration?.GetParameter(Cmd3)?.GetAttribute("Value");
            if (_cmdAttribute != null)
            {
                ValueAttributes.Add(_cmdAttribute);
            }

            if (_cmd1Attribute != null)
            {
                ValueAttributes.Add(_cmd1Attribute);
            }

            if (_cmd2Attribute != null)
            {
                ValueAttributes.Add(_cmd2Attribute);
            }

            if (_cmd3Attribute != null)
            {
                ValueAttributes.Add(_cmd3Attribute);
            }
        }

        private void GetFrhParameterFromRam()
        {
            // FRH is the frequency compared against the FTD and F2D thresholds.
            _frhAttribute = _ramConfiguration?.GetParameter(Frh)?.GetAttribute("Value");
            if (_frhAttribute != null)
            {
                ValueAttributes.Add(_frhAttribute);
            }
        }

        private void GetIlr1ParameterFromRam()
        {
            // IL1R backs the LI channel codes, whose numbers are one-based bit positions.
            _il1RAttribute = _ramConfiguration?.GetParameter(Il1R)?.GetAttribute("Value");
            if (_il1RAttribute != null)
            {
                ValueAttributes.Add(_il1RAttribute);
            }
        }

        private void GetChaxParametersFromRam()
        {
            // CHA1 and CHA2 are the two channel selectors inspected by GetActiveParameterSet.
            // Watching them makes a new channel assignment take effect at once.
            _cha1Attribute = _ramConfiguration?.GetParameter(Cha1)?.GetAttribute("Value");
            _cha2Attribute = _ramConfiguration?.GetParameter(Cha2)?.GetAttribute("Value");

            if (_cha1Attribute != null)
            {
                ValueAttributes.Add(_cha1Attribute);
            }

            if (_cha2Attribute != null)
            {
                ValueAttributes.Add(_cha2Attribute);
            }
        }

        /// <summary>
        /// Recomputes the active set. Then, for each parameter of the ParameterSetAddress group, it
        /// derives the control number and the matching S-parameter id and hands both to
        /// UpdateSwitchingParameterOnValueChange. The group is fetched again on every call.
        /// </summary>
        private void ActivateParameterSet()
        {
            ParameterSet activeParameterSet = GetActiveParameterSet();
            // The set is written even when it is DoNotApply, as its numeric value cast to ushort.
            _activeParameterSetAttribute?.ChangeFrom(this, (ushort)activeParameterSet);
            _parameterSetConfiguration = _deviceModel?.GetGroup(ParameterSetAddress);
            IList<IParameter> allParameteSettings = _parameterSetConfiguration?.GetParameters();
            if (allParameteSettings != null)
            {
                foreach (IParameter parameter in allParameteSettings)
                {
                    // A group parameter id such as 'AD07' gives control number 7; an id with no
                    // digits gives 0.
                    int parameterControlNumber = GetParameterControlNumber(parameter.Id);
                    if (activeParameterSet != ParameterSet.DoNotApply)
                    {
                        // With an enum value whose integer is 3 and control number 7, this yields
                        // 'S307'.
                        string sxyzParameterId = BuildSxyzParameterId(activeParameterSet, parameterControlNumber);
                        UpdateSwitchingParameterOnValueChange(parameter.Id, sxyzParameterId);
                    }
                }
            }
        }

        /// <summary>
        /// Runs only when IsOnline. Channel 2 active and assigned gives ParameterSet4. Otherwise an
        /// assigned channel 1 gives ParameterSet3 when active and ParameterSet2 when not. Anything
        /// else, including being offline, gives DoNotApply. So a channel 2 that is assigned but
        /// inactive falls through to channel 1.
        /// </summary>
        private ParameterSet GetActiveParameterSet()
        {
            ParameterSet activeParameterSet = ParameterSet.DoNotApply;

            // All four checks run before the online test, so the CHA1 and CHA2 attributes must
            // exist even when offline.
            bool cha1Active = IsChannelActive(_cha1Attribute);
            bool cha2Active = IsChannelActive(_cha2Attribute);

            bool cha1Assigned = IsChannelAssigned(_cha1Attribute);
            bool cha2Assigned = IsChannelAssigned(_cha2Attribute);

            if (IsOnline)
            {
                if (cha2Active && cha2Assigned)
                {
                    activeParameterSet = ParameterSet.ParameterSet4;
                }
                else if (cha1Assigned)
                {
                    activeParameterSet = cha1Active ? ParameterSet.ParameterSet3 : ParameterSet.ParameterSet2;
                }
            }

            return activeParameterSet;
        }

        /// <summary>
        /// Maps the channel's displayed choice to its enumeration code, upper-cases the prefix and
        /// reads the source that prefix names. LI tests a bit of IL1R; CD, C1, C2 and C3 test a bit
        /// of CMD to CMD3; FTA and F2A compare FRH with FTD or F2D. Any other prefix, such as the
        /// unassigned code NO, gives false.
        /// </summary>
        private bool IsChannelActive(IAttribute channelAttribute)
        {
            string displayedValue = channelAttribute.AsDisplayedValue();
            string registerName = GetCodeOfEnumeration(channelAttribute.Parent.Id, displayedValue);

            bool channelActive = false;
            if (registerName != null)
            {
                // The first two characters of the enumeration code (three for frequency threshold
                // codes) pick the source. A code shorter than two characters throws here.
                switch (registerName.Substring(0,
                    registerName.StartsWith(Fta, StringComparison.OrdinalIgnoreCase) ||
                    registerName.StartsWith(F2A, StringComparison.OrdinalIgnoreCase) ? 3 : 2).ToUpperInvariant())
                {
                    case Li:
                        // Example: code 'LI2' with IL1R at 2 (binary 10) tests bit index 1, which
                        // is set, so the channel is active.
                        channelActive = IsLiRegisterBitActive(registerName, _il1RAttribute.AsString());
                        break;
                    case Cd:
                        // Example: code 'CD3' with CMD at 8 (binary 1000) tests bit 3, which is
                        // set, so the channel is active. Command codes number their bits from
                        // zero, unlike LI.
                        channelActive = IsCommandRegisterBitActive(Cd, registerName, _cmdAttribute.AsString());
                        break;
                    case C1:
                        channelActive = IsCommandRegisterBitActive(C1, registerName, _cmd1Attribute.AsString());
                        break;
                    case C2:
                        channelActive = IsCommandRegisterBitActive(C2, registerName, _cmd2Attribute.AsString());
                        break;
                    case C3:
                        channelActive = IsCommandRegisterBitActive(C3, registerName, _cmd3Attribute.AsString());
                        break;
                    case Fta:
                        // Threshold sources count only while the motor runs; see
                        // FrequencyThresholdExceeded.
                        channelActive = FrequencyThresholdExceeded(_ftdAttribute);
                        break;
                    case F2A:
                        channelActive = FrequencyThresholdExceeded(_f2dAttribute);
                        break;
                }
            }

            return channelActive;
        }

        /// <summary>
        /// Strips the prefix and parses the rest as a zero-based bit position in the register's
        /// 16-bit value. A non-integer suffix, or a register value that is not an unsigned 16-bit
        /// number, gives false. A position outside 0–15 makes the BitArray indexer throw.
        /// </summary>
        private bool IsCommandRegisterBitActive(string prefix, string registerName, string currentValue)
        {
            bool cdRegisterBitActive = false;
            int bitPosition;
            if (registerName.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) &&
                int.TryParse(registerName.Substring(prefix.Length), NumberStyles.Integer, CultureInfo.InvariantCulture,
                    out bitPosition))
            {
                BitArray currentValueBits = GetBits(currentValue);
                if (currentValueBits != null) cdRegisterBitActive = currentValueBits[bitPosition];
            }

            return cdRegisterBitActive;
        }

        /// <summary>
        /// Both displayed values are converted back to raw text through the parameters-manager
        /// service before comparing. The result is true only when the motor-running attribute
        /// exists and is true and both raw values parse as integers. Reaching the threshold counts:
        /// raw 500 against threshold 500 gives true, and 499 gives false.
        /// </summary>
        private bool FrequencyThresholdExceeded(IAttribute frequencyThresholdAttribute)
        {
            bool frequencyThresholdExceeded = false;

            string frequencyValue =
                GetRawValueFromDisplayedValue(_frhAttribute.AsDisplayedValue(), _frhAttribute.Parent.Id);
            string frequencyThresholdValue = GetRawValueFromDisplayedValue(frequencyThresholdAttribute.AsDisplayedValue(),
                frequencyThresholdAttribute.Parent.Id);

            int frequency, threshold;
            if (_motorRunningStatus != null && _motorRunningStatus.AsBoolean() && int.TryParse(frequencyValue,
                NumberStyles.Integer, CultureInfo.InvariantCulture,
                out frequency) && int.TryParse(frequencyThresholdValue, NumberStyles.Integer,
                CultureInfo.InvariantCulture,
                out threshold))
            {
                frequencyThresholdExceeded = frequency >= threshold;
            }

            return frequencyThresholdExceeded;
        }

        /// <summary>
        /// Looks the parameter up again in the RAM configuration by id and calls the
        /// ConvertDisplayedValueToRawValue internal service; the first result element, as a string,
        /// is the raw value. An empty displayed value, a non-extended attribute, or an empty or
        /// null result gives an empty string, which the caller then fails to parse.
        /// </summary>
        private string GetRawValueFromDisplayedValue(string displayedValue, string parameterId)
        {
            string rawValue = string.Empty;

            IExtendedAttribute frequencyAttribute =
                _ramConfiguration?.GetParameter(parameterId)?.GetAttribute("Value") as
                    IExtendedAttribute;
            if (frequencyAttribute != null && !string.IsNullOrEmpty(displayedValue))
            {
                object[] result = _deviceBrick.Kernel.ServicesManager.ExecuteInternalService(
                    "ParametersManagerServices",
                    PMServicesType.ConvertDisplayedValueToRawValue, frequencyAttribute, displayedValue);
                if (result != null && result.Length != 0 && result[0] != null)
                {
                    rawValue = result[0].ToString();
                }
            }

            return rawValue;
        }

        private bool IsChannelAssigned(IAttribute channelAttribute)
        {
            string displayedValue = channelAttribute.AsDisplayedValue();
            // Only the exact, case-sensitive code 'NO' means unassigned. An empty code, returned
            // when the RAM attribute is not enumerable, counts as assigned.
            return !string.Equals(GetCodeOfEnumeration(channelAttribute.Parent.Id, displayedValue), "NO");
        }

        /// <summary>
        /// Resolves through the RAM configuration by the channel attribute's parent id. A parameter
        /// that is missing there, or not enumerable, yields an empty string.
        /// </summary>
        private string GetCodeOfEnumeration(string parameterId, string displayedValue)
        {
            string codeText = string.Empty;
            if (_ramConfiguration?.GetParameter(parameterId)?.GetAttribute("Value") is
                IEnumerableAttribute enumerableAttribute)
            {
                codeText = enumerableAttribute.GetCodeValueFromDisplayedValue(displayedValue);
            }

            return codeText;
        }

        /// <summary>
        /// Same scheme as IsCommandRegisterBitActive, except that LI numbers are one-based: LI1
        /// tests bit 0, LI16 tests bit 15, and LI0 gives index -1, which makes the BitArray indexer
        /// throw.
        /// </summary>
        private bool IsLiRegisterBitActive(string registryName, string currentValue)
        {
            bool liRegisterBitActive = false;
            int index;
            if (registryName.StartsWith(Li, StringComparison.OrdinalIgnoreCase) &&
                int.TryParse(registryName.Substring(Li.Length), NumberStyles.Integer, CultureInfo.InvariantCulture,
                    out index))
            {
                int bitPosition = index - 1;
                BitArray currentValueBits = GetBits(currentValue);
                if (currentValueBits != null) liRegisterBitActive = currentValueBits[bitPosition];
            }

            return liRegisterBitActive;
        }

        /// <summary>
        /// Parses the text as an unsigned 16-bit integer and returns its two bytes as 16 bits. On a
        /// little-endian machine, index n is bit n of the value, so '5' sets indexes 0 and 2.
        /// Negative, fractional or larger-than-65535 text gives null.
        /// </summary>
        private BitArray GetBits(string value)
        {
            BitArray currentValueBits = null;
            if (ushort.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out ushort currentValue))
            {
                currentValueBits = new BitArray(BitConverter.GetBytes(currentValue));
            }

            return currentValueBits;
        }

        /// <summary>
        /// Takes the first run of digits in the id: 'AD12' gives 12 and 'A1B2' gives 1. With no
        /// digits the group is empty, parsing fails and the method returns 0.
        /// </summary>
        private int GetParameterControlNumber(string parameterName)
        {
            Regex regex = new Regex(@"(?<Index>\d+)", RegexOptions.Compiled);
            int.TryParse(regex.Match(parameterName).Groups[Index].Value,
                NumberStyles.Integer, CultureInfo.CurrentCulture, out var controlNumber);

            return controlNumber;
        }

        private static string BuildSxyzParameterId(ParameterSet parameterSet, int parameterNumber)
        {
            // Builds 'S', then the set's integer value, then the number padded to at least two
            // digits. So 7 becomes '07', while 123 stays '123' rather than being cut.
            return $"S{(int)parameterSet}{parameterNumber.ToString("d2", CultureInfo.InvariantCulture)}";
        }

        /// <summary>
        /// Reads the group parameter's value as a Modbus address and looks it up in
        /// _modbusAddressParameterId to find the target settings parameter. It then gives that
        /// target the S-parameter's value. Any missing attribute, a non-numeric address or an
        /// unmapped address ends the method without writing anything.
        /// </summary>
        private void UpdateSwitchingParameterOnValueChange(string adxxParameterId, string sxyzParameterId)
        {
            if (!string.IsNullOrEmpty(adxxParameterId) && !string.IsNullOrEmpty(sxyzParameterId))
            {
                IExtendedAttribute adxxModbusParameterValueAttribute =
                    _ramConfiguration?.GetParameter(adxxParameterId)?.GetAttribute("Value");
                IAttribute adxxParameterValueAttribute = adxxModbusParameterValueAttribute;
                if (adxxModbusParameterValueAttribute != null)
                {
                    IExtendedAttribute sxyzModbusParameterValueAttribute =
                        _ramConfiguration?.GetParameter(sxyzParameterId)?.GetAttribute("Value");
                    IAttribute sxyzParameterValueAttribute = sxyzModbusParameterValueAttribute;
                    if (sxyzModbusParameterValueAttribute != null)
                    {
                        // The S-parameter's raw value is captured here; it is the value that gets
                        // applied to the target.
                        object rawValueAsObject = sxyzParameterValueAttribute.AsObject();

                        int modbusAddress;
                        if (int.TryParse(adxxParameterValueAttribute.AsObject().ToString(), NumberStyles.Integer,
                            CultureInfo.InvariantCulture, out modbusAddress) &&
                            _modbusAddressParameterId.TryGetValue(modbusAddress,
                                out string modbusAssociatedParameterId))
                        {
                            IExtendedAttribute modbusAssociatedParameterValueAttribute =
                                _ramConfiguration?.GetParameter(modbusAssociatedParameterId)?.GetAttribute("Value");
                            IAttribute associatedParameterValueAttribute = modbusAssociatedParameterValueAttribute;
                            if (modbusAssociatedParameterValueAttribute != null)
                            {
                                object[] result = null;

                                //on value change, update switching parameters.
                                if (_switchingConfiguration != null)
                                {
                                    // The target may have a companion '<id>_SwitchingParameter' in
                                    // the SwitchingEnumParameters configuration. When it does, the
                                    // raw value goes through that enum first.
                                    IParameter switchingParameter =
                                        _switchingConfiguration.GetParameter(
                                            modbusAssociatedParameterId + SwitchingParameterSuffix);
                                    if (switchingParameter != null)
                                    {
                                        IExtendedAttribute switchingModbusParameterValueAttribute =
                                            switchingParameter.GetAttribute("Value");
                                        IAttribute switchingParameterValueAttribute =
                                            switchingModbusParameterValueAttribute;
                                        if (switchingModbusParameterValueAttribute != null)
                                        {
                                            // On this path, a raw value that is not an integer
                                            // ends the method with nothing written. Without a
                                            // switching parameter, the same value would still be
                                            // converted and written below.
                                            if (!int.TryParse(rawValueAsObject.ToString(), NumberStyles.Integer,
                                                CultureInfo.InvariantCulture, out int rawValueAsInt))
                                                return;

                                            // Once the enum is set from the raw integer, its
                                            // displayed text replaces the raw value. The
                                            // conversion below therefore receives the enum's text
                                            // instead of the number.
                                            UpdateSwitchingEnumAttribute(associatedParameterValueAttribute,
                                                switchingParameterValueAttribute,
                                                rawValueAsInt);
                                            rawValueAsObject = switchingParameterValueAttribute.AsDisplayedValue();
                                        }
                                    }
                                }

                                //set the sxyz modbus value to the adxx modbus address parameter.
                                result =
                                    _deviceBrick.Kernel.ServicesManager.ExecuteInternalService(
                                        "ParametersManagerServices",
                                        PMServicesType.ConvertRawValueToDisplayedValue,
                                        associatedParameterValueAttribute,
                                        rawValueAsObject.ToString());


                                // The output of ConvertRawValueToDisplayedValue becomes the
                                // target's edit-mode value; a null or empty result writes nothing.
                                UpdateDisplayModeValue(result, modbusAssociatedParameterId);
                            }
                        }
                    }
                }
            }
        }

        private void UpdateDisplayModeValue(object[] result, String switchingParameterId)
        {
            if (result != null && result.Length != 0 && result[0] != null)
            {
                string value = result[0].ToString();

                WriteEditModeValue(switchingParameterId, value);
            }
        }

        /// <summary>
        /// The type test is on the first argument, which the caller passes as the target settings
        /// attribute. When it is an Int16MixedAttribute, the value written to the second argument
        /// is narrowed to short; otherwise it is passed as int. In an unchecked context, narrowing
        /// keeps only the low 16 bits, so 70000 becomes 4464.
        /// </summary>
        private void UpdateSwitchingEnumAttribute(IAttribute switchingParameterValueAttribute,
            IAttribute switchingEnumAttribute, int rawValueAsInt)
        {
            if (switchingParameterValueAttribute is Int16MixedAttribute)
            {
                switchingEnumAttribute.ChangeFrom(this, (short)rawValueAsInt);
            }
            else
            {
                switchingEnumAttribute.ChangeFrom(this, rawValueAsInt);
            }
        }

        /// <summary>
        /// Write edit mode value
        /// </summary>
        private void WriteEditModeValue(string parameterId, string displayValue)
        {
            // Looks the parameter up in the RAM configuration and passes the text to the
            // WriteEditModeValue internal service. A null or empty id, or a parameter without a
            // Value attribute, writes nothing.
            if (!string.IsNullOrEmpty(parameterId))
            {
                IExtendedAttribute parameterAttribute =
                    _ramConfiguration?.GetParameter(parameterId)?.GetAttribute("Value");
                IAttribute editModeAttribute = parameterAttribute;
                if (parameterAttribute != null)
                {
                    // Enum attributes keep their full displayed text, because stripping at the
                    // first space would cut a label such as 'Low speed' to 'Low'. Other attributes
                    // drop the unit, so '50.0 Hz' is written as '50.0'.
                    string valueWithoutUnit = editModeAttribute is IEnumAttribute
                        ? displayValue
                        : GetValueWithoutUnit(displayValue);

                    _deviceBrick.Kernel.ServicesManager.ExecuteInternalService("ParametersManagerServices",
                        PMServicesType.WriteEditModeValue, editModeAttribute, valueWithoutUnit);
                }
            }
        }

        /// <summary>
        /// Get value without unit from input.
        /// </summary>
        private string GetValueWithoutUnit(string numericText)
        {
            // Returns the text up to the first space. Text without a space comes back whole, a
            // leading space gives an empty string, and null or empty input gives an empty string.
            string valueWithoutUnit = null;
            if (string.IsNullOrEmpty(numericText))
            {
                valueWithoutUnit = string.Empty;
            }

            string[] splitValue = numericText?.Split(' ');
            if (splitValue != null && splitValue.Length > 0)
            {
                valueWithoutUnit = splitValue[0];
            }

            return valueWithoutUnit;
        }

        /// <summary>
        /// Returns true if the device is synchronized
        /// </summary>
        private bool IsOnline
        {
            get
            {
                // Compares the attribute's string form to 'YES' exactly and case-sensitively; a
                // missing synchronization attribute means offline.
                return _synchronizationAtt != null &&
                       _synchronizationAtt.AsString() == "YES";
            }
        }
        #endregion

        #region Constants

        /// <summary>
        /// Appended to a settings parameter id to find its companion in the SwitchingEnumParameters
        /// configuration.
        /// </summary>
        private const string SwitchingParameterSuffix = "_SwitchingParameter";
        private const string SettingsGroup = "SetParametre";
        private const string SwitchingParameterEnum = "SwitchingEnumParameters";

        #region regular expression

        /// <summary>
        /// Name of the capture group in GetParameterControlNumber's pattern.
        /// </summary>
        private const string Index = "Index";

        #endregion

        #region SetParametreGroup

        /// <summary>
        /// Group whose parameters each hold a Modbus address as their value; the digits in their
        /// ids give the control number used in the S-parameter id.
        /// </summary>
        private const string ParameterSetAddress = "ParameterSetAddress";
        private const string Cha1 = "CHA1";
        private const string Cha2 = "CHA2";

        #endregion

        #region Channels

        private const string Il1R = "IL1R";
        private const string Ftd = "FTD";
        private const string F2d = "F2D";

        #endregion

        #region Cd Register values

        private const string Cmd3 = "CMD3";
        private const string Cmd2 = "CMD2";
        private const string Cmd1 = "CMD1";
        private const string Cmd = "CMD";

        #endregion

        #region Frequency threshold

        private const string Frh = "FRH";
        /// <summary>
        /// These two prefixes are three characters long, which is why IsChannelActive takes three
        /// characters when a code starts with either one.
        /// </summary>
        private const string F2A = "F2A";
        private const string Fta = "FTA";

        #endregion

        #region switching parameter channel type

        private const string C3 = "C3";
        private const string C2 = "C2";
        private const string C1 = "C1";
        /// <summary>
        /// LI and CD to C3 are the two-character prefixes matched in IsChannelActive. LI suffixes
        /// are one-based; the others are zero-based.
        /// </summary>
        private const string Li = "LI";
        private const string Cd = "CD";

        #endregion

        #endregion

        #region Private Members

        private readonly IDeviceBrick _deviceBrick;
        private IModel _deviceModel;
        private IParametersManagerPort _devicePm;
        private IParametersManagerPort _systemExtraPmPort;
        private IAttribute _activeParameterSetAttribute;
        private IConfiguration _ramConfiguration;
        private IConfiguration _switchingConfiguration;
        private IGroup _parameterSetConfiguration;
        private IAttribute _cha1Attribute;
        private IAttribute _cha2Attribute;
        private IAttribute _synchronizationAtt;
        /// <summary>
        /// Maps a Modbus address to a settings parameter id. It stays null unless
        /// InitializeParameters gets the settings group's parameters as a List.
        /// </summary>
        private Dictionary<int, string> _modbusAddressParameterId;

        private readonly ISystemDevice _systemDevice;
        /// <summary>
        /// Cached RAM Value attributes read by the channel checks; each one is watched when found.
        /// </summary>
        private IAttribute _frhAttribute, _il1RAttribute, _cmdAttribute, _cmd1Attribute, _cmd2Attribute, _cmd3Attribute;
        private IAttribute _motorRunningStatus;
        /// <summary>
        /// Threshold attributes, read during evaluation but not watched.
        /// </summary>
        private IAttribute _ftdAttribute, _f2dAttribute;

        /// <summary>
        /// Every attribute whose change re-runs ActivateParameterSet. InitializeParameters fills
        /// it, InitializeHandler subscribes to it and ReleaseHandler unsubscribes; derived classes
        /// can add to it before subscription.
        /// </summary>
        protected IList<IAttribute> ValueAttributes = new List<IAttribute>();

        #endregion
    }
}
