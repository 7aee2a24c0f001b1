/*
 * Turns raw values held by the GpHandler's PS3 interpreter into the strings shown for device
 * parameters: current, factory, minimum or maximum, and percentage of range. It also converts
 * attribute values between real and displayed forms. Each entry resolves the lookup key the same
 * way: the Mnemo for parameters with linked attributes, otherwise the Id. It then fetches the PS3
 * parameter info and lets the private GetValue pick a conversion by PS3 type. PS3 lookups run
 * under accessLock, so calls through one instance run one at a time. Every internal method
 * swallows exceptions, returning an empty string or leaving the target property as it was.
 */
namespace AtsBasicParameterManager.ParameterValueHandlers
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    using AtsBasicDtmModel;

    using AtsBasicParameterManager.OperationHandlers;

    using CommonParameterTemplates;

    using ParametersManager.Valorizations.Attributes;
    using ParametersManager.Valorizations.Attributes.Enum;
    using ParametersManager.Valorizations.Attributes.Mixed;
    using ParametersManager.Valorizations.Parameters;
    using ParametersManager.Tools;

    public class ParameterDisplayValueHandler
    {
        /// <summary>
        /// Supplies Ps3Interpreter, the current configuration, the attribute-to-mnemo map and the
        /// value handler. The constructor rejects null, so it is non-null for the instance's
        /// lifetime.
        /// </summary>
        private readonly GpHandler gpHandlerObj;

        /// <summary>
        /// Serializes this instance's conversions and belongs to this instance only. Monitor locks
        /// are re-entrant, so methods here can call one another under it on the same thread.
        /// </summary>
        private readonly object accessLock = new object();

        /// <summary>
        /// Initializes a new instance of the ParameterDisplayValueHandler class.
        /// </summary>
        /// <param name="gpHandler">The gp handler object reference.</param>
        public ParameterDisplayValueHandler(GpHandler gpHandler)
        {
            this.gpHandlerObj = gpHandler
                ?? throw new NullReferenceException("GpHandler object can not be null.");
        }

        /// <summary>
        /// Updates the displayed parameter value in a thread safe way.
        /// </summary>
        /// <param name="deviceParameter">The device parameter reference.</param>
        internal void UpdateDisplayValue(DeviceParameter deviceParameter)
        {
            try
            {
                // Raw current value converted by PS3 type, without unit.
                string sNewVal = this.GetCurrentValue(deviceParameter);
                // For an enumerable Value attribute the shown text comes from the attribute's own
                // code, not from sNewVal; otherwise the unit label is appended.
                deviceParameter.DisplayedValue = this.GetValueWithUnit(deviceParameter, sNewVal);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Updates the parameter displayed factory value thread safely.
        /// </summary>
        /// <param name="deviceParameter">The device parameter reference.</param>
        internal void UpdateFactoryValue(DeviceParameter deviceParameter)
        {
            try
            {
                // Fetched before the lock is taken; it is only used by the CUS branch.
                string factoryValue = this.GetFactoryValue(deviceParameter);
                IExtendedAttribute valueAttribute = deviceParameter.GetAttribute("Value");

                lock (this.accessLock)
                {
                    // If CGTY or its Value attribute is missing from the current configuration,
                    // DisplayedFactoryValue is left untouched.
                    IExtendedAttribute cgtyAttribute = this.gpHandlerObj.GetCurrentConfiguration().GetParameter("CGTY")?.GetAttribute("Value");
                    if (cgtyAttribute != null)
                    {
                        // Exact, case-sensitive match: "CUS" uses the PS3 default as factory
                        // value, and every other CGTY value uses the parameter's OemConf0Value
                        // attribute.
                        if (cgtyAttribute.AsString().Equals("CUS"))
                        {
                            this.UpdateFactoryValueForCus(deviceParameter, valueAttribute, factoryValue);
                        }
                        else
                        {
                            this.UpdateFactoryValueForOem(deviceParameter, valueAttribute);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Gets the device parameter current value.
        /// </summary>
        /// <param name="deviceParameter">The device parameter.</param>
        /// <returns>Returns the device parameter current value in string format.</returns>
        internal string GetCurrentValue(DeviceParameter deviceParameter)
        {
            string displayedValue = string.Empty;

            try
            {
                lock (this.accessLock)
                {
                    string paramId = this.GetParameterId(deviceParameter);

                    AtlasParameter parameter = this.gpHandlerObj.Ps3Interpreter.GetParameterInfo(paramId);
                    if (parameter != null)
                    {
                        // For signed parameters the cast keeps the low 32 bits and reads them as
                        // signed, e.g. CurrentValue 4294967295 becomes -1; unsigned values pass
                        // through as they are.
                        long paramValue = this.gpHandlerObj.Ps3Interpreter.IsParameterSigned(paramId)
                            ? (int)parameter.CurrentValue
                            : parameter.CurrentValue;
                        // SIMPLE and ATTCHECK give PS3-transformed text; INDEXED, MANAGED and
                        // BOOLEAN give the raw number. The unit is added later by
                        // UpdateDisplayValue.
                        displayedValue = this.GetValue(deviceParameter, DisplayValueType.Current, paramValue);
                    }
                }
            }
            catch (Exception)
            {
            }

            return displayedValue;
        }

        /// <summary>
        /// Converts a caller-supplied raw value instead of the stored one.
        /// </summary>
        internal string GetValue(DeviceParameter deviceParameter, long curValue)
        {
            string displayedValue = string.Empty;

            try
            {
                lock (this.accessLock)
                {
                    string paramId = this.GetParameterId(deviceParameter);

                    AtlasParameter parameter = this.gpHandlerObj.Ps3Interpreter.GetParameterInfo(paramId);
                    if (parameter != null)
                    {
                        // None behaves like Current in GetValue, but the value is the caller's
                        // curValue with no signed cast applied.
                        string result = this.GetValue(deviceParameter, DisplayValueType.None, curValue);
                        // For an enumerable attribute the returned text reflects the attribute's
                        // present code rather than curValue.
                        displayedValue = this.GetValueWithUnit(deviceParameter, result);
                    }
                }
            }
            catch (Exception)
            {
            }

            return displayedValue;
        }

        /// <summary>
        /// Builds the shown text for the Value attribute: an enum label when one exists, otherwise
        /// value plus unit label.
        /// </summary>
        private string GetValueWithUnit(DeviceParameter deviceParameter, string value)
        {
            string displayedValue;

            IExtendedAttribute attribute = deviceParameter.GetAttribute("Value");
            var enumAttribute = attribute as IEnumerableAttribute;
            if (enumAttribute != null)
            {
                // A mixed attribute whose current code has no enum label is holding a number, so
                // the value with unit is used. TrimEnd drops the trailing space when the label is
                // empty, e.g. "12" with "" gives "12".
                if (attribute is AbstractMixedAttribute &&
                    enumAttribute.GetDisplayedValueFromCode(attribute.AsString()) == null)
                {
                    displayedValue = (value + " " + deviceParameter.UnitLabel).TrimEnd();
                }
                else
                {
                    // Can be null when a non-mixed enumerable attribute's code has no label.
                    displayedValue = enumAttribute.GetDisplayedValueFromCode(attribute.AsString());
                }
            }
            else
            {
                // Trim cleans both sides, e.g. an empty value with unit "V" yields "V".
                displayedValue = (value + " " + deviceParameter.UnitLabel).Trim();
            }

            return displayedValue;
        }

        /// <summary>
        /// Converts DefaultValue by PS3 type. For INDEXED, MANAGED and BOOLEAN the Default path
        /// ignores it and asks ParamValueHandler instead. Returns empty when the parameter is
        /// unknown.
        /// </summary>
        internal string GetFactoryValue(DeviceParameter deviceParameter)
        {
            string displayedValue = string.Empty;

            try
            {
                lock (this.accessLock)
                {
                    string paramId = this.GetParameterId(deviceParameter);

                    AtlasParameter parameter = this.gpHandlerObj.Ps3Interpreter.GetParameterInfo(paramId);
                    if (parameter != null)
                    {
                        displayedValue = this.GetValue(deviceParameter, DisplayValueType.Default, parameter.DefaultValue);
                    }
                }
            }
            catch (Exception)
            {
            }

            return displayedValue;
        }

        /// <summary>
        /// Gives the displayed maximum (the default) or minimum with unit. The maximum and minimum
        /// value handlers use it to fill DisplayedMaxValue and DisplayedMinValue.
        /// </summary>
        internal string GetDisplayValue(DeviceParameter deviceParameter, bool getMaxValue = true)
        {
            string sDisplayValue = string.Empty;

            try
            {
                lock (this.accessLock)
                {
                    // Same key rule as GetParameterId, written inline.
                    string paramId = deviceParameter.Id;
                    if (deviceParameter.HasLinkedAttributes())
                    {
                        paramId = deviceParameter.Mnemo;
                    }

                    AtlasParameter parameter = this.gpHandlerObj.Ps3Interpreter.GetParameterInfo(paramId);
                    if (parameter != null)
                    {
                        switch (parameter.Type)
                        {
                            case AtlasParameter.EnumType.ATTCHECK:
                            case AtlasParameter.EnumType.SIMPLE:
                                // With getMaxValue false, MinimumValue is converted instead.
                                sDisplayValue = this.gpHandlerObj.Ps3Interpreter.TransformRealValueToDisplayedValue(
                                    parameter.Mnemo,
                                    getMaxValue ? parameter.MaximumValue : parameter.MinimumValue);
                                break;
                            // Enumerated types have no numeric bound, so the text stays empty for
                            // them.
                            case AtlasParameter.EnumType.INDEXED:
                                break;
                            case AtlasParameter.EnumType.MANAGED:
                                break;
                            case AtlasParameter.EnumType.BOOLEAN:
                                break;
                        }

                        // Whether a unit exists is judged by the PS3 parameter's Unit, but the
                        // text appended is the device parameter's UnitLabel. For types left empty
                        // above, the result is then the label alone.
                        if (!string.IsNullOrEmpty(parameter.Unit))
                        {
                            sDisplayValue = (sDisplayValue + " " + deviceParameter.UnitLabel).Trim();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return sDisplayValue;
        }

        /// <summary>
        /// Converts one attribute's displayed value to its real value through TransFormValue. Input
        /// with no applicable conversion comes back unchanged; an exception gives an empty string.
        /// </summary>
        internal string TransformDisplayedValueToRealValue(IAttribute relatedAttribute, string displayedValue)
        {
            string sRealValue = string.Empty;

            try
            {
                lock (this.accessLock)
                {
                    sRealValue = this.TransFormValue(relatedAttribute, displayedValue, TransformValueType.DisplayValueToRealValue);
                }
            }
            catch (Exception)
            {
            }

            return sRealValue;
        }

        /// <summary>
        /// Works from the parameter rather than one attribute. DeviceParameter instances use the
        /// Mnemo or Id key rule; other ICustomParameter types use their Id.
        /// </summary>
        internal string TransformDisplayedValueToRealValue(
            ICustomParameter deviceParameter,
            string attributeId,
            string displayedValue)
        {
            string sRealValue = string.Empty;

            if (deviceParameter != null)
            {
                try
                {
                    lock (this.accessLock)
                    {
                        string paramId = deviceParameter.Id;
                        var innerParameter = deviceParameter as DeviceParameter;
                        if (innerParameter != null)
                        {
                            paramId = this.GetParameterId(innerParameter);
                        }

                        // Only parameters known to PS3 are converted. If the mnemo is listed but
                        // GetParameterInfo returns null, the result stays empty.
                        if (this.gpHandlerObj.Ps3Interpreter.ParameterMnemos.Contains(paramId))
                        {
                            if (this.gpHandlerObj.Ps3Interpreter.GetParameterInfo(paramId) != null)
                            {
                                sRealValue = this.gpHandlerObj.Ps3Interpreter.TransformDisplayedValueToRealValue(paramId, displayedValue).ToString();
                            }
                        }
                        else
                        {
                            // Parameters unknown to PS3 return the stored attribute value and
                            // ignore displayedValue.
                            sRealValue = deviceParameter.GetAttribute(attributeId).AsString();
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            return sRealValue;
        }

        /// <summary>
        /// Reverse direction through TransFormValue; numeric text that does not parse as long is
        /// returned unchanged.
        /// </summary>
        internal string TransformRealValueToDisplayValue(IAttribute relatedAttribute, string realValue)
        {
            string sDisplayValue = string.Empty;

            try
            {
                lock (this.accessLock)
                {
                    sDisplayValue = this.TransFormValue(relatedAttribute, realValue, TransformValueType.RealValueToDisplayValue);
                }
            }
            catch (Exception)
            {
            }

            return sDisplayValue;
        }

        /// <summary>
        /// Gives where the parameter's value sits within [MinimumValue, MaximumValue] as a
        /// percentage rounded to 2 decimals, in invariant format. Returns empty when any step
        /// cannot be resolved.
        /// </summary>
        internal string GetPercentageModeValueOfAttribute(ICustomParameter customParameter, string attributeId)
        {
            string sPercentageMode = string.Empty;

            try
            {
                lock (this.accessLock)
                {
                    if (this.gpHandlerObj != null)
                    {
                        var parameter = customParameter as DeviceParameter;
                        if (parameter != null)
                        {
                            string paramId = this.GetParameterId(parameter);
                            AtlasParameter gpParamObj = this.gpHandlerObj.Ps3Interpreter.GetParameterInfo(paramId);
                            if (gpParamObj != null)
                            {
                                long minValue = gpParamObj.MinimumValue, maxValue = gpParamObj.MaximumValue;

                                // Starts from the shown text, not CurrentValue, so the result
                                // follows DisplayedValue.
                                string sParamDisplayedValue = parameter.DisplayedValue;
                                if (!string.IsNullOrEmpty(parameter.UnitLabel))
                                {
                                    // Replace removes every occurrence of the label before the
                                    // text is converted back.
                                    sParamDisplayedValue = sParamDisplayedValue.Replace(parameter.UnitLabel, string.Empty);
                                }

                                // Converted back to a real value through the ICustomParameter
                                // overload, re-entering the lock. Results that are not whole
                                // numbers leave the string empty.
                                if (long.TryParse(this.TransformDisplayedValueToRealValue(parameter, attributeId, sParamDisplayedValue), out long attributeValue))
                                {
                                    // Example: min 10, max 40, real 20 gives value 10 and total
                                    // 30.
                                    long total = maxValue - minValue, value = attributeValue - minValue;

                                    // When min equals max there is no span to divide by, and the
                                    // result stays empty.
                                    if (total != 0)
                                    {
                                        // value * 100 is computed in long arithmetic before the
                                        // double division: 1000 / 30.0 = 33.333...
                                        double dPercentModeValue = (value * 100) / (double)total;

                                        // Rounding and the invariant string round trip leave
                                        // 33.33, which is written as "33.33".
                                        if (double.TryParse(
                                            Math.Round(dPercentModeValue, 2)
                                                .ToString(CultureInfo.InvariantCulture),
                                            NumberStyles.Float,
                                            CultureInfo.InvariantCulture,
                                            out dPercentModeValue))
                                        {
                                            sPercentageMode = dPercentModeValue.ToString(CultureInfo.InvariantCulture);
                                        }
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

            return sPercentageMode;
        }

        /// <summary>
        /// Uses the PS3 default factoryValue.
        /// </summary>
        private void UpdateFactoryValueForCus(DeviceParameter deviceParameter, IExtendedAttribute valueAttribute, string factoryValue)
        {
            // For enumerable attributes the factory value must parse as int. It is then matched to
            // the possible-value key carrying that code, and that key's label is shown.
            if (valueAttribute != null &&
                valueAttribute is IEnumerableAttribute enumAttribute)
            {
                if (int.TryParse(factoryValue, out int factoryValueInInt))
                {
                    var paramId = this.GetParameterId(deviceParameter);
                    var possibleValues = this.gpHandlerObj.Ps3Interpreter.GetParameterPossibleValues(paramId);
                    if (possibleValues != null && possibleValues.ContainsValue(factoryValueInInt))
                    {
                        foreach (var possibleValue in
                            possibleValues.Where(possibleValue => possibleValue.Value == factoryValueInInt))
                        {
                            // Only the first matching key is used.
                            deviceParameter.DisplayedFactoryValue =
                                enumAttribute.GetDisplayedValueFromCode(possibleValue.Key);
                            return;
                        }
                    }
                    else if (valueAttribute is AbstractMixedAttribute)
                    {
                        // A mixed attribute with no matching code shows the number plus the unit
                        // label, untrimmed.
                        deviceParameter.DisplayedFactoryValue = factoryValue + " " + deviceParameter.UnitLabel;
                    }
                }

                // Other enumerable cases leave DisplayedFactoryValue unchanged: text that does not
                // parse, or a non-mixed attribute with no match.
                return;
            }

            // Non-enumerable attributes show the number plus unit, trimmed.
            deviceParameter.DisplayedFactoryValue = (factoryValue + " " + deviceParameter.UnitLabel).Trim();
        }

        /// <summary>
        /// Takes the factory value from the parameter's OemConf0Value attribute; when that
        /// attribute value is null, nothing is set.
        /// </summary>
        private void UpdateFactoryValueForOem(DeviceParameter deviceParameter, IExtendedAttribute valueAttribute)
        {
            var paramId = this.GetParameterId(deviceParameter);

            var oemConf0Value = deviceParameter.GetAttributeValue("OemConf0Value");
            if (oemConf0Value != null)
            {
                // Parsed with NumberStyles.Any in invariant culture. On failure
                // oemConf0ValueInLong is 0, and that 0 is what the PS3 branch below converts.
                bool parsed = long.TryParse(oemConf0Value, NumberStyles.Any, CultureInfo.InvariantCulture, out long oemConf0ValueInLong);

                if (valueAttribute is IEnumerableAttribute enumAttribute)
                {
                    var possibleValues = this.gpHandlerObj.Ps3Interpreter.GetParameterPossibleValues(paramId);

                    // Swaps the numeric text for the possible-value key whose code matches, so the
                    // label lookup below receives a key.
                    if (parsed &&
                        possibleValues != null && possibleValues.ContainsValue((int)oemConf0ValueInLong))
                    {
                        foreach (var possibleValue in
                            possibleValues.Where(possibleValue => possibleValue.Value == oemConf0ValueInLong))
                        {
                            oemConf0Value = possibleValue.Key;
                            break;
                        }
                    }
                }

                // A code with a label shows that label.
                if (valueAttribute is IEnumerableAttribute &&
                    ((IEnumerableAttribute)valueAttribute).GetDisplayedValueFromCode(oemConf0Value) != null)
                {
                    deviceParameter.DisplayedFactoryValue =
                        ((IEnumerableAttribute)valueAttribute).GetDisplayedValueFromCode(oemConf0Value);
                }
                else if (this.gpHandlerObj.Ps3Interpreter.ParameterMnemos.Contains(paramId))
                {
                    // Otherwise, parameters known to PS3 show the converted raw number plus unit,
                    // untrimmed; parameters unknown to PS3 are left unchanged.
                    var ps3DisplayedValue = this.gpHandlerObj.Ps3Interpreter.TransformRealValueToDisplayedValue(
                        paramId,
                        oemConf0ValueInLong);
                    deviceParameter.DisplayedFactoryValue = ps3DisplayedValue + " " + deviceParameter.UnitLabel;
                }
            }
        }

        /// <summary>
        /// Chooses the conversion by PS3 type. Types not listed give an empty string.
        /// </summary>
        private string GetValue(DeviceParameter deviceParameter, DisplayValueType displayValueType, long paramValue)
        {
            string displayedValue = string.Empty;

            string paramId = this.GetParameterId(deviceParameter);

            AtlasParameter parameter = this.gpHandlerObj.Ps3Interpreter.GetParameterInfo(paramId);
            if (parameter != null)
            {
                switch (parameter.Type)
                {
                    case AtlasParameter.EnumType.ATTCHECK:
                    case AtlasParameter.EnumType.SIMPLE:
                        displayedValue = this.gpHandlerObj.Ps3Interpreter.TransformRealValueToDisplayedValue(parameter.Mnemo, paramValue);
                        break;
                    case AtlasParameter.EnumType.INDEXED:
                    case AtlasParameter.EnumType.MANAGED:
                    case AtlasParameter.EnumType.BOOLEAN:
                        // Default ignores paramValue and asks ParamValueHandler for the factory
                        // value by mnemo.
                        if (displayValueType == DisplayValueType.Default)
                        {
                            displayedValue = this.gpHandlerObj.ParamValueHandler.GetFactoryValue(parameter.Mnemo).ToString(CultureInfo.InvariantCulture);
                        }
                        else if (displayValueType == DisplayValueType.Current || displayValueType == DisplayValueType.None)
                        {
                            // Current and None give the raw number as invariant text, e.g. -1
                            // gives "-1".
                            displayedValue = paramValue.ToString(CultureInfo.InvariantCulture);
                        }

                        break;
                }

            }

            return displayedValue;
        }

        /// <summary>
        /// Converts only Int16, Int32, UInt16 or UInt32 attributes, or enumerable attributes whose
        /// value IsNumeric accepts. Anything else is returned unchanged.
        /// </summary>
        private string TransFormValue(IAttribute relatedAttribute, string attributeValue, TransformValueType transformValueType)
        {
            string result = attributeValue;

            IParameter owner = ParametersHelper.GetRelatedParameterByAttribute(relatedAttribute);

            if (relatedAttribute is Int16Attribute ||
                relatedAttribute is Int32Attribute ||
                relatedAttribute is UInt16Attribute ||
                relatedAttribute is UInt32Attribute ||
                (relatedAttribute is IEnumerableAttribute && this.IsNumeric(result, owner.Id)))
            {
                // The attribute must be mapped to a mnemo in DicoParamMnemoByAttribute; otherwise
                // the input is returned unchanged.
                if (this.gpHandlerObj.DicoParamMnemoByAttribute.ContainsKey(relatedAttribute))
                {
                    string paramId = this.gpHandlerObj.DicoParamMnemoByAttribute[relatedAttribute];
                    if (this.gpHandlerObj.Ps3Interpreter.ParameterMnemos.Contains(paramId))
                    {
                        if (transformValueType == TransformValueType.RealValueToDisplayValue)
                        {
                            // Input that does not parse as long is returned unchanged.
                            if (long.TryParse(result, NumberStyles.Any, CultureInfo.InvariantCulture, out long value))
                            {
                                result = this.gpHandlerObj.Ps3Interpreter.TransformRealValueToDisplayedValue(paramId, value);
                            }
                        }
                        else if (transformValueType == TransformValueType.DisplayValueToRealValue && attributeValue != null)
                        {
                            // Formats the PS3 real value in invariant culture.
                            result = Convert.ToString(this.gpHandlerObj.Ps3Interpreter.TransformDisplayedValueToRealValue(paramId, attributeValue), CultureInfo.InvariantCulture);
                        }
                    }
                    else
                    {
                        // When the mnemo is mapped but unknown to PS3, the value is read from the
                        // current configuration instead; it is null if the owner parameter is
                        // absent there.
                        result = this.gpHandlerObj.GetCurrentConfiguration().GetParameter(owner.Id)?.GetAttributeValue(relatedAttribute.Id);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns false for any mnemo in the list, so those enumerable attributes are never
        /// converted. Otherwise it parses as double with NumberStyles.Number in invariant culture:
        /// "1,250.5" passes, "0x1F" fails.
        /// </summary>
        private bool IsNumeric(string valueToTest, string sMnemo)
        {
            var ifaParams = new List<string>
                                {
                                 "TBR", "TBR2", "TFO", "LO1S", "TAR", "USB", "INTP", "INR", "URES", "R1S", "R2S",
                                 "R3S", "R4S", "R5S", "DO1S", "DO2S", "D11S", "D12S", "TRES", "INRT"
                                };

            double res;
            bool result = false;
            if (!ifaParams.Contains(sMnemo))
            {
                result = double.TryParse(valueToTest, NumberStyles.Number, CultureInfo.InvariantCulture, out res);
            }

            return result;
        }

        /// <summary>
        /// Parameters with linked attributes are looked up in PS3 under Mnemo, others under Id.
        /// </summary>
        private string GetParameterId(DeviceParameter deviceParameter)
        {
            string paramId = deviceParameter.Id;
            if (deviceParameter.HasLinkedAttributes())
            {
                paramId = deviceParameter.Mnemo;
            }

            return paramId;
        }

        /// <summary>
        /// Default selects the factory path for enumerated types; Current and None act the same in
        /// GetValue.
        /// </summary>
        private enum DisplayValueType
        {
            Default,
            Current,
            None
        }

        private enum TransformValueType
        {
            RealValueToDisplayValue,
            DisplayValueToRealValue
        }
    }
}
