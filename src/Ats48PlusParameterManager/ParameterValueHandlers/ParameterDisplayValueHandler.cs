using ATS48PlusDtmModel;
using Ats48PlusParameterManager.OperationHandlers;
using CommonParameterTemplates;
using ParametersManager.Tools;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Attributes.Mixed;
using ParametersManager.Valorizations.Parameters;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Ats48PlusParameterManager.ParameterValueHandlers
{
    /// <summary>
    /// The ParameterDisplayValue helper class.
    /// </summary>
    public class ParameterDisplayValueHandler
    {
        /// <summary>
        /// The GP handler obj.
        /// </summary>
        private readonly GpHandler gpHandlerObj;

        /// <summary>
        /// Represents the handler lock object. 
        /// </summary>
        private readonly object accessLock = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="Ats48PlusParameterManager.ParameterValueHandlers.ParameterDisplayValueHandler"/> class.
        /// </summary>
        /// <param name="gpHandler">GP handler.</param>
        public ParameterDisplayValueHandler(GpHandler gpHandler)
        {
            // The handler cannot work without the GP handler, so a null one fails at construction
            // rather than on first use.
            gpHandlerObj = gpHandler ?? throw new NullReferenceException("GpHandler object can not be null."); 
        }

        /// <summary>
        /// Updates the display value.
        /// </summary>
        /// <param name="deviceParameter">Device parameter.</param>
        internal void UpdateDisplayValue(DeviceParameter deviceParameter)
        {
            // Any failure leaves DisplayedValue unchanged; callers get no signal that the update
            // did not happen.
            try
            {
                string currentValue = GetCurrentValue(deviceParameter);

                // Compose the display value and update it into device parameter object.
                deviceParameter.DisplayedValue = GetValueWithUnit(deviceParameter, currentValue);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Updates the factory value.
        /// </summary>
        /// <param name="deviceParameter">Device parameter.</param>
        internal void UpdateFactoryValue(DeviceParameter deviceParameter)
        {
            try
            {
                string factoryValue = GetFactoryValue(deviceParameter);
                // This can be null; UpdateFactoryValueForCus then falls through to the plain
                // value-plus-unit text.
                var valueAttribute = deviceParameter.GetAttribute(ValorizationConstants.ValueAttributeName);

                // Update factory value and appends the unit.
                lock (accessLock)
                {
                    // If the parameter CGTY is customer then update the factory value otherwise update the value of OemConfoValue.
                    var cgty = gpHandlerObj.GetCurrentConfiguration().GetParameter("CGTY")?.GetAttribute(ValorizationConstants.ValueAttributeName);
                    // When CGTY is absent from the current configuration the displayed factory
                    // value is left unchanged.
                    if (cgty != null)
                    {
                        // The comparison is ordinal and case-sensitive, so only the exact code
                        // "CUS" selects the customer path; every other value takes the OEM path.
                        if (cgty.AsString().Equals("CUS"))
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
        /// Gets the value.
        /// </summary>
        /// <param name="deviceParameter">The device parameter.</param>
        /// <returns>The value.</returns>
        internal string GetCurrentValue(DeviceParameter deviceParameter)
        {
#pragma warning disable SA1108 // Block statements should not contain embedded comments
            // Empty is returned when the parameter is unknown to the interpreter or any step
            // throws.
            string sValue = string.Empty;
            try
            {
                lock (accessLock)
                {
                    //// Get parameter Info.
                    var mnemo = this.GetParameterId(deviceParameter);
                    // Lookup uses the mnemo for parameters with linked attributes and the Id
                    // otherwise, see GetParameterId.
                    var parameter = gpHandlerObj.Ps3Interpreter.GetParameterInfo(mnemo);
                    if (parameter != null)
                    {
                        //// CurrentValue can be negative in case of Sint16 or Sint32.
                        //// Always cast it as int32 in case of negative value.
                        //// Ex -3 as uint16=65533 as int16=-3.
                        //// the display value of -3 is 0 in PH1. we should expect the same behavior at HMI level to have coherent user values.
                        long longValue = gpHandlerObj.Ps3Interpreter.IsParameterSigned(mnemo) ? (int)parameter.CurrentValue : parameter.CurrentValue;
                        // longValue reaches both the Mapping and Bitfield32 conversion and the
                        // integer branch of GetValue.
                        sValue = this.GetValue(deviceParameter, DisplayValueType.Current, longValue);
                    }
                }
            }
            catch (Exception)
            {
            }

            return sValue;
#pragma warning restore SA1108 // Block statements should not contain embedded comments
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <param name="deviceParameter">The device parameter.</param>
        /// <param name="curValue">The cur value.</param>
        /// <returns>The value.</returns>
        internal string GetValue(DeviceParameter deviceParameter, long curValue)
        {
            // Empty is returned for an unknown parameter or on any exception.
            string retValue = string.Empty;
            try
            {
                lock (accessLock)
                {
                    var mnemo = this.GetParameterId(deviceParameter);
                    if (gpHandlerObj.Ps3Interpreter.GetParameterInfo(mnemo) != null)
                    {
                        // Mapping and Bitfield32 convert curValue; the integer types show it
                        // as it is.
                        var value = this.GetValue(deviceParameter, DisplayValueType.None, curValue);
                        retValue = GetValueWithUnit(deviceParameter, value);
                    }
                }
            }
            catch (Exception)
            {
            }

            return retValue;
        }

        /// <summary>
        /// Gets the value with unit.
        /// </summary>
        /// <returns>The value with unit.</returns>
        /// <param name="deviceParameter">Device parameter.</param>
        /// <param name="value">Value.</param>
        private string GetValueWithUnit(DeviceParameter deviceParameter, string value)
        {
            // Enumerated attributes show the label of the attribute's own code, not the value
            // passed in, unless a mixed attribute has no label for that code.
            string retValue;
            var valueAttribute = deviceParameter.GetAttribute(ValorizationConstants.ValueAttributeName);
            IEnumerableAttribute enumerableValueAttribute = valueAttribute as IEnumerableAttribute;
            if (enumerableValueAttribute != null)
            {
                // A mixed attribute whose code has no enum label is a free number, so the value
                // with its unit is shown instead.
                if (valueAttribute is AbstractMixedAttribute && enumerableValueAttribute.GetDisplayedValueFromCode(valueAttribute.AsString()) == null)
                {
                    // Only trailing space is trimmed here, so an empty unit leaves no dangling
                    // blank.
                    retValue = (value + " " + deviceParameter.UnitLabel).TrimEnd();
                }
                else
                {
                    // For a pure enumeration the passed value is ignored, and this can be null
                    // when the code has no label.
                    retValue = enumerableValueAttribute.GetDisplayedValueFromCode(valueAttribute.AsString());
                }
            }
            else
            {
                // Trim on both ends drops the separator when the value or the unit is empty, e.g.
                // "" and "A" give "A".
                retValue = (value + " " + deviceParameter.UnitLabel).Trim();
            }

            return retValue;
        }

        /// <summary>
        /// Gets the factory value.
        /// </summary>
        /// <param name="deviceParameter">The device parameter.</param>
        /// <returns>The factory value.</returns>
        internal string GetFactoryValue(DeviceParameter deviceParameter)
        {
            string sValue = string.Empty;
            try
            {
                lock (accessLock)
                {
                    //// Get parameter Info.
                    var mnemo = this.GetParameterId(deviceParameter);
                    var parameter = gpHandlerObj.Ps3Interpreter.GetParameterInfo(mnemo);
                    if (parameter != null)
                    {
                        // For integer types GetValue ignores DefaultValue and asks
                        // ParamValueHandler for the factory value instead.
                        sValue = this.GetValue(deviceParameter, DisplayValueType.Default, parameter.DefaultValue);
                    }
                }
            }
            catch (Exception)
            {
            }

            return sValue;
        }

        /// <summary>
        /// Transforms the displayed value to real value.
        /// </summary>
        /// <returns>The displayed value to real value.</returns>
        /// <param name="relatedAttribute">Defines the Related Attribute.</param>
        /// <param name="displayedValue">displayed value</param>
        internal string TransformDisplayedValueToRealValue(IAttribute relatedAttribute, string displayedValue)
        {
            // Empty is returned on any exception; TransFormValue itself returns the input
            // unchanged when no conversion applies.
            string sValue = string.Empty;

            try
            {
                lock (accessLock)
                {
                    sValue = TransFormValue(relatedAttribute, displayedValue, TransformValueType.DisplayValueToRealValue);
                }
            }
            catch (Exception)
            {
            }

            return sValue;
        }

        /// <summary>
        /// Transforms the displayed value to real value.
        /// </summary>
        /// <returns>The displayed value to real value.</returns>
        /// <param name="deviceParameter">Device parameter.</param>
        /// <param name="attributeId">Attribute Id.</param>
        /// <param name="displayedValue">displayed value</param>
        internal string TransformDisplayedValueToRealValue(ICustomParameter deviceParameter, string attributeId, string displayedValue)
        {
            // Stays null when the parameter is known but the interpreter lookup or conversion
            // fails, which makes the method return null rather than empty.
            long? lValue = null;
            if (deviceParameter != null)
            {
                try
                {
                    lock (accessLock)
                    {
                        string paramId = deviceParameter.Id;
                        //// Normal case when there are no linked attributes.
                        if (deviceParameter is DeviceParameter deviceParam)
                        {
                            paramId = this.GetParameterId(deviceParam);
                        }

                        // Parameters the interpreter does not know have no raw encoding, so the
                        // attribute's own string is returned as is.
                        if (gpHandlerObj.Ps3Interpreter.ParameterMnemos.Contains(paramId))
                        {
                            var foundParameter = gpHandlerObj.Ps3Interpreter.GetParameterInfo(paramId);
                            if (foundParameter != null)
                            {
                                lValue = gpHandlerObj.Ps3Interpreter.TransformDisplayedValueToRealValue(paramId, displayedValue);
                            }
                        }
                        else
                        {
                            //// There are no real value for the optional attributes.
                            //// Ex:Dt_3en parameters - Model, Partnumber, BootVersion, ATSC_V, ATSC_FWBR_V, Prod_Nb, ComReference, lookupResult, description
                            return (deviceParameter.GetAttribute(attributeId) as IAttribute).AsString();
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            // Three distinct results: empty for a null parameter, null when no conversion
            // happened, otherwise the raw number as text.
            if (deviceParameter == null)
            {
                return string.Empty;
            }
            else if (lValue == null)
            {
                return null;
            }
            else
            {
                return lValue.ToString();
            }
        }

        /// <summary>
        /// Transforms the real value to display value.
        /// </summary>
        /// <returns>The real value to display value.</returns>
        /// <param name="relatedAttribute">Related attribute.</param>
        /// <param name="realValue">Real value.</param>
        internal string TransformRealValueToDisplayValue(IAttribute relatedAttribute, string realValue)
        {
            // Empty is returned on any exception.
            string sValue = string.Empty;

            try
            {
                lock (accessLock)
                {
                    sValue = TransFormValue(relatedAttribute, realValue, TransformValueType.RealValueToDisplayValue);
                }
            }
            catch (Exception)
            {
            }

            return sValue;
        }

        /// <summary>
        /// Gets the value displayed as percentage of the attribute in parameter.
        /// </summary>
        /// <returns>Value in percentage of the parameter's attribute in case of percentage widget mode.</returns>
        /// <param name="customParameter">The parameter to derive displayed value from.</param>
        /// <param name="attributeId">Attribute-id.</param>
        internal string GetPercentageModeValueOfAttribute(ICustomParameter customParameter, string attributeId)
        {
            // Stays null when the value cannot be parsed or the range is zero; empty is returned
            // only for a non-DeviceParameter.
            string attributeValueAsPercentage = null;
            try
            {
                lock (accessLock)
                {
                    if (gpHandlerObj == null || !(customParameter is DeviceParameter deviceParameter))
                    {
                        return string.Empty;
                    }

                    var paramId = this.GetParameterId(deviceParameter);
                    var param = gpHandlerObj.Ps3Interpreter.GetParameterInfo(paramId);
                    if (param != null)
                    {
                        var minValue = param.MinimumValue;
                        var maxValue = param.MaximumValue;

                        var attributeDisplayValue = deviceParameter.DisplayedValue;
                        if (!string.IsNullOrEmpty(deviceParameter.UnitLabel))
                        {
                            // The unit label is stripped so the remaining text can be parsed back
                            // to a raw value.
                            attributeDisplayValue = attributeDisplayValue.Replace(deviceParameter.UnitLabel, string.Empty);
                        }

                        // The displayed text is turned back into a raw value so it can be placed
                        // between the raw minimum and maximum.
                        if (long.TryParse(this.TransformDisplayedValueToRealValue(deviceParameter, attributeId, attributeDisplayValue), out long currentValue))
                        {
                            long range = maxValue - minValue;
                            long realValue = currentValue - minValue;
                            // A zero range would divide by zero, so such parameters get no
                            // percentage.
                            if (range != 0)
                            {
                                // Example: min 0, max 200, raw 50 gives 50 * 100 / 200 = 25.
                                double fAttributeValueAsPercentage = (double)(realValue * 100) / range;
                                // Rounding to two places and parsing back with the invariant
                                // culture keeps a dot as decimal separator in the result, e.g.
                                // 33.33.
                                if (Double.TryParse(Math.Round(fAttributeValueAsPercentage, 2).ToString(CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out fAttributeValueAsPercentage))
                                {
                                    attributeValueAsPercentage = fAttributeValueAsPercentage.ToString(CultureInfo.InvariantCulture);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return attributeValueAsPercentage;
        }
        #region Private methods

        /// <summary>
        /// Updates the factory value for cus.
        /// </summary>
        /// <param name="deviceParameter">Current device parameter.</param>
        /// <param name="valueAttribute">Value attribute.</param>
        /// <param name="factoryValue">Factory value.</param>
        private void UpdateFactoryValueForCus(DeviceParameter deviceParameter, IExtendedAttribute valueAttribute, string factoryValue)
        {
            if (valueAttribute != null)
            {
                // Update factory value and appends the unit.
                if (valueAttribute is IEnumerableAttribute)
                {
                    // Enumerated factory values must be integer codes; anything else leaves
                    // DisplayedFactoryValue unchanged.
                    if (!int.TryParse(factoryValue, out var factoryValueInInt))
                    {
                        return;
                    }

                    var mnemo = this.GetParameterId(deviceParameter);
                    var possibleValues = gpHandlerObj.Ps3Interpreter.GetParameterPossibleValues(mnemo);
                    if (possibleValues != null && possibleValues.ContainsValue(factoryValueInInt))
                    {
                        // Only the first key mapped to the factory code is used if several share
                        // it.
                        foreach (var possibleValue in possibleValues.Where(possibleValue => possibleValue.Value == factoryValueInInt))
                        {
                            deviceParameter.DisplayedFactoryValue = (valueAttribute as IEnumerableAttribute).GetDisplayedValueFromCode(possibleValue.Key);
                            break;
                        }

                        return;
                    }

                    // A pure enumeration with an unknown code keeps its old text; only mixed
                    // attributes fall back to the number.
                    if (!(valueAttribute is AbstractMixedAttribute))
                    {
                        return;
                    }

                    // No Trim here, so an empty unit leaves a trailing space, unlike the general
                    // path below.
                    deviceParameter.DisplayedFactoryValue = factoryValue + " " + deviceParameter.UnitLabel;
                    return;
                }
            }

            deviceParameter.DisplayedFactoryValue = (factoryValue + " " + deviceParameter.UnitLabel).Trim();
        }

        /// <summary>
        /// Updates the factory value for oem.
        /// </summary>
        /// <param name="deviceParameter">Current device parameter.</param>
        /// <param name="valueAttribute">Value attribute.</param>
        private void UpdateFactoryValueForOem(DeviceParameter deviceParameter, IExtendedAttribute valueAttribute)
        {
            var mnemo = this.GetParameterId(deviceParameter);
            var oemConf0RawValue = deviceParameter.GetAttributeValue(ValorizationConstants.OemConf0ValueAttributeName);
            // Without an OEM configuration-0 value the displayed factory value is left unchanged.
            if (oemConf0RawValue == null)
            {
                return;
            }

            // On a failed parse oemConf0Value is 0 and the raw string is still tried as an enum
            // code below.
            var parseResult = long.TryParse(oemConf0RawValue, NumberStyles.Any, CultureInfo.InvariantCulture, out var oemConf0Value);
            if (valueAttribute is IEnumerableAttribute)
            {
                var possibleValues = gpHandlerObj.Ps3Interpreter.GetParameterPossibleValues(mnemo);
                // The (int) cast truncates values outside the int range before the lookup.
                if (parseResult && possibleValues != null && possibleValues.ContainsValue((int)oemConf0Value))
                {
                    //// extract key for the given value as it is supposed to match
                    foreach (var possibleValue in possibleValues.Where(possibleValue => possibleValue.Value == oemConf0Value))
                    {
                        oemConf0RawValue = possibleValue.Key;
                        break;
                    }
                }
            }

            // The raw value may already be an enum code or may have been replaced by the key found
            // above.
            if (valueAttribute is IEnumerableAttribute enumerableValueAttribute && enumerableValueAttribute.GetDisplayedValueFromCode(oemConf0RawValue) != null)
            {
                deviceParameter.DisplayedFactoryValue = enumerableValueAttribute.GetDisplayedValueFromCode(oemConf0RawValue);
            }
            else if (gpHandlerObj.Ps3Interpreter.ParameterMnemos.Contains(mnemo))
            {
                /////the value we want to display is not a the key of the enum so call ps3 interpreter TransformRealValueToDisplayValue
                var paramValueAsString = gpHandlerObj.Ps3Interpreter.TransformRealValueToDisplayedValue(mnemo, oemConf0Value);
                // Fallback for values that are not enum keys: the interpreter converts the raw
                // number to display units.
                deviceParameter.DisplayedFactoryValue = paramValueAsString + " " + deviceParameter.UnitLabel;
            }
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <param name="deviceParameter">The device parameter.</param>
        /// <param name="displayValueType">The DisplayValue type.</param>
        /// <param name="paramValue">The param value.</param>
        /// <returns>The value.</returns>
        private string GetValue(DeviceParameter deviceParameter, DisplayValueType displayValueType, long paramValue)
        {
            // Empty is returned for an unknown parameter and for types not listed in the switch.
            string sValue = string.Empty;
            ////we must get param by mnemo                    
            var mnemo = this.GetParameterId(deviceParameter);
            var parameter = gpHandlerObj.Ps3Interpreter.GetParameterInfo(mnemo);
            if (parameter != null)
            {
                switch (parameter.Type)
                {
                    case AtlasParameter.EnumType.Mapping:
                    case AtlasParameter.EnumType.Bitfield32:
                        //// after hotfix verification
                        //// Reason for this hotfix
                        //// in product software there are no current and factory value for below enum data type parameters: 
                        //// modbus speed(tbr), modbus speed(tbr2), baud rate(tfo) , output value(lo1s) , safe torque off(tar) , Input as prodiving reference in local mode(inr)
                        //// ather communication speed(usb) , ather communication speed(intp), controlling start and time stop of device (urES) , 
                        //// relay state(r1s) , relay state(r2s) , relay state(r3s) , relay state(r4s) , relay state(r5s) , digital output state(do1s) , digital output state(do2s) , digital extented output state(d11s) , safe torque off state(TRES) 
                        //// inr2 state(inrt) 
                        //// this parameters we should not perform current and factory value conversion. since it will lead to arithmetic exeption.
                        //// case called set buadRate which is reading dummy values from ps3interpreter
                        //// ex:if we have 115200 it will convert that as 1.
                        sValue = gpHandlerObj.Ps3Interpreter.TransformRealValueToDisplayedValue(parameter.Mnemo, paramValue);
                        // Mapping and Bitfield32 are converted through the interpreter using the
                        // paramValue passed in.
                        break;
                    case AtlasParameter.EnumType.Int16:
                    case AtlasParameter.EnumType.Int32:
                    case AtlasParameter.EnumType.UInt16:
                    case AtlasParameter.EnumType.UInt32:
                        //// in product software there is no factory value for some parameters so the parameters will be displayed as zero.
                        if (displayValueType == DisplayValueType.Default)
                        {
                            // For a factory display the value comes from ParamValueHandler, not
                            // from parameter.DefaultValue.
                            var factoryValue = gpHandlerObj.ParamValueHandler.GetFactoryValue(parameter.Mnemo);
                            sValue = factoryValue.ToString(CultureInfo.InvariantCulture);
                        }
                        else if (displayValueType == DisplayValueType.Current || displayValueType == DisplayValueType.None)
                        {
                            // For a current display paramValue is the sign-corrected current value;
                            // for None it is the value the caller gives.
                            sValue = paramValue.ToString(CultureInfo.InvariantCulture);
                        }

                        break;
                    default:
                        break;
                }
            }

            return sValue;
        }

        /// <summary>
        /// Trans form value.
        /// </summary>
        /// <returns>The form value.</returns>
        /// <param name="relatedAttribute">Defines the Related Attribute.</param>
        /// <param name="attributeValue">AttributeValue.</param>
        /// <param name="transformValueType">Defines the Transform value type.</param>
        private string TransFormValue(IAttribute relatedAttribute, string attributeValue, TransformValueType transformValueType)
        {
            string value = attributeValue;
            // parameter is dereferenced below for enumerated attributes, so a missing related
            // parameter throws and callers return empty.
            IParameter parameter = ParametersHelper.GetRelatedParameterByAttribute(relatedAttribute);

            if (relatedAttribute is Int16Attribute
                || relatedAttribute is Int32Attribute
                || relatedAttribute is UInt16Attribute
                || relatedAttribute is UInt32Attribute
                || (relatedAttribute is IEnumerableAttribute && IsNumeric(value, parameter.Id)))
            {
                // Attributes with no known mnemo are returned unchanged.
                if (gpHandlerObj.DicoParamMnemoByAttribute.ContainsKey(relatedAttribute))
                {
                    var mnemo = gpHandlerObj.DicoParamMnemoByAttribute[relatedAttribute];
                    if (gpHandlerObj.Ps3Interpreter.ParameterMnemos.Contains(mnemo))
                    {
                        if (transformValueType == TransformValueType.RealValueToDisplayValue)
                        {
                            // A real value that does not parse as a long is returned unchanged.
                            if (long.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out var result))
                            {
                                value = gpHandlerObj.Ps3Interpreter.TransformRealValueToDisplayedValue(mnemo, result);
                            }
                        }
                        else if (transformValueType == TransformValueType.DisplayValueToRealValue)
                        {
                            if (attributeValue != null)
                            {
                                value = Convert.ToString(gpHandlerObj.Ps3Interpreter.TransformDisplayedValueToRealValue(mnemo, attributeValue), CultureInfo.InvariantCulture);
                            }
                        }
                    }
                    else
                    {
                        //// No particular transformation applicable, assume direct mapping / correspondence.
                        //// Ex:Dt_3en parameters value returns StringAttribute.
                        value = gpHandlerObj.GetCurrentConfiguration().GetParameter(parameter.Id)?.GetAttributeValue(relatedAttribute.Id);
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Determines whether the specified valueToTest is a Number.
        /// </summary>
        /// <returns><c>true</c> if the specified value to test is numeric; otherwise, <c>false</c>.</returns>
        /// <param name="valueToTest">Value to test.</param>
        /// <param name="sMnemo">Defines the current parameter mnemo.</param>
        private bool IsNumeric(string valueToTest, string sMnemo)
        {
            // Parameters listed here are treated as non-numeric, so their enumerated values skip
            // the numeric conversion.
            List<string> specialEnumeratedAttributeList = new List<string>
            {
                "TBR",
                "TBR2",
                "TFO",
                "LO1S",
                "TAR",
                "USB",
                "INTP",
                "INR",
                "URES",
                "R1S",
                "R2S",
                "R3S",
                "R4S",
                "R5S",
                "DO1S",
                "DO2S",
                "D11S",
                "D12S",
                "TRES",
                "INRT"
            };

            bool result = false;

            if (!specialEnumeratedAttributeList.Contains(sMnemo))
            {
                // Invariant NumberStyles.Number accepts a dot decimal and thousands separators,
                // e.g. "1,200.5".
                result = Double.TryParse(valueToTest, NumberStyles.Number, CultureInfo.InvariantCulture, out double d);
            }

            return result;
        }

        /// <summary>
        /// Gets the parameter identifier.
        /// </summary>
        /// <returns>The parameter identifier.</returns>
        /// <param name="deviceParameter">Device parameter.</param>
        private string GetParameterId(DeviceParameter deviceParameter)
        {
            // Linked-attribute parameters are identified in the interpreter by their mnemo rather
            // than their Id.
            var parameterId = deviceParameter.Id;
            if (deviceParameter.HasLinkedAttributes())
            {
                parameterId = deviceParameter.Mnemo;
            }

            return parameterId;
        }
        #endregion

        /// <summary>
        /// Parameter display value type.
        /// </summary>
        private enum DisplayValueType
        {
            Default,
            Current,
            None
        }

        /// <summary>
        ///  Transform Value type.
        /// </summary>
        private enum TransformValueType
        {
            /// <summary>
            /// Real value to display value.
            /// </summary>
            RealValueToDisplayValue,

            /// <summary>
            /// Display value to real value.
            /// </summary>
            DisplayValueToRealValue
        }
    }
}
