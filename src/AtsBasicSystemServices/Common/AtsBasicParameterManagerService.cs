/*
 * Adapts the base parameter-manager service to a drive parameter port. The port is found lazily
 * through the kernel's element provider under a fixed address. Conversions between raw, displayed,
 * edit-mode and percentage values are mostly delegated to that port. Displayed values for device
 * parameters get their unit label appended, and the label is stripped again before converting
 * back. A write first converts the value and can be cancelled through a safety confirmation
 * dialog. Attribute-change handlers keep blocked-mode and delayed-notification state current in
 * direct mode, and copy custom attribute values to linked device parameters.
 */
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using CommonParameterTemplates;
using CommonParametersManager;
using RENLAVO.FM.Architecture;
using RENLAVO.SysDev.Architecture;
using RENLAVO.ProtMgr.Architecture;
using GUIDeviceLibrary.SafetyPopup;
using GUILibraryInterfaces.DataObjects.Common;
using ParametersManager.Architecture;
using ParametersManager.Descriptors;
using ParametersManager.Descriptors.DataTypes;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Attributes.Mixed;
using ParametersManager.Services;
using System;
using System.Collections.Generic;

namespace AtsBasicSystemServices.Common
{
    public class AtsBasicParameterManagerService : ParametersManagerServices
    {
        /// <summary>
        /// Compared with the inherited dtmMode; the Ethernet/Profinet change handling only runs in
        /// this mode.
        /// </summary>
        private const string DirectMode = "DIRECT_MODE";

        #region Private Constant

        /// <summary>
        /// Built on first use by SafetyMessagesInstance and kept for the service's lifetime.
        /// </summary>
        private GUIDeviceLibrary.SafetyPopup.SafetyMessages _mSafetyMsgs = null;

        /// <summary>
        /// Null when the service owner is not a DeviceBrick; ActionRequestHandler receives it as
        /// is.
        /// </summary>
        private readonly DeviceBrick _systemDeviceBrick = null;
        #endregion

        #region Constructors

#pragma warning disable CS0108
        public AtsBasicParameterManagerService(IServiceOwner serviceOwner)
            : base(serviceOwner)
#pragma warning restore CS0108
        {
            _systemDeviceBrick = serviceOwner as DeviceBrick;
        }

        #endregion

        #region Properties

        private IDtmParametersManagerPort _atsBasicParameterManagerPort;
        private ActionRequestHandler _actionRequestHandler;
        /// <summary>
        /// Resolves the port again when none is cached or the cached one reports Released. If the
        /// kernel is null, or the element is not present, the previously cached value (possibly
        /// null) is returned unchanged. Most overrides below treat a null result as a signal to
        /// fall back.
        /// </summary>
        private IDtmParametersManagerPort AtsBasicParameterManagerPort
        {
            get
            {
                if (kernel != null)
                {
                    if (_atsBasicParameterManagerPort == null || (_atsBasicParameterManagerPort != null && _atsBasicParameterManagerPort.Released))
                    {
                        string parameterManagerServiceAddress = kernel.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel";
                        if (kernel.ElementsProvider.ContainsElement(parameterManagerServiceAddress))
                        {
                            _atsBasicParameterManagerPort = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(parameterManagerServiceAddress).parameterManagerPort as IDtmParametersManagerPort;
                        }

                    }
                }
                return _atsBasicParameterManagerPort;
            }
        }

        /// <summary>
        /// Instance of SafetyMessages class.
        /// </summary>
        protected GUIDeviceLibrary.SafetyPopup.SafetyMessages SafetyMessagesInstance
        {
            get
            {
                if (_mSafetyMsgs == null)
                {
                    _mSafetyMsgs = new GUIDeviceLibrary.SafetyPopup.SafetyMessages();
                    IModel model = _atsBasicParameterManagerPort?.GetModel("DeviceParameters");
                    if (model!=null)
                    {
                        _mSafetyMsgs.FillSafetyDictionaries(model);
                    }
                }
                return _mSafetyMsgs;
            }
        }
        private ActionRequestHandler ActionRequestHandler
        {
            get
            {
                return _actionRequestHandler ?? (_actionRequestHandler = new ActionRequestHandler(_systemDeviceBrick));
            }
        }
        #endregion
        #region Methods
        protected override string GetRawValueOfAttribute(ICustomParameter customParameter, string attributeId)
        {
            string value;
            // The property is read twice, so the port may be resolved again between the check and
            // the call if it was released in between.
            if (AtsBasicParameterManagerPort != null)
            {
                value = AtsBasicParameterManagerPort.GetRawValueOfAttribute(customParameter, attributeId);
            }
            else
            {
                value = string.Empty;
            }

            return value;
        }
        /// <summary>
        /// The base value is converted by the port, which gives null when no port is found. For the
        /// five value-like attribute ids, the unit label is appended when CheckForUnitApplicability
        /// allows it. For example, "12" with unit "Hz" becomes "12 Hz".
        /// </summary>
        protected override string GetDisplayModeValueOfAttribute(ParametersManager.Valorizations.Attributes.IAttribute relatedAttribute)
        {
            string value = base.GetDisplayModeValueOfAttribute(relatedAttribute);
            value = AtsBasicParameterManagerPort?.TransformRealValueToDisplayedValue(relatedAttribute, value);
            if ((relatedAttribute.Id == "Value") ||
                (relatedAttribute.Id == "DisplayedValue") ||
                (relatedAttribute.Id == "DisplayedFactoryValue") ||
                (relatedAttribute.Id == "DisplayedMinValue") ||
                (relatedAttribute.Id == "DisplayedMaxValue"))
            {
                if (CheckForUnitApplicability(relatedAttribute))
                {
                    DeviceParameter deviceParameter = relatedAttribute.Parent as DeviceParameter;
                    if (deviceParameter != null && !string.IsNullOrEmpty(deviceParameter.UnitLabel))
                    {
                        value = $"{value} {deviceParameter.UnitLabel}";
                    }
                }
            }
            return value;
        }
        /// <summary>
        /// Reads the attribute straight from the custom parameter without any port conversion; a
        /// null parameter gives an empty string.
        /// </summary>
        protected override string GetDisplayModeValueOfAttribute(ICustomParameter customParameter, string attributeId)
        {
            string value;
            if (customParameter != null)
            {
                value = customParameter.GetAttributeValue(attributeId);
            }
            else
            {
                value = string.Empty;
            }
            return value;
        }
        /// <summary>
        /// Every occurrence of the unit label is removed before conversion. With no port, the
        /// result is null rather than the stripped text.
        /// </summary>
        protected override string GetRawValueFromDisplayModeValue(IAttribute relatedAttribute, string displayModeValue)
        {
            string rawValue = displayModeValue;
            var deviceParameter = relatedAttribute?.Parent as DeviceParameter;
            if (deviceParameter != null)
            {
                if (!string.IsNullOrEmpty(deviceParameter?.UnitLabel))
                {
                    rawValue = displayModeValue?.Replace(deviceParameter?.UnitLabel, string.Empty);
                }

            }
            return AtsBasicParameterManagerPort?.TransformDisplayedValueToRealValue(relatedAttribute, rawValue);
        }
        protected override string GetRawValueFromDisplayModeValue(ICustomParameter customParameter, string attributeId, string displayModeValue)
        {
            // Stays empty when the parameter is not a DeviceParameter; becomes null when the port
            // is missing.
            string value = string.Empty;
            var deviceParameter = customParameter as DeviceParameter;
            if (deviceParameter != null)
            {
                // Unlike the overload above, this one trims the leftover space. The label is only
                // stripped when it is set, because String.Replace throws on a null or empty
                // search string.
                if (!string.IsNullOrEmpty(deviceParameter.UnitLabel))
                {
                    displayModeValue = displayModeValue?.Replace(deviceParameter.UnitLabel, string.Empty).Trim();
                }
                value = AtsBasicParameterManagerPort?.TransformDisplayedValueToRealValue(deviceParameter, attributeId, displayModeValue);
            }
            return value;
        }
        /// <summary>
        /// The fallbacks of the two edit-mode overloads differ: this one gives an empty string, the
        /// attribute overload below defers to the base class.
        /// </summary>
        protected override string GetRawValueFromEditModeValue(ICustomParameter deviceParameter, string attributeId, string editModeValue)
        {
            string value;
            if (AtsBasicParameterManagerPort != null)
            {
                value = AtsBasicParameterManagerPort.TransformDisplayedValueToRealValue(deviceParameter, attributeId, editModeValue);
            }
            else
            {
                value = string.Empty;
            }

            return value;
        }
        protected override string GetRawValueFromEditModeValue(IAttribute relatedAttribute, string editModeValue)
        {
            string value;
            if (AtsBasicParameterManagerPort != null)
            {
                value = AtsBasicParameterManagerPort.TransformDisplayedValueToRealValue(relatedAttribute, editModeValue);
            }
            else
            {
                value = base.GetRawValueFromEditModeValue(relatedAttribute, editModeValue);
            }

            return value;
        }
        /// <summary>
        /// A null attribute gives an empty string. Otherwise the attribute's parent is passed as
        /// the custom parameter, or null when the parent is not one.
        /// </summary>
        protected override string GetPercentageModeValueOfAttribute(IAttribute relatedAttribute)
        {
            if (relatedAttribute == null)
            {
                return string.Empty;
            }
            return AtsBasicParameterManagerPort?.GetPercentageModeValueOfAttribute(relatedAttribute.Parent as ICustomParameter, relatedAttribute.Id);
        }
        protected override string GetPercentageModeValueOfAttribute(ICustomParameter parameter, string attributeId)
        {
            string value;
            if (AtsBasicParameterManagerPort != null)
            {
                value = AtsBasicParameterManagerPort.GetPercentageModeValueOfAttribute(parameter, attributeId);
            }
            else
            {
                value = string.Empty;
            }

            return value;
        }

        /// <summary>
        /// Gets the user Result from the safety Confirmation popup.
        /// </summary>
        /// <param name="relatedAttribute"></param>
        /// <param name="newValue"></param>
        /// <returns></returns>
        protected bool GetSafetyDialogResult(IAttribute relatedAttribute, string newValue)
        {
            bool result = true;

            DeviceParameter deviceParameter = relatedAttribute.Parent as DeviceParameter;
            if (deviceParameter != null)
            {
                if (SafetyMessagesInstance.SafetyParameters.TryGetValue(deviceParameter.Id, out SafetyMessages.SafetyParameter safetyParameter))
                {
                    if(safetyParameter.ListOfSafetyParameterValue?.Count > 0)
                    {
                        SafetyMessages.SafetyParameterValue safetyParameterValue = null;
                        // The value is first mapped to an enum code; for non-enum attributes, or
                        // an unknown display text, the value itself is compared with the list.
                        string enumId = GetEnumIdForDisplayValue(relatedAttribute, newValue);
                        if (string.IsNullOrEmpty(enumId))
                        {
                            enumId = newValue;
                        }
                        // Only the first entry whose ParameterValue matches is used.
                        foreach (SafetyMessages.SafetyParameterValue temp in safetyParameter.ListOfSafetyParameterValue)
                        {
                            if (temp.ParameterValue.Equals(enumId))
                            {
                                safetyParameterValue = temp;
                                break;
                            }

                        }
                        if (safetyParameterValue != null)
                        {
                            string avoidance = safetyParameterValue.StatementOfAvoidance;
                            string hazard = safetyParameterValue.StatementOfHazard;
                            string consequence = safetyParameter.Category.StatementOfConsequence;

                            // The category type is converted by name, so Enum.Parse throws if
                            // eSafetyType has no member with that name.
                            SafetyParams safetyParams = new SafetyParams((SafetyParams.eSafetyType)Enum.Parse(typeof(SafetyParams.eSafetyType), safetyParameter.Category.Type.ToString())
                                                                            , safetyParameter.Category.Title, SafetyParams.ePopupButtonType.OkCancel, hazard, avoidance, consequence, string.Empty);

                            if (kernel != null)
                            {
                                object[] dialogResultParameters =
                                    kernel.ElementsProvider
                                        .GetElement<FunctionsManagerBrick>(
                                            kernel.DomainId + "#FunctionModule#FunctionModule.DD.UserFunctions")?
                                        .DisplayComplexDialogBoxNoBorder("SafetyWarningDialogId", safetyParams);
                                if (dialogResultParameters != null && dialogResultParameters.Length > 0 && dialogResultParameters[0] is int && (int)dialogResultParameters[0] == (int)SafetyParams.ePopupButtonType.Cancel)
                                {
                                    result = false;
                                }
                            }

                        }

                    }

                }
            }

            return result;
        }

        /// <summary>
        /// The base edit value is converted by the port; the result is null when no port is found.
        /// </summary>
        protected override string GetEditModeValueOfAttribute(IAttribute relatedAttribute)
        {
            string value = base.GetEditModeValueOfAttribute(relatedAttribute);
            value = AtsBasicParameterManagerPort?.TransformRealValueToDisplayedValue(relatedAttribute, value);

            return value;
        }
       
        protected override string GetEditModeValueOfAttribute(ICustomParameter deviceParameter, string attributeId)
        {
            return AtsBasicParameterManagerPort?.GetEditModeValueOfAttribute(deviceParameter, attributeId);
        }
        /// <summary>
        /// The displayed value is converted to raw, stepped by the base class, and converted back.
        /// If the base returns null, the unconverted raw value is sent back through the port.
        /// Without a port, the old value is returned unchanged.
        /// </summary>
        protected override string GetEditModeIncrementedValue(IAttribute relatedAttribute, string oldEditModeValue)
        {
            string value = oldEditModeValue;
            string rawValue = AtsBasicParameterManagerPort?.TransformDisplayedValueToRealValue(relatedAttribute, oldEditModeValue);

            if (rawValue != null)
            {
                value = base.GetEditModeIncrementedValue(relatedAttribute, rawValue) ?? rawValue;
                value = AtsBasicParameterManagerPort?.TransformRealValueToDisplayedValue(relatedAttribute, value);
            }
            return value;
        }
        /// <summary>
        /// Mirrors the increment override, stepping the raw value down instead.
        /// </summary>
        protected override string GetEditModeDecrementedValue(IAttribute relatedAttribute, string oldEditModeValue)
        {
            string value = oldEditModeValue;
            string rawValue = AtsBasicParameterManagerPort?.TransformDisplayedValueToRealValue(relatedAttribute, oldEditModeValue);
            if (rawValue != null)
            {
                value = base.GetEditModeDecrementedValue(relatedAttribute, rawValue) ?? rawValue;
                value = AtsBasicParameterManagerPort?.TransformRealValueToDisplayedValue(relatedAttribute, value);
            }
            return value;
        }
        /// <summary>
        /// Enum attributes are resolved through a temporary attribute of the same data type and
        /// range. If setting the value throws, the exception is swallowed and the temporary
        /// attribute keeps the current value, so that value is shown instead. A non-empty result
        /// gets the unit label appended.
        /// </summary>
        protected override string GetDisplayModeValueFromRawValue(IAttribute relatedAttribute, string rawValue)
        {
            string value;
            if (relatedAttribute is IEnumerableAttribute)
            {
                // If the specified raw value is an enum, we have to transform it into a string with actual value
                // in order to get the help description.
                var enumerableDataType = relatedAttribute.DataType as DataType;
                if (enumerableDataType != null)
                {
                    ParametersManager.Valorizations.Attributes.Attribute tempAttribute =
                        enumerableDataType.InstantiateAttribute("temp", false, relatedAttribute.AsString());
                    tempAttribute.UpdateRange(enumerableDataType.GetRange());
                    double dummyValue;
                    // check if the specified raw or displayed value is a number or a string.
                    bool isDataTypeNumeric=double.TryParse(rawValue, out dummyValue);
                    try
                    {
                        if (isDataTypeNumeric) 
                            tempAttribute.ChangeFrom(this, rawValue, true);
                        else
                            tempAttribute.ChangeFromDisplayedString(this, rawValue, true);
                    }
                    catch (Exception)
                    {
                    }
                    rawValue = tempAttribute.AsDisplayedValue();
                }

            }
            value = AtsBasicParameterManagerPort?.TransformRealValueToDisplayedValue(relatedAttribute, rawValue);
            if (!string.IsNullOrEmpty(value))
            {
                var deviceParameter = relatedAttribute.Parent as DeviceParameter;
                if (deviceParameter != null && !string.IsNullOrEmpty(deviceParameter.UnitLabel))
                {
                    value = $"{value} {deviceParameter.UnitLabel}";
                }
            }
            return value;
        }
        /// <summary>
        /// Falls back to the base conversion when no port is found.
        /// </summary>
        protected override string GetEditModeValueFromRawValue(IAttribute relatedAttribute, string rawValue)
        {
            string value;
            if (AtsBasicParameterManagerPort != null)
            {
                value = AtsBasicParameterManagerPort.TransformRealValueToDisplayedValue(relatedAttribute, rawValue);
            }
            else
            {
                value = base.GetEditModeValueFromRawValue(relatedAttribute, rawValue);
            }
            return value;
        }

        /// <summary>
        /// The edit value is converted to raw before the base range check; without a port, the
        /// conversion is null and the value counts as out of range.
        /// </summary>
        protected override bool IsValueInRangeOfAttribute(IAttribute relatedAttribute, string editModeValueToCheck)
        {
            bool inRange = false;
            editModeValueToCheck = AtsBasicParameterManagerPort?.TransformDisplayedValueToRealValue(relatedAttribute, editModeValueToCheck);
            if (editModeValueToCheck != null)
            {
                inRange = base.IsValueInRangeOfAttribute(relatedAttribute, editModeValueToCheck);
            }
            return inRange;
        }

        /// <summary>
        /// Order matters: the value is converted first, then confirmed through the safety dialog,
        /// and written only if the dialog was not cancelled and the conversion gave a non-null
        /// value. A refused or failed write returns false.
        /// </summary>
        protected override bool WriteEditModeValueToAttribute(object sender, IAttribute relatedAttribute, string newEditModeValue)
        {
            bool value = false;
            newEditModeValue = AtsBasicParameterManagerPort?.TransformDisplayedValueToRealValue(relatedAttribute, newEditModeValue);
            if (GetSafetyDialogResult(relatedAttribute, newEditModeValue))
            {
                if (newEditModeValue != null)
                {
                    value = base.WriteEditModeValueToAttribute(sender, relatedAttribute, newEditModeValue);

                }
            }
            return value;
        }


        /// <summary>
        /// The extra handling applies only in direct mode, and only to attributes whose parent path
        /// is in the port's Ethernet-advance or Profinet list. The base handler runs afterwards in
        /// every case.
        /// </summary>
        protected override void OnAttributeValueChanged(object sender, IAttribute relatedAttribute, bool persistedValueChanged)
        {
            var parametersManagerPort = AtsBasicParameterManagerPort;
            if (dtmMode == DirectMode && parametersManagerPort != null && relatedAttribute != null)
            {
                if (parametersManagerPort.GetEthernetAdvanceList != null && parametersManagerPort.GetEthernetAdvanceList.Contains(relatedAttribute.Parent.Path) ||
                    (parametersManagerPort.GetProfinetParametersList != null && parametersManagerPort.GetProfinetParametersList.Contains(relatedAttribute.Parent.Path)))
                {
                    IConfiguration configuration;
                    IParameter relatedAttribParameter = relatedAttribute.Parent as IParameter;
                    // For a persisted parameter, the configuration is the parameter's parent;
                    // otherwise the attribute's own parent is tried.
                    if (relatedAttribParameter != null && relatedAttribParameter.Persisted)
                    {
                        configuration = relatedAttribParameter.Parent as IConfiguration;
                    }
                    else
                    {
                        configuration = relatedAttribute.Parent as IConfiguration;
                    }
                    if (IsPersistable(relatedAttribute, configuration))
                    {
                        // A persisted change made while notifications are delayed is recorded in
                        // the flag. A non-persisted change updates blocked mode instead.
                        if (persistedValueChanged && DelayNotificationsToContainer)
                        {
                            valueChangedWhenNotificationDelayed = true;
                        }
                        if (!persistedValueChanged)
                        {
                            ManageBlockedMode(relatedAttribute);
                        }
                    }
                    
                }
            }
            base.OnAttributeValueChanged(sender, relatedAttribute, persistedValueChanged);
        }
        /// <summary>
        /// This function will be call when there is a change in an attribute value.
        /// </summary>
        /// <param name="customParameter">the custom parameter that the attribute was changed</param>
        /// <param name="attributeId">the custom parameter's attribute Id</param>
        protected override void OnAttributeValueChanged(ICustomParameter customParameter, string attributeId)
        {
            base.OnAttributeValueChanged(customParameter, attributeId);
            Dictionary<Parameter, Dictionary<string, Parameter>> linkedParameters = _atsBasicParameterManagerPort?.GetModel("DeviceParameters")?.GetLinkedParametersWithCustomAttribute();
            if (linkedParameters == null)
            {
                return;
            }
            foreach (KeyValuePair<Parameter, Dictionary<string, Parameter>> device in linkedParameters)
            {
                foreach (KeyValuePair<string, Parameter> linkedStr in device.Value)
                {
                    string attributeStr = linkedStr.Key;
                    Parameter linkedParameter = linkedStr.Value;

                    if (customParameter.Id.Equals(linkedParameter.Id) && attributeId.Equals(attributeStr))
                    {
                        DeviceParameter dev = device.Key as DeviceParameter;

                        if (dev != null)
                        {
                            dev.SetAttributeValue(attributeId, customParameter.GetAttributeValue(attributeId));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns [whether a modified list was obtained, list of ModifiedParametersInfo].
        /// Attributes whose Id is in the exclusion list are skipped. The persisted value is
        /// formatted as "value unit", which leaves a trailing space when there is no unit.
        /// </summary>
        public override object[] GetListOfModifiedParametersInfo()
        {
            List<string> excludedMnemos = new List<string> {"CustomProfile", "100/101Generic", "100/101ATS430", "InputSize","OutputSize" };
            var modifiedParams = GetListOfModifiedParameters();
            List<ModifiedParametersInfo> modifiedParametersList = new List<ModifiedParametersInfo>();
            
            if (modifiedParams != null)
            {
                foreach(IAttribute attribute in modifiedParams)
                {
                    if (!(excludedMnemos.Contains(attribute.Id)))
                    {
                        // Device parameters take their code from the Mnemo attribute and their
                        // current value from DisplayedValue. Other Parameter parents use their Id
                        // and the attribute's own displayed value.
                        if (attribute.Parent is DeviceParameter currentParameter)
                        {
                            var modifiedParameter = new ModifiedParametersInfo();
                            var paramMnemo = currentParameter.GetAttribute("Mnemo");
                            var paramLongLabel = currentParameter.GetAttribute("LongLabel");
                            modifiedParameter.Code = paramMnemo?.AsString();
                            modifiedParameter.LongLabel = paramLongLabel?.AsString();
                            modifiedParameter.CurrentValue = currentParameter.DisplayedValue;
                            string realPersistedValue = AtsBasicParameterManagerPort?.TransformRealValueToDisplayedValue(attribute, attribute.PersistedValueAsDisplayedValue());
                            modifiedParameter.PersistedValue = $"{realPersistedValue} {currentParameter.UnitLabel}";
                            modifiedParametersList.Add(modifiedParameter);

                        }
                        else if (attribute.Parent is Parameter currentCustomParameter)
                        {
                            var modifiedParameter = new ModifiedParametersInfo();
                            var paramLongLabel = currentCustomParameter.GetAttribute("LongLabel");
                            modifiedParameter.Code = currentCustomParameter.Id;
                            modifiedParameter.LongLabel = paramLongLabel?.AsString();
                            modifiedParameter.CurrentValue = attribute.AsDisplayedValue();
                            string realPersistedValue = AtsBasicParameterManagerPort?.TransformRealValueToDisplayedValue(attribute, attribute.PersistedValueAsDisplayedValue());
                            var unitLabel = currentCustomParameter.GetAttribute("UnitLabel")?.AsString();
                            modifiedParameter.PersistedValue = $"{realPersistedValue} {unitLabel}";
                            modifiedParametersList.Add(modifiedParameter);
                        }
                    }
                }
            }
            
            return new object[] { modifiedParams != null, modifiedParametersList };
        }
        
        /// <summary>
        /// Gets the Enum Id from display value.
        /// </summary>
        /// <param name="valueAttribute">Value attribute of the parameter.</param>
        /// <param name="newDisplayValue">Display value.</param>
        /// <returns></returns>
        private string GetEnumIdForDisplayValue(IAttribute valueAttribute, string newDisplayValue)
        {
            // Empty for non-enum attributes, which makes GetSafetyDialogResult fall back to the
            // raw value.
            string value = string.Empty;
            IEnumerableAttribute enumAttribute = valueAttribute as IEnumerableAttribute;
            if (enumAttribute != null)
            {
                value = enumAttribute.GetCodeValueFromDisplayedValue(newDisplayValue);
            }
            return value;
        }

        /// <summary>
        /// Checks if the attribute value is a number or an enum
        /// </summary>
        /// <param name="valueAttribute">Value attribute of the parameter.</param>
        /// <returns></returns>
        private bool CheckForUnitApplicability(IAttribute valueAttribute)
        {
            // Non-mixed attributes always take a unit. Mixed attributes take one only when their
            // value parses as a long integer: "50" does, while a text entry does not.
            return !(valueAttribute is AbstractMixedAttribute) || long.TryParse(valueAttribute.AsString(), out _);
        }

        #endregion
    }
}
