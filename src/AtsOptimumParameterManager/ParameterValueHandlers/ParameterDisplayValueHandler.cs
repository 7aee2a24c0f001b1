namespace AtsOptimumParameterManager.ParameterValueHandlers
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using AtsOptimumDtmModel;
    using AtsOptimumInterpreter;
    using AtsOptimumParameterManager.OperationHandlers;
    using CommonParameterTemplates;
    using ParametersManager.Tools;
    using ParametersManager.Valorizations.Attributes;
    using ParametersManager.Valorizations.Attributes.Enum;
    using ParametersManager.Valorizations.Attributes.Mixed;
    using ParametersManager.Valorizations.Parameters;

    /// <summary>
    /// Handles ATS parameter to display value
    /// </summary>
    public class ParameterDisplayValueHandler
    {
        /// <summary>
        /// The gpHandler object
        /// </summary>
        private readonly GpHandler gpHandlerObj;

        /// <summary>
        /// The access lock
        /// </summary>
        private readonly object accessLock = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterDisplayValueHandler"/> class.
        /// </summary>
        /// <param name="gpHandler">The GP Handler.</param>
        public ParameterDisplayValueHandler(GpHandler gpHandler)
        {
            // A null handler fails here at construction rather than on first use, since every
            // method dereferences it.
            this.gpHandlerObj = gpHandler ?? throw new NullReferenceException("GpHandler object can not be null.");
        }

        /// <summary>
        /// Updates the display value.
        /// </summary>
        /// <param name="deviceParameter">The ATS parameter.</param>
        internal void UpdateDisplayValue(DeviceParameter deviceParameter)
        {
            // Any failure while reading or formatting leaves DisplayedValue unchanged; exceptions
            // are swallowed.
            try
            {
                string paramValue = this.GetCurrentValue(deviceParameter);
                deviceParameter.DisplayedValue = this.GetValueWithUnit(deviceParameter, paramValue);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Updates the factory value.
        /// </summary>
        /// <param name="deviceParameter">The ATS parameter.</param>
        internal void UpdateFactoryValue(DeviceParameter deviceParameter)
        {
            try
            {
                string factoryValue = this.GetFactoryValue(deviceParameter);

                // Fetched outside the lock; only the configuration read and the factory display
                // update run under it.
                IExtendedAttribute valueAttribute = deviceParameter.GetAttribute("Value");
                lock (this.accessLock)
                {
                    // The configuration type decides the source of the factory value: "CUS" uses
                    // the interpreter's default value, anything else uses the parameter's
                    // "OemConf0Value" attribute. With no "CGTY" parameter or attribute,
                    // DisplayedFactoryValue is left untouched.
                    IAttribute configurationTypeAttribute = this.gpHandlerObj.GetCurrentConfiguration().GetParameter("CGTY")?.GetAttribute("Value");

                    if (configurationTypeAttribute != null)
                    {
                        if (configurationTypeAttribute.AsString().Equals("CUS"))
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
        /// Gets a <see cref="DeviceParameter"/> current value.
        /// </summary>
        /// <param name="deviceParameter">The ATS parameter.</param>
        /// <returns>The value</returns>
        internal string GetCurrentValue(DeviceParameter deviceParameter)
        {
            // Stays empty when the parameter is unknown to the interpreter or any step throws.
            string paramValue = string.Empty;
            try
            {
                lock (this.accessLock)
                {
                    string paramId = this.GetParameterId(deviceParameter);
                    AtlasParameter atlasParameter = this.gpHandlerObj.Ps3Interpreter.GetParameterInfo(paramId);
                    if (atlasParameter != null)
                    {
                        // For signed parameters the stored value is narrowed to int so its sign is
                        // restored; e.g. a stored 4294967295 becomes -1 before transformation.
                        long currentValue = this.gpHandlerObj.Ps3Interpreter.IsParameterSigned(paramId) ? (int)atlasParameter.CurrentValue : atlasParameter.CurrentValue;
                        paramValue = this.GetValue(deviceParameter, DisplayValueType.Current, currentValue);
                    }
                }
            }
            catch (Exception)
            {
            }

            return paramValue;
        }

        /// <summary>
        /// Gets a <see cref="DeviceParameter"/> value.
        /// </summary>
        /// <param name="deviceParameter">The ATS parameter.</param>
        /// <param name="curValue">The value.</param>
        /// <returns>The value</returns>
        internal string GetValue(DeviceParameter deviceParameter, long curValue)
        {
            string paramValue = string.Empty;
            try
            {
                lock (this.accessLock)
                {
                    string paramId = this.GetParameterId(deviceParameter);
                    AtlasParameter atlasParameter = this.gpHandlerObj.Ps3Interpreter.GetParameterInfo(paramId);
                    if (atlasParameter != null)
                    {
                        // None follows the same branch as Current in GetValue, so for non-numeric,
                        // non-mixed types the supplied curValue is shown as it is.
                        string displayValue = this.GetValue(deviceParameter, DisplayValueType.None, curValue);
                        paramValue = this.GetValueWithUnit(deviceParameter, displayValue);
                    }
                }
            }
            catch (Exception)
            {
            }

            return paramValue;
        }

        /// <summary>
        /// Gets the value with unit.
        /// </summary>
        /// <param name="deviceParameter">The ATS parameter.</param>
        /// <param name="value">The value.</param>
        /// <returns>The value with unit</returns>
        private string GetValueWithUnit(DeviceParameter deviceParameter, string value)
        {
            string valueWithUnit;
            IExtendedAttribute valueAttribute = deviceParameter.GetAttribute("Value");
            IEnumerableAttribute enumerableAttribute = valueAttribute as IEnumerableAttribute;
            if (enumerableAttribute != null)
            {
                // A mixed attribute whose current code has no enumerated display text is shown as
                // a number with its unit; TrimEnd drops the trailing space when UnitLabel is
                // empty.
                if (valueAttribute is AbstractMixedAttribute
                    && enumerableAttribute.GetDisplayedValueFromCode(valueAttribute.AsString()) == null)
                {
                    valueWithUnit = (value + " " + deviceParameter.UnitLabel).TrimEnd();
                }
                else
                {
                    // For enumerated values the text comes from the attribute's current code, not
                    // from the value argument.
                    valueWithUnit = enumerableAttribute.GetDisplayedValueFromCode(valueAttribute.AsString());
                }
            }
            else
            {
                valueWithUnit = (value + " " + deviceParameter.UnitLabel).Trim();
            }

            return valueWithUnit;
        }

        /// <summary>
        /// Gets a <see cref="DeviceParameter"/> factory value.
        /// </summary>
        /// <param name="deviceParameter">The ATS parameter.</param>
        /// <returns>The factory value</returns>
        internal string GetFactoryValue(DeviceParameter deviceParameter)
        {
            string factoryValue = string.Empty;
            try
            {
                lock (this.accessLock)
                {
                    string paramId = this.GetParameterId(deviceParameter);
                    AtlasParameter atlasParameter = this.gpHandlerObj.Ps3Interpreter.GetParameterInfo(paramId);
                    if (atlasParameter != null)
                    {
                        factoryValue = this.GetValue(deviceParameter, DisplayValueType.Default, atlasParameter.DefaultValue);
                    }
                }
            }
            catch (Exception)
            {
            }

            return factoryValue;
        }

        /// <summary>
        /// Transforms the value into display value.
        /// </summary>
        /// <param name="relatedAttribute">The related attribute.</param>
        /// <param name="displayedValue">The value.</param>
        /// <returns>
        /// The value
        /// </returns>
        internal string TransformDisplayedValueToRealValue(
            IAttribute relatedAttribute,
            string displayedValue)
        {
            string transformedValue = string.Empty;
            try
            {
                lock (this.accessLock)
                {
                    // Runs under the lock because the interpreter and the related-parameter
                    // lookups are shared.
                    transformedValue = this.TransFormValue(relatedAttribute, displayedValue, TransformValueType.DisplayValueToRealValue);
                }
            }
            catch (Exception)
            {
            }

            return transformedValue;
        }

        /// <summary>
        /// Transforms to real value.
        /// </summary>
        /// <param name="deviceParameter">The parameter.</param>
        /// <param name="attributeId">The attribute identifier.</param>
        /// <param name="displayedValue">The displayed value.</param>
        /// <returns>
        /// The value
        /// </returns>
        internal string TransformDisplayedValueToRealValue(
            ICustomParameter deviceParameter,
            string attributeId,
            string displayedValue)
        {
            string realValue = string.Empty;
            if (deviceParameter != null)
            {
                try
                {
                    lock (this.accessLock)
                    {
                        string deviceParameterId = deviceParameter.Id;
                        DeviceParameter devParam = deviceParameter as DeviceParameter;
                        if (devParam != null)
                        {
                            // Note: GetParameterId() and ElementId can be different if Cutomer Display alias is defined for ATLAS paramters
                            deviceParameterId = this.GetParameterId(devParam);
                        }

                        // Send value to DAU via interpreter with orginial ID not display alias
                        if (this.gpHandlerObj.Ps3Interpreter.ParameterMnemos.Contains(deviceParameterId))
                        {
                            AtlasParameter atlasParameter = this.gpHandlerObj.Ps3Interpreter.GetParameterInfo(deviceParameterId);
                            if (atlasParameter != null)
                            {
                                realValue = this.gpHandlerObj.Ps3Interpreter.TransformDisplayedValueToRealValue(
                                    deviceParameterId,
                                    displayedValue).ToString();
                            }
                        }
                        
                        // Special Parameters that are not in GP but apply real values of others
                        else
                        {
                            // Parameters unknown to the interpreter return their own attribute
                            // value unconverted; a missing attributeId throws and yields an empty
                            // string.
                            realValue = deviceParameter.GetAttribute(attributeId).AsString();
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            return realValue;
        }

        /// <summary>
        /// Transforms the real value into display value.
        /// </summary>
        /// <param name="relatedAttribute">The related attribute.</param>
        /// <param name="realValue">The real value.</param>
        /// <returns>The value</returns>
        internal string TransformRealValueToDisplayValue(
            IAttribute relatedAttribute,
            string realValue)
        {
            string displayValue = string.Empty;
            try
            {
                lock (this.accessLock)
                {
                    displayValue = this.TransFormValue(relatedAttribute, realValue, TransformValueType.RealValueToDisplayValue);
                }
            }
            catch (Exception)
            {
            }

            return displayValue;
        }

        /// <summary>
        /// Gets the percentage mode value of attribute.
        /// </summary>
        /// <param name="customParameter">The device parameter.</param>
        /// <param name="attributeId">The attribute identifier.</param>
        /// <returns>The value.</returns>
        internal string GetPercentageModeValueOfAttribute(ICustomParameter customParameter, string attributeId)
        {
            string percentageModeValue = string.Empty;
            try
            {
                lock (this.accessLock)
                {
                    // The constructor already rejects null, so this check always passes.
                    if (this.gpHandlerObj != null)
                    {
                        DeviceParameter deviceParameter = customParameter as DeviceParameter;

                        if (deviceParameter != null)
                        {
                            string deviceParameterId = this.GetParameterId(deviceParameter);
                            AtlasParameter atlasParameter = this.gpHandlerObj.Ps3Interpreter.GetParameterInfo(deviceParameterId);

                            if (atlasParameter != null)
                            {
                                // get the displayed value to convert in a percentage
                                string valueToConvert = deviceParameter.DisplayedValue;
                                if (!string.IsNullOrEmpty(deviceParameter.UnitLabel))
                                {
                                    // Strips the unit so only the number is parsed; e.g. "50 %"
                                    // becomes "50 " before conversion.
                                    valueToConvert = valueToConvert.Replace(deviceParameter.UnitLabel, string.Empty);
                                }

                                if (long.TryParse(
                                    this.TransformDisplayedValueToRealValue(deviceParameter, attributeId, valueToConvert),
                                    out long realValue))
                                {
                                    // calculate the percentage
                                    long minValue = atlasParameter.MinimumValue;
                                    long rangeValue = atlasParameter.MaximumValue - minValue;
                                    long valueMinusMin = realValue - minValue;

                                    // A zero-width range returns an empty string rather than
                                    // dividing by zero.
                                    if (rangeValue != 0)
                                    {
                                        // Example: min 0, max 200, real value 50 gives 50*100/200
                                        // = 25. The round-trip through an invariant string rounds
                                        // to two decimals, so 33.3333 becomes 33.33.
                                        var res = (double)(valueMinusMin * 100) / rangeValue;
                                        if (double.TryParse(
                                            Math.Round(res, 2).ToString(CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out res))
                                        {
                                            percentageModeValue = res.ToString(CultureInfo.InvariantCulture);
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

            return percentageModeValue;
        }

        /// <summary>
        /// Updates the factory value for cus.
        /// </summary>
        /// <param name="deviceParameter">The device parameter.</param>
        /// <param name="valueAttribute">The value attribute.</param>
        /// <param name="factoryValue">The factory value.</param>
        private void UpdateFactoryValueForCus(DeviceParameter deviceParameter, IExtendedAttribute valueAttribute, string factoryValue)
        {
            if (valueAttribute != null)
            {
                IEnumerableAttribute valueEnumAttribute = valueAttribute as IEnumerableAttribute;
                if (valueEnumAttribute != null)
                {
                    // A non-integer factory value shows nothing for enumerated attributes;
                    // DisplayedFactoryValue keeps its previous value.
                    if (!int.TryParse(factoryValue, out int factoryValueInInt))
                    {
                        return;
                    }

                    string paramId = this.GetParameterId(deviceParameter);
                    Dictionary<string, int> values = this.gpHandlerObj.Ps3Interpreter.GetParameterPossibleValues(paramId);
                    if (values != null && values.ContainsValue(factoryValueInInt))
                    {
                        // Only the first code with a matching value is used; duplicate values map
                        // to the first key in dictionary order.
                        foreach (KeyValuePair<string, int> possibleValue in values?.Where(possibleValue => possibleValue.Value == factoryValueInInt))
                        {
                            deviceParameter.DisplayedFactoryValue = valueEnumAttribute.GetDisplayedValueFromCode(possibleValue.Key);
                            return;
                        }

                        return;
                    }

                    // In case mixed attributes and no sepscial sequences defined for this value (in standard.xml)
                    if (valueAttribute is AbstractMixedAttribute)
                    {
                        deviceParameter.DisplayedFactoryValue = factoryValue + " " + deviceParameter.UnitLabel;
                    }

                    return;
                }
            }

            // For all others (Cas of mixed not enumerable, numeric or boolean)
            deviceParameter.DisplayedFactoryValue = (factoryValue + " " + deviceParameter.UnitLabel).Trim();
        }

        /// <summary>
        /// Updates the factory value for OEM.
        /// </summary>
        /// <param name="deviceParameter">The device parameter.</param>
        /// <param name="valueAttribute">The value attribute.</param>
        private void UpdateFactoryValueForOem(DeviceParameter deviceParameter, IExtendedAttribute valueAttribute)
        {
            string paramId = this.GetParameterId(deviceParameter);
            string oemConf0value = ((ParametersManager.Valorizations.Parameters.Parameter)deviceParameter).GetAttributeValue("OemConf0Value");
            if (oemConf0value != null)
            {
                // Calculate if the value can be an integer
                bool isValueInt = long.TryParse(oemConf0value, NumberStyles.Any, CultureInfo.InvariantCulture, out long sequenceValueInInt);

                if (valueAttribute is IEnumerableAttribute valueEnumAttribute)
                {
                    Dictionary<string, int> values = this.gpHandlerObj.Ps3Interpreter.GetParameterPossibleValues(paramId);
                    // The cast truncates values beyond int range, so a large long can match an
                    // unrelated code.
                    if (isValueInt && values != null && values.ContainsValue((int)sequenceValueInInt))
                    {
                        foreach (KeyValuePair<string, int> possibleValue in values?.Where(possibleValue => possibleValue.Value == sequenceValueInInt))
                        {
                            oemConf0value = possibleValue.Key;
                            break;
                        }
                    }
                }

                // oemConf0value may now be a code key rather than the raw number, so the
                // enumerated lookup uses the translated key.
                if (valueAttribute is IEnumerableAttribute valueEnum
                    && valueEnum.GetDisplayedValueFromCode(oemConf0value) != null)
                {
                    deviceParameter.DisplayedFactoryValue = valueEnum.GetDisplayedValueFromCode(oemConf0value);
                }
                else if (this.gpHandlerObj.Ps3Interpreter.ParameterMnemos.Contains(paramId))
                {
                    // If the OEM value was not an integer, this transforms 0, since TryParse left
                    // sequenceValueInInt at 0.
                    string factoryValue = this.gpHandlerObj.Ps3Interpreter.TransformRealValueToDisplayedValue(paramId, sequenceValueInInt);
                    deviceParameter.DisplayedFactoryValue = factoryValue + " " + deviceParameter.UnitLabel;
                }
            }
        }

        /// <summary>
        /// Gets a <see cref="DeviceParameter"/> value.
        /// </summary>
        /// <param name="deviceParameter">The ATS parameter.</param>
        /// <param name="displayValueType">The display value type.</param>
        /// <param name="paramValue">The parameter value.</param>
        /// <returns>The value</returns>
        private string GetValue(DeviceParameter deviceParameter, DisplayValueType displayValueType, long paramValue)
        {
            string value = string.Empty;
            string paramId = this.GetParameterId(deviceParameter);
            AtlasParameter atlasParameter = this.gpHandlerObj.Ps3Interpreter.GetParameterInfo(paramId);
            if (atlasParameter != null)
            {
                // Numeric and mixed values go through the interpreter's scaling; other types
                // return raw integers as invariant strings.
                switch (atlasParameter.Type)
                {
                    // value of numeric and mixed parameter type are transformed by the interpreter
                    case AtlasParameter.EnumType.Numeric:
                    case AtlasParameter.EnumType.Mixed:
                        value = this.gpHandlerObj.Ps3Interpreter.TransformRealValueToDisplayedValue(atlasParameter.Mnemo, paramValue);
                        break;

                    // value of the other parameter types is the raw factory or current value
                    default:

                        // Attribute mode can be Factory or Current value.
                        // Factory: return the current value from default value
                        // Current or None: return the given value
                        if (displayValueType == DisplayValueType.Default)
                        {
                            // The factory value is read again from ParamValueHandler; the
                            // paramValue argument is ignored for these types.
                            value = this.gpHandlerObj.ParamValueHandler.GetFactoryValue(atlasParameter.Mnemo).ToString(CultureInfo.InvariantCulture);
                        }
                        else if (displayValueType == DisplayValueType.Current || displayValueType == DisplayValueType.None)
                        {
                            value = paramValue.ToString(CultureInfo.InvariantCulture);
                        }

                        break;
                }
            }

            return value;
        }

        /// <summary>
        /// Transforms the value from one to another value according to the transformation mode.
        /// </summary>
        /// <param name="relatedAttribute">The related attribute.</param>
        /// <param name="attributeValue">The attribute value.</param>
        /// <param name="transformValueType">Type of the transform value.</param>
        /// <returns>The transformed value.</returns>
        private string TransFormValue(
            IAttribute relatedAttribute,
            string attributeValue,
            TransformValueType transformValueType)
        {
            // Values that are not transformed below pass through unchanged.
            string transformedValue = attributeValue;
            IParameter relatedParameter = ParametersHelper.GetRelatedParameterByAttribute(relatedAttribute);

            // If avoid when dropping an gb XML where an attributes have FactoryValue = "" instead of Factory value = 0 for a int32 Attribute
            if (relatedAttribute is Int16Attribute
                || relatedAttribute is Int32Attribute
                || relatedAttribute is UInt16Attribute
                || relatedAttribute is UInt32Attribute
                || (relatedAttribute is IEnumerableAttribute
                    && this.IsNumeric(transformedValue, relatedParameter.Id)))
            {
                // Attributes with no mnemo mapping are returned unchanged.
                if (this.gpHandlerObj.DicoParamMnemoByAttribute.ContainsKey(relatedAttribute))
                {
                    string refParam = this.gpHandlerObj.DicoParamMnemoByAttribute[relatedAttribute];
                    if (this.gpHandlerObj.Ps3Interpreter.ParameterMnemos.Contains(refParam))
                    {
                        if (transformValueType == TransformValueType.RealValueToDisplayValue)
                        {
                            // Unparsable real values pass through unchanged.
                            if (long.TryParse(transformedValue, NumberStyles.Any, CultureInfo.InvariantCulture, out long realValue))
                            {
                                transformedValue = this.gpHandlerObj.Ps3Interpreter.TransformRealValueToDisplayedValue(refParam, realValue);
                            }
                        }
                        else if (transformValueType == TransformValueType.DisplayValueToRealValue && attributeValue != null)
                        {
                            transformedValue = Convert.ToString(
                                this.gpHandlerObj.Ps3Interpreter.TransformDisplayedValueToRealValue(refParam, attributeValue),
                                CultureInfo.InvariantCulture);
                        }
                    }
                    else
                    {
                        // Retrieve value directly in the client
                        transformedValue = this.gpHandlerObj.GetCurrentConfiguration()
                            .GetParameter(relatedParameter.Id)?.GetAttributeValue(relatedAttribute.Id);
                    }
                }
            }

            return transformedValue;
        }

        /// <summary>
        /// Determines whether the specified value is numeric.
        /// </summary>
        /// <param name="valueToTest">The string value to test.</param>
        /// <param name="sMnemo">The mnemonic of ATS parameter.</param>
        /// <returns>
        ///   <c>true</c> if the specified value is numeric; otherwise, <c>false</c>.
        /// </returns>
        private bool IsNumeric(string valueToTest, string sMnemo)
        {
            // Valuation mnemos
            List<string> listIgnoreMnemoValuation = new List<string>();
            listIgnoreMnemoValuation.Add("TBR");
            listIgnoreMnemoValuation.Add("TBR2");
            listIgnoreMnemoValuation.Add("TFO");
            listIgnoreMnemoValuation.Add("LO1S");
            listIgnoreMnemoValuation.Add("TAR");
            listIgnoreMnemoValuation.Add("USB");
            listIgnoreMnemoValuation.Add("INTP");
            listIgnoreMnemoValuation.Add("INR");
            listIgnoreMnemoValuation.Add("URES");
            listIgnoreMnemoValuation.Add("R1S");
            listIgnoreMnemoValuation.Add("R2S");
            listIgnoreMnemoValuation.Add("R3S");
            listIgnoreMnemoValuation.Add("R4S");
            listIgnoreMnemoValuation.Add("R5S");
            listIgnoreMnemoValuation.Add("DO1S");
            listIgnoreMnemoValuation.Add("DO2S");
            listIgnoreMnemoValuation.Add("D11S");
            listIgnoreMnemoValuation.Add("D12S");
            listIgnoreMnemoValuation.Add("TRES");

            // Add all definition and options value (cases DEF and DEFS) where value are not numeric by default.
            listIgnoreMnemoValuation.Add("INRT");

            bool isNumericResult = false;
            // Listed mnemos are always treated as non-numeric even when their value parses as a
            // number, so their enumerated values are never scaled.
            if (!listIgnoreMnemoValuation.Contains(sMnemo))
            {
                // Invariant culture means "1,5" is not read as 1.5; with NumberStyles.Number the
                // comma is a thousands separator.
                isNumericResult = double.TryParse(
                    valueToTest,
                    NumberStyles.Number,
                    CultureInfo.InvariantCulture,
                    out _);
            }

            return isNumericResult;
        }

        /// <summary>
        /// Gets the parameter identifier.
        /// </summary>
        /// <param name="deviceParameter">The device parameter.</param>
        /// <returns>The parameter identifier.</returns>
        private string GetParameterId(DeviceParameter deviceParameter)
        {
            string paramId = deviceParameter.Id;
            // Parameters with linked attributes are known to the interpreter by their Mnemo
            // instead of their Id.
            if (deviceParameter.HasLinkedAttributes())
            {
                paramId = deviceParameter.Mnemo;
            }

            return paramId;
        }

        /// <summary>
        /// Describes the format to transform a display value.
        /// </summary>
        private enum DisplayValueType
        {
            /// <summary>
            /// The default enumeration type.
            /// </summary>
            Default,

            /// <summary>
            /// The current enumeration type.
            /// </summary>
            Current,

            /// <summary>
            /// The none enumeration type.
            /// </summary>
            None
        }

        /// <summary>
        /// Describes the format to transform a value.
        /// </summary>
        private enum TransformValueType
        {
            /// <summary>
            /// Converts a real value to display value.
            /// </summary>
            RealValueToDisplayValue,

            /// <summary>
            /// Converts a display value to real value.
            /// </summary>
            DisplayValueToRealValue
        }
    }
}
