using System;
using System.Globalization;
using System.Collections.Generic;
using System.Collections.Concurrent;
using Ats48PlusParameterManager.OperationHandlers;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Configurations;
using RENLAVO.SysDev.Architecture;
using ATS48PlusDtmModel;
using CommonDtmShared;
using CommonParameterTemplates;
using ParametersManager.Tools;
using Ats48PlusSystemServices;
using ParametersManager.Valorizations.Attributes.Enum;
using Ats48PlusInterpreter;
using ParametersManager.Valorizations.Attributes.Mixed;
using ParametersManager.Architecture;

namespace Ats48PlusParameterManager.ParameterValueHandlers
{
    /// <summary>
    /// Responsible of the management of parameters values between the GP and the XML database.
    /// </summary>
    public class ParameterValueHandler
    {
        private readonly GpHandler gpHandlerObj;
        private const string DisplayedValue = "DisplayedValue";
        private const string DisplayedMinValue = "DisplayedMinValue";
        private const string DisplayedMaxValue = "DisplayedMaxValue";
        private const string DisplayedFactoryValue = "DisplayedFactoryValue";

        private bool gpAccessInProgress;
        private readonly object accessLock = new object();

        /// <summary>
        /// Constructor of this handler.
        /// <param name="gpHandler">undisclosed.</param>
        /// </summary>
        public ParameterValueHandler(GpHandler gpHandler)
        {
            // A null handler is rejected here, so every later member can use gpHandlerObj without
            // a null check.
            gpHandlerObj = gpHandler ?? throw new NullReferenceException("GpHandler object can not be null.");
        }

        /// <summary>
        /// Method to UpdateParameterAttributes of an existing parameter with the values of each attribute.
        /// </summary>
        /// <param name="deviceParameter">undisclosed.</param>
        /// <param name="currentValue">undisclosed.</param>
        /// <returns>isUpdated.</returns>
        internal bool InitializeParameterValues(DeviceParameter deviceParameter, long currentValue)
        {
            try
            {
                IExtendedAttribute valueAttribute = deviceParameter.GetAttribute("Value");
                if (valueAttribute != null)
                {
                    // The attribute-to-mnemo map is filled only once per attribute;
                    // ParameterValueHasChanged and GetEnumIdsAndPossibleValues depend on this
                    // entry being present.
                    if (!gpHandlerObj.DicoParamMnemoByAttribute.ContainsKey(valueAttribute))
                    {
                        gpHandlerObj.DicoParamMnemoByAttribute.Add(valueAttribute, deviceParameter.Mnemo);
                    }

                    // The handler is added on every call, so initializing the same parameter twice
                    // makes each change run twice.
                    valueAttribute.ValueChanged += ParameterValueHasChanged;
                    // The model value is written before the display, factory, min and max values
                    // are refreshed, so those values are derived from the new value.
                    UpdateModelValue(valueAttribute, currentValue);
                    gpHandlerObj.ParamDisplayValueHandler.UpdateDisplayValue(deviceParameter);
                    gpHandlerObj.ParamDisplayValueHandler.UpdateFactoryValue(deviceParameter);
                    // Min and max are refreshed under the same lock that GetCurrentValue and
                    // GetFactoryValue take, so these reads never interleave with the interpreter
                    // access.
                    lock (accessLock)
                    {
                        gpHandlerObj.ParamMinimumValueHandler.UpdateValue(deviceParameter);
                        gpHandlerObj.ParamMaximumValueHandler.UpdateValue(deviceParameter);
                    }
                }
            }
            catch (Exception)
            {
            }
            // The result is always true, even when the parameter has no Value attribute or a step
            // throws.
            return true;
        }

        /// <summary>
        /// Get the dictionary possible values for an attribute.
        /// </summary>
        /// <param name="attribute">undisclosed.</param>
        /// <returns>Enum Dictionary.</returns>
        public Dictionary<string, int> GetEnumIdsAndPossibleValues(IAttribute attribute)
        {
            Dictionary<string, int> enumDictionary = null;
            try
            {
                // Enum values are resolved only for enumerable attributes whose grandparent is a
                // configuration and that were registered during initialization; otherwise the
                // result is null.
                if (attribute is IEnumerableAttribute && (attribute.Parent.Parent is IConfiguration) && gpHandlerObj != null && gpHandlerObj.DicoParamMnemoByAttribute.ContainsKey(attribute))
                {
                    var ps3Interpreter = gpHandlerObj?.Ps3Interpreter as IAtlasInterpreter;
                    var paramName = gpHandlerObj?.DicoParamMnemoByAttribute[attribute];
                    if (!string.IsNullOrEmpty(paramName) && ps3Interpreter.ParameterMnemos.Contains(paramName))
                    {
                        enumDictionary = ps3Interpreter.GetParameterPossibleValues(paramName);
                    }
                }
            }
            catch (Exception)
            {
            }
            return enumDictionary;
        }

        /// <summary>
        /// Update the parameter value with the GP.
        /// </summary>
        /// <param name="parameter">parameter</param>
        public void UpdateValueToGp(IParameter parameter)
        {
            try
            {
                var valueAttribute = parameter.GetAttribute("Value");
                // The mnemo comes from the Mnemo attribute; if that attribute is missing, the cast
                // result is null and the catch swallows the error, so nothing is sent.
                string mnemo = (parameter.GetAttribute("Mnemo") as IAttribute).AsString();
                if (valueAttribute != null)
                {
                    long value = GetValueFromModel(mnemo, valueAttribute);
                    if (long.TryParse(valueAttribute.AsObject()?.ToString(), out long rawValue) && rawValue == value)
                    {
                        UpdateParameterValueToGp(mnemo, value);
                    }
                    gpHandlerObj.ParamValueAttributeHandler.UpdateValueAttributes(parameter);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// This method to used to retrieve the correct parameter value (raw value) from uilib based on the 
        /// attributeId.
        /// </summary>
        /// <param name="deviceParameter">ICustomParameter instance.</param>
        /// <param name="attributeId">attributeId.</param>
        /// <returns>rawValue.</returns>
        public string GetRawValueOfAttribute(ICustomParameter deviceParameter, string attributeId)
        {
            string rawValue = string.Empty;
            try
            {
                string parameterId = deviceParameter.Id;
                DeviceParameter device = deviceParameter as DeviceParameter;
                if (device != null)
                {
                    parameterId = GetParameterId(device);
                }

                // Min and max are looked up through their own handlers, but they are still only
                // returned when the interpreter knows the parameter; an unknown id gives an empty
                // string.
                var getParamInfo = gpHandlerObj.Ps3Interpreter.GetParameterInfo(parameterId);
                if (getParamInfo != null)
                {
                    switch (attributeId)
                    {
                        case DisplayedValue:
                            rawValue = getParamInfo.CurrentValue.ToString(CultureInfo.InvariantCulture);
                            break;

                        case DisplayedFactoryValue:
                            rawValue = getParamInfo.DefaultValue.ToString(CultureInfo.InvariantCulture);
                            break;

                        case DisplayedMaxValue:
                            rawValue = gpHandlerObj.ParamMaximumValueHandler.GetRawValue(deviceParameter);
                            break;

                        case DisplayedMinValue:
                            rawValue = gpHandlerObj.ParamMinimumValueHandler.GetRawValue(deviceParameter);
                            break;
                    }
                }
            }
            catch (Exception)
            {
            }
            return rawValue;
        }

        /// <summary>
        /// This method to used to retrieve the correct parameter value from uilib based on attribute Id
        /// </summary>
        /// <param name="deviceParameter">The device parameter</param>
        /// <param name="attributeId">The attribute Id</param>
        /// <returns>Edit mode value</returns>
        public string GetEditModeValueOfAttribute(ICustomParameter deviceParameter, string attributeId)
        {
            string displayValue = null;
            try
            {
                DeviceParameter device = deviceParameter as DeviceParameter;
                if (device != null)
                {
                    switch (attributeId)
                    {
                        case DisplayedValue:
                            displayValue = gpHandlerObj.ParamDisplayValueHandler.GetCurrentValue(device);
                            break;

                        case DisplayedMaxValue:
                            displayValue = gpHandlerObj.ParamMaximumValueHandler.GetDisplayValue(device);
                            break;

                        case DisplayedMinValue:
                            displayValue = gpHandlerObj.ParamMinimumValueHandler.GetDisplayValue(device);
                            break;

                        case DisplayedFactoryValue:
                            displayValue = gpHandlerObj.ParamDisplayValueHandler.GetFactoryValue(device);
                            break;

                        case "Value":
                            {
                                var attribute = deviceParameter.GetAttribute(attributeId);
                                // Pure enums show their label as the display value. Mixed and
                                // numeric values go through the interpreter's display transform,
                                // and a value that does not parse as an integer is transformed as
                                // 0.
                                if (attribute != null && !(attribute is AbstractMixedAttribute) && (attribute is IEnumerableAttribute))
                                {
                                    displayValue = (attribute as IAttribute).AsDisplayedValue();
                                }
                                else
                                {
                                    var parameterId = GetParameterId(device);
                                    displayValue = attribute != null ? attribute.AsObject().ToString() : null;
                                    long rawValue = 0;
                                    long.TryParse(displayValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out rawValue);
                                    displayValue = gpHandlerObj.Ps3Interpreter.TransformRealValueToDisplayedValue(parameterId, rawValue);
                                }
                                break;
                            }
                    }
                }
            }
            catch (Exception)
            {
            }
            return displayValue;
        }

        /// <summary>
        ///  This method to used to retrieve the correct parameter value (not rawValue) from uilib.
        /// </summary>
        /// <param name="parameterId">parameterId</param>
        /// <returns>realValue</returns>
        public long GetCurrentValue(string parameterId)
        {
            long realValue = 0;
            try
            {
                lock (accessLock)
                {
                    var parameter = gpHandlerObj.Ps3Interpreter.GetParameterInfo(parameterId);
                    if (parameter != null)
                    {
                        // For signed parameters the stored value is cut to 32 bits so negative
                        // values keep their sign. For example, a stored 4294967295 becomes -1.
                        realValue = gpHandlerObj.Ps3Interpreter.IsParameterSigned(parameterId) ? (int)parameter.CurrentValue : parameter.CurrentValue;
                    }
                }
            }
            catch (Exception)
            {
            }
            return realValue;
        }

        /// <summary>
        /// This method to used to retrieve the correct parameter factory value (not rawValue) from uilib.
        /// </summary>
        /// <param name="parameterId">parameterId</param>
        /// <returns>factoryValue</returns>
        public long GetFactoryValue(string parameterId)
        {
            long factoryValue = 0;
            try
            {
                lock (accessLock)
                {
                    var attrParam = gpHandlerObj.Ps3Interpreter.GetParameterInfo(parameterId);
                    if (attrParam != null)
                    {
                        // The same 32-bit sign handling as GetCurrentValue, but signedness is
                        // checked by the interpreter's Mnemo rather than by the id that was passed
                        // in.
                        factoryValue = gpHandlerObj.Ps3Interpreter.IsParameterSigned(attrParam.Mnemo) ? (int)attrParam.DefaultValue : attrParam.DefaultValue;
                    }
                }
            }
            catch (Exception)
            {
            }
            return factoryValue;
        }

        /// <summary>
        /// Method to UpdateModelValue of the device with the GP.
        /// </summary>
        /// <param name="deviceParameter">DeviceParameter</param>
        public void UpdateModelValue(DeviceParameter deviceParameter)
        {
            try
            {
                string currentMnemo = GetParameterId(deviceParameter);
                // VGP is never read from the interpreter, so its model value stays as it is.
                if (currentMnemo != "VGP")
                {
                    long currentValue = GetCurrentValue(currentMnemo);
                    IExtendedAttribute valueAttribute = deviceParameter.GetAttribute("Value");
                    if (valueAttribute != null)
                    {
                        // Dependent value attributes are refreshed only when the model value
                        // actually changed; the display value is refreshed in every case.
                        if (UpdateModelValue(valueAttribute, currentValue))
                        {
                            gpHandlerObj.ParamValueAttributeHandler.UpdateValueAttributes(deviceParameter);
                        }
                        gpHandlerObj.ParamDisplayValueHandler.UpdateDisplayValue(deviceParameter);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Method to UpdateModelValue of a parameter value at the GP.
        /// </summary>
        /// <param name="sMnemo">mnemonic of string</param>
        /// <param name="value">value of long type</param>
        /// <returns>isUpdated</returns>
        private bool UpdateParameterValueToGp(string sMnemo, long value)
        {
            return gpHandlerObj.Ps3Interpreter.SetParameterCurrentValue(sMnemo, value);
        }

        /// <summary>
        /// Method to convert ParametersManager model value to signed value(long).
        /// </summary>
        /// <param name="sMnemo">mnemonic of string</param>
        /// <param name="attribute">undisclosed.</param>
        /// <returns>value of long type</returns>
        public long GetValueFromModel(string sMnemo, IAttribute attribute)
        {
            AtlasParameter.EnumType type = gpHandlerObj.Ps3Interpreter.GetParameterType(sMnemo);
            // The placeholder object does not parse as a number, so Undefined types and non-enum
            // attributes make this method return 0.
            object value = new object();

            switch (type)
            {
                case AtlasParameter.EnumType.Numeric:
                case AtlasParameter.EnumType.NumericComStat:
                    value = attribute.AsObject();
                    break;

                case AtlasParameter.EnumType.NumericMixed:
                case AtlasParameter.EnumType.EnumerateSigned:
                case AtlasParameter.EnumType.EnumerateUnsigned:
                    if (attribute.DataType is ParametersManager.Descriptors.DataTypes.Enums.AbstractEnumType || attribute.DataType is ParametersManager.Descriptors.DataTypes.Mixed.AbstractMixedType)
                    {
                        value = attribute.AsObject();
                    }
                    break;

                case AtlasParameter.EnumType.Undefined:
                default:
                    break;
            }

            long valueLong;
            // On a parse failure valueLong is 0, and that 0 is what is returned; the Contains call
            // has no effect.
            if (!long.TryParse(value.ToString(), out valueLong))
            {
                sMnemo.Contains(":");
            }

            return valueLong;
        }

        /// <summary>
        /// method is used to handle the value attribute changes.
        /// </summary>
        /// <param name="sender">Value attribute on which change has occurred</param>
        /// <param name="attribute">The value attribute</param>
        private void ParameterValueHasChanged(object sender, IAttribute attribute)
        {
            ISystemDevice systemDevice = gpHandlerObj.GetSystemDevice();
            // Changes made while the model or translations are loading are not sent to the
            // interpreter or the saved configurations.
            if (!gpHandlerObj.IsModelLoadingInProgress && systemDevice != null && !systemDevice.IsLoadingTranslations)
            {
                // Reentrancy guard: sending a value to the interpreter updates other attributes,
                // which raise this event again. Those nested events skip the interpreter sync but
                // still reach the saved-configuration update below.
                if (!gpAccessInProgress)
                {
                    gpAccessInProgress = true;
                    try
                    {

                        //An access is made using the paramName with the attribute as key, and the dictionary value is the mnemo of the parameter.
                        if (ParametersHelper.GetRelatedParameterByAttribute(attribute) != null && gpHandlerObj.DicoParamMnemoByAttribute.ContainsKey(attribute))
                        {
                            string mnemo = gpHandlerObj.DicoParamMnemoByAttribute[attribute];

                            // A mnemo that the interpreter does not know belongs to a parameter that
                            // exists only in the model, so only its own value attributes are
                            // refreshed.
                            if (!gpHandlerObj.Ps3Interpreter.ParameterMnemos.Contains(mnemo))
                            {
                                // For device parameters we have no string to indicate the source parameter
                                // so the attributes will be updated with the own parameter
                                var currenConfiguration = gpHandlerObj.GetCurrentConfiguration();
                                var parameterObj = currenConfiguration.GetParameter(mnemo);
                                gpHandlerObj.ParamValueAttributeHandler.UpdateValueAttributes(parameterObj);
                                return;
                            }

                            var value = GetValueFromModel(mnemo, attribute);
                            if (UpdateParameterValueToGp(mnemo, value))
                            {
                                IParameter parameter = gpHandlerObj.DicoParamByMnemo[mnemo];
                                gpHandlerObj.ParamValueAttributeHandler.UpdateValueAttributes(parameter);
                                if (gpHandlerObj.GpConsistencyHandler.IsGpConsistencyEnable)
                                {
                                    // With consistency enabled, the parameters whose values or
                                    // visibility the interpreter changed as a result are pushed back
                                    // to the model.
                                    List<string> listParamToUpdate = gpHandlerObj.Ps3Interpreter.GetParametersThatHaveBeenModified();
                                    gpHandlerObj.ParamHandler.UpdateParameters(sender, listParamToUpdate);
                                    List<string> listParamsVisibilityToUpdate = gpHandlerObj.Ps3Interpreter.GetParametersVisibilityThatHaveBeenModified();
                                    gpHandlerObj.ParamVisibilityHandler.UpdateParametersVisibility(sender, listParamsVisibilityToUpdate);
                                }
                            }
                            else
                            {
                                // When the interpreter rejects the value, the parameter is reloaded so
                                // the model shows the interpreter's value again.
                                gpHandlerObj.ParamHandler.UpdateParameter(sender, mnemo);
                            }
                        }
                    }
                    finally
                    {
                        gpAccessInProgress = false;
                    }
                }

                // Update the customer configuration XML if needed when we are on the wizard page.
                if (gpHandlerObj?.TopologyHandlerInstance?.IsModifyTopologyInProgress == true)
                {
                    SetParameterInSavedConfiguration(attribute);
                }
            }
        }

        /// <summary>
        /// Method to UpdateModelValue of the model value of an attribute.
        /// </summary>
        /// <param name="valueAttribute">xml value attribute of the model</param>
        /// <param name="currentValue">current value of parameter</param>
        /// <returns>true is successfully updated, false otherwise</returns>
        private bool UpdateModelValue(IAttribute valueAttribute, long currentValue)
        {
            // ChangeFrom is always attempted for a non-null attribute; a null attribute returns
            // false.
            return valueAttribute != null && valueAttribute.ChangeFrom(this, currentValue, true);
        }

        /// <summary>
        /// Updating the loaded plugin configuration XML if required.
        /// </summary>
        /// <param name="attribute">updated value attribute on which change has occurred.</param>
        private void SetParameterInSavedConfiguration(IAttribute attribute)
        {
            // In case of Functions, we need to be sure to update the configurations also xml used for applying these functions.
            const string CusConf1Value = "CusConf1Value";
            const string CusConf2Value = "CusConf2Value";
            const string CusConf3Value = "CusConf3Value";

            var vdUtility = new DriveFunctionsUtility();
            var deviceBrick = gpHandlerObj.GetDtmDeviceBrick();

            if (deviceBrick != null && vdUtility != null)
            {
                //Even if one of the configurations is active, we have to update it. So, no else.
                bool isInCustomConfig1 = vdUtility.ReadDeviceStateParamOffline(deviceBrick, CusConf1Value);
                bool isInCustomConfig2 = vdUtility.ReadDeviceStateParamOffline(deviceBrick, CusConf2Value);
                bool isInCustomConfig3 = vdUtility.ReadDeviceStateParamOffline(deviceBrick, CusConf3Value);

                // The related parameter is assumed non-null here; if it is null, .Id throws and no
                // saved configuration is updated.
                IExtendedAttribute modifiedParameterValueAttribute = gpHandlerObj?.GetCurrentConfiguration()?.GetParameter(ParametersHelper.GetRelatedParameterByAttribute(attribute).Id)?.GetAttribute("Value");
                string valueString = ParametersHelper.GetRelatedParameterByAttribute(attribute)?.GetAttribute("Value")?.AsString();
                if (modifiedParameterValueAttribute != null)
                {
                    var deviceParameter = modifiedParameterValueAttribute.Parent as BaseDeviceParameter;
                    if (deviceParameter != null)
                    {
                        if (isInCustomConfig1)
                        {
                            deviceParameter.SetAttributeValue(CusConf1Value, valueString, true);
                        }

                        if (isInCustomConfig2)
                        {
                            deviceParameter.SetAttributeValue(CusConf2Value, valueString, true);
                        }

                        if (isInCustomConfig3)
                        {
                            deviceParameter.SetAttributeValue(CusConf3Value, valueString, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the parameter mnemo.
        /// </summary>
        /// <param name="deviceParameter">The device parameter</param>
        /// <returns>Parameter mnemo.</returns>
        private string GetParameterId(DeviceParameter deviceParameter)
        {
            string mnemo = deviceParameter.Id;
            if (deviceParameter.HasLinkedAttributes())
            {
                mnemo = deviceParameter.Mnemo;
            }

            return mnemo;
        }
    }
}
