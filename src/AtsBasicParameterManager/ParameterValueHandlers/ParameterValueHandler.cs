using System;
using System.Collections.Generic;
using System.Globalization;
using AtsBasicDtmModel;
using AtsBasicInterpreter;
using CommonParameterTemplates;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Descriptors.DataTypes.Enums;
using ParametersManager.Descriptors.DataTypes.Mixed;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Tools;
using CommonDtmShared;
using AtsBasicParameterManager.OperationHandlers;
using ParametersManager.Valorizations.Attributes.Mixed;

namespace AtsBasicParameterManager.ParameterValueHandlers
{
    /// <summary>
    /// To manage Parameter Value History and Value access.
    /// Access to GP controller with mnemonic and raw value with a get/set
    /// From model to IU, this class contain the conversion required for all parameters types : integer/float/boolean and enum.
    /// </summary>
    public class ParameterValueHandler
    {
        #region Private Fields

        private readonly GpHandler gpHandlerObj;
        private const string DisplayedValue = "DisplayedValue";
        private const string DisplayedMinValue = "DisplayedMinValue";
        private const string DisplayedMaxValue = "DisplayedMaxValue";
        private const string DisplayedFactoryValue = "DisplayedFactoryValue";

        /// <summary>
        /// Set while a UI change is pushed to the interpreter, so that value changes raised by that
        /// push do not start another push.
        /// </summary>
        private bool gpAccessInProgress; // To reentrant issue
        private readonly object accessLock = new object();
        #endregion

        #region Constructor

        public ParameterValueHandler(GpHandler gpHandler)
        {
            gpHandlerObj = gpHandler ?? throw new NullReferenceException("GpHandler object can not be null.");
        }
        #endregion


        #region Initialize parameter values

        /// <summary>
        /// Initialization of parameter value,display value,factory value.
        /// </summary>
        /// <param name="deviceParameter"></param>
        /// <param name="currentValue"></param>
        internal bool InitializeParameterValues(DeviceParameter deviceParameter, long currentValue)
        {
            try
            {
                var valueAttr = deviceParameter.GetAttribute("Value");

                if (valueAttr != null)
                {
                    // Setting Value must have occurred before to trigger an ATTRIBUTE_VALUE_CHANGED event
                    if (!gpHandlerObj.DicoParamMnemoByAttribute.ContainsKey(valueAttr))
                    {
                        gpHandlerObj.DicoParamMnemoByAttribute.Add(valueAttr, deviceParameter.Mnemo);
                    }

                    // Subscribing twice for the same attribute would run the change handler twice
                    // for each edit.
                    valueAttr.ValueChanged += ParameterValueHasChanged;

                    UpdateModelValue(valueAttr, currentValue);

                    // compute display value
                    gpHandlerObj.ParamDisplayValueHandler.UpdateDisplayValue(deviceParameter);

                    // compute factory value
                    gpHandlerObj.ParamDisplayValueHandler.UpdateFactoryValue(deviceParameter);

                    // Min/Max value cache update if not already done
                    lock (accessLock)
                    {
                        gpHandlerObj.ParamMinimumValueHandler.UpdateValue(deviceParameter);
                        gpHandlerObj.ParamMaximumValueHandler.UpdateValue(deviceParameter);
                    }
                }
            }
            catch (Exception)
            {
                // exception should not break the process for update parameters
            }

            // Always true, even when initialisation fails.
            return true; // method is kept , to avoid potential side effect in other process
        }
        #endregion

        #region Handle GP access value

        /// <summary>
        /// Get the EnumType directly from the Axis tool
        /// </summary>
        public Dictionary<string, int> GetEnumIdsAndPossibleValues(IAttribute attribute)
        {
            Dictionary<string, int> enumsList = null;

            try
            {
                // Only enumerations whose parameter sits directly under a configuration, and that
                // have a registered mnemonic known to the interpreter, get possible values;
                // otherwise the result is null.
                if (attribute is IEnumerableAttribute
                    && attribute.Parent.Parent is IConfiguration
                    && gpHandlerObj != null
                    && gpHandlerObj.DicoParamMnemoByAttribute.ContainsKey(attribute)
                   )
                {
                    var ps3Interpreter = gpHandlerObj?.Ps3Interpreter;
                    var mnemo = gpHandlerObj?.DicoParamMnemoByAttribute[attribute];
                    if (!string.IsNullOrEmpty(mnemo)
                        && ps3Interpreter.ParameterMnemos.Contains(mnemo)
                       )
                    {
                        enumsList = ps3Interpreter.GetParameterPossibleValues(mnemo);
                    }
                }
            }
            catch (Exception)
            {
                // exception should not break the process for enumeration list reading
            }

            return enumsList;
        }

        /// <summary>
        /// Update GP model value from a valueAttribute (Using a real value).
        /// </summary>
        /// <param name="parameter"></param>
        public void UpdateValueToGp(IParameter parameter)
        {
            try
            {
                var valueAttr = parameter.GetAttribute("Value");
                var mnemo = parameter.GetAttribute("Mnemo").AsString();

                if (valueAttr != null)
                {
                    var value = GetValueFromModel(mnemo, valueAttr);

                    UpdateParameterValueToGp(mnemo, value);

                    gpHandlerObj.ParamValueAttributeHandler.UpdateValueAttributes(parameter);
                }
            }
            catch (Exception)
            {
                // exception should not break the process for update parameters
            }
        }

        /// <summary>
        /// Return Raw attribute value of the "Min" ,"Max" or "Value" attribute in Hardware (for migration and export)
        /// </summary>
        /// <param name="deviceParameter"></param>
        /// <param name="attributeId"></param>
        /// <returns></returns>
        public string GetRawValueOfAttribute(ICustomParameter deviceParameter, string attributeId)
        {
            var result = string.Empty;
            try
            {
                var synchroId = deviceParameter.Id;
                if (deviceParameter is DeviceParameter atsBasicChildParameter)
                {
                    // Child parameters with linked attributes are looked up by mnemonic, as in
                    // GetParameterId.
                    synchroId = GetParameterId(atsBasicChildParameter);
                }

                // PS3 interpreter parameter info
                var currentParameterMnemoInfo = gpHandlerObj.Ps3Interpreter.GetParameterInfo(synchroId);
                if (currentParameterMnemoInfo != null)
                {
                    switch (attributeId)
                    {
                        case DisplayedValue:
                            // Values are formatted with the invariant culture so that exported raw
                            // values do not depend on the machine locale.
                            result = currentParameterMnemoInfo.CurrentValue.ToString(CultureInfo.InvariantCulture);
                            break;
                        case DisplayedFactoryValue:
                            result = currentParameterMnemoInfo.DefaultValue.ToString(CultureInfo.InvariantCulture);
                            break;
                        case DisplayedMaxValue:
                            result = gpHandlerObj.ParamMaximumValueHandler.GetRawValue(deviceParameter);
                            break;
                        case DisplayedMinValue:
                            result = gpHandlerObj.ParamMinimumValueHandler.GetRawValue(deviceParameter);
                            break;
                    }
                }
            }
            catch (Exception)
            {
                // exception should not break the process for update parameters
            }
            // An unknown attribute id, an unknown parameter or a failure yields an empty string,
            // whereas GetEditModeValueOfAttribute yields null.
            return result;
        }

        /// <summary>
        /// For migration and export parameter set (XML edited in edit mode)
        /// Return the Value of the parameter , Min or Max
        /// Value returned may be an Raw Value or DisplayedValue depending of data type and format
        /// </summary>
        /// <param name="deviceParameter"></param>
        /// <param name="attributeId"></param>
        /// <returns></returns>
        public string GetEditModeValueOfAttribute(ICustomParameter deviceParameter, string attributeId)
        {
            string result = null;
            try
            {
                if (deviceParameter is DeviceParameter atsBasicChildPar)
                {
                    switch (attributeId)
                    {
                        case DisplayedValue:
                            result = gpHandlerObj.ParamDisplayValueHandler.GetCurrentValue(atsBasicChildPar);
                            break;
                        case DisplayedMaxValue:
                            result = gpHandlerObj.ParamDisplayValueHandler.GetDisplayValue(atsBasicChildPar, true);
                            break;
                        case DisplayedMinValue:
                            result = gpHandlerObj.ParamDisplayValueHandler.GetDisplayValue(atsBasicChildPar, false);
                            break;
                        case DisplayedFactoryValue:
                            result = gpHandlerObj.ParamDisplayValueHandler.GetFactoryValue(atsBasicChildPar);
                            break;
                        case "Value":
                            result = GetAttributeDisplayedValue(atsBasicChildPar, deviceParameter, attributeId);
                            break;
                    }
                }
            }
            catch (Exception)
            {
                // exception should not break the process for update parameters
            }
            return result;
        }

        public long GetCurrentValue(string parameterId)
        {
            long result = 0;
            try
            {
                lock (accessLock)
                {
                    // Read the CurrentValue from PS3 interpreter
                    var tempValue = gpHandlerObj.Ps3Interpreter.GetParameterInfo(parameterId);
                    if (tempValue != null)
                    {
                        // For signed parameters the stored value is cast to int, so a 32-bit
                        // pattern such as 4294967295 is read back as -1 instead of a large
                        // positive number.
                        result = gpHandlerObj.Ps3Interpreter.IsParameterSigned(parameterId)
                            ? (int)tempValue.CurrentValue
                            : tempValue.CurrentValue; // Get the current value of the parameter 
                    }
                }
            }
            catch (Exception)
            {
                // exception should not break the process for update parameters
            }
            return result;
        }

        public long GetFactoryValue(string parameterId)
        {
            long result = 0;
            try
            {
                lock (accessLock)
                {
                    // Read the DefaultValue from PS3 interpreter
                    var mnemoInfo = gpHandlerObj.Ps3Interpreter.GetParameterInfo(parameterId);
                    if (mnemoInfo != null)
                    {
                        // Unlike GetCurrentValue, the signedness test uses the interpreter's own
                        // mnemonic for the parameter rather than the id passed in.
                        result = gpHandlerObj.Ps3Interpreter.IsParameterSigned(mnemoInfo.Mnemo)
                            ? (int)mnemoInfo.DefaultValue
                            : mnemoInfo.DefaultValue; // Get the factory value of the parameter 
                    }
                }
            }
            catch (Exception)
            {
                // exception should not break the process for update parameters
            }
            return result;
        }

        #endregion

        #region Private Helpers

        /// <summary>
        /// Mandatory until AXIS internal parameters are wrongly leaked.
        /// </summary>
        /// <param name="deviceParameter"></param>
        public void UpdateModelValue(DeviceParameter deviceParameter)
        {
            try
            {
                var mnemo = GetParameterId(deviceParameter);
                // The VGP parameter is never refreshed from the interpreter.
                if (mnemo != "VGP")
                {
                    var value = GetCurrentValue(mnemo);

                    var valueAttr = deviceParameter.GetAttribute("Value");
                    if (valueAttr != null)
                    {
                        // Value attributes are recomputed only when the model value actually
                        // changed; the display value is refreshed in both cases.
                        if (UpdateModelValue(valueAttr, value))
                        {
                            gpHandlerObj.ParamValueAttributeHandler.UpdateValueAttributes(deviceParameter);
                        }
                        // compute display value
                        gpHandlerObj.ParamDisplayValueHandler.UpdateDisplayValue(deviceParameter);
                    }
                }
            }
            catch (Exception)
            {
                // exception should not break the process for update parameters
            }
        }

        public long GetValueFromModel(string sMnemo, IAttribute attribute)
        {
            var paramType = gpHandlerObj.Ps3Interpreter.GetParameterType(sMnemo);
            // A placeholder object: when the type is not handled below, its text does not parse,
            // so the value is 0.
            object internalValue = new object();
            GetAttributeValue(paramType, ref internalValue, attribute);

            // Integer parsing uses the current culture and fails on fractional text, so such
            // values become 0.
            Int64.TryParse(internalValue.ToString(), out var newValue);

            return newValue;
        }

        private void GetAttributeValue(AtlasParameter.EnumType paramType, ref object internalValue, IAttribute attribute)
        {
            switch (paramType)
            {
                case AtlasParameter.EnumType.Typebool:
                case AtlasParameter.EnumType.Typefloat:
                    internalValue = attribute.AsObject();
                    break;
                case AtlasParameter.EnumType.Typeint8:
                case AtlasParameter.EnumType.Typeint16:
                case AtlasParameter.EnumType.Typeint32:
                    // Plain integer attributes are not copied, so GetValueFromModel returns 0 for
                    // them; only enumeration and mixed data types yield their value.
                    if (attribute.DataType is AbstractEnumType
                        || attribute.DataType is AbstractMixedType)
                    {
                        internalValue = attribute.AsObject();
                    }
                    break;
            }
        }

        private string GetAttributeDisplayedValue(DeviceParameter deviceParam, ICustomParameter deviceParameter, string attributeId)
        {
            string result;

            var displayedAttr = deviceParameter.GetAttribute(attributeId);

            // Enumerations that are not mixed return their label; all other types are converted
            // from the raw integer through the interpreter.
            if (displayedAttr != null
               && !(displayedAttr is AbstractMixedAttribute)
               && displayedAttr is IEnumerableAttribute
              )
            {
                result = displayedAttr.AsDisplayedValue();
            }
            else
            {
                var mnemo = GetParameterId(deviceParam);
                result = displayedAttr?.AsObject().ToString();
                // A null or non-integer value parses to 0 before conversion to the displayed
                // value.
                Int64.TryParse(result, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value);

                result = gpHandlerObj.Ps3Interpreter.TransformRealValueToDisplayedValue(mnemo, value); 
            }

            return result;
        }

        /// <summary>
        /// Update GP model value from a valueAttribute (Using a real value)
        /// </summary>
        /// <param name="sMnemo"></param>
        /// <param name="value"></param>
        private bool UpdateParameterValueToGp(string sMnemo, long value)
        {
            return gpHandlerObj.Ps3Interpreter.SetParameterCurrentValue(sMnemo, value);
        }

        /// <summary>
        /// Handler for update model information.
        /// Two steps for update model details :
        /// - update the model Attribute : in normal mode updateGp = false;
        /// IU Handler modify preferably the Attribute Value.
        /// - in case of update of GP for topology (Ex : card replacement) updateGp = true;
        /// </summary>
        private void ParameterValueHasChanged(object sender, IAttribute attribute)
        {
            var systemDevice = gpHandlerObj.GetSystemDevice();


            // Disable IU handler management while topology changed
            if (!gpHandlerObj.IsModelLoadingInProgress
                && systemDevice != null
                && !systemDevice.IsLoadingTranslations)
            {

                    if (!gpAccessInProgress) // To reentrant issue
                    {
                        gpAccessInProgress = true;
                        try
                        {
                            if (ParametersHelper.GetRelatedParameterByAttribute(attribute) != null)
                            {
                                if (gpHandlerObj.DicoParamMnemoByAttribute.ContainsKey(attribute))
                                {
                                    var sMnemo = gpHandlerObj.DicoParamMnemoByAttribute[attribute];
                                    // GP MODEL UPDATE UPON UI CHANGES
                                    UpdateParameters(sMnemo, attribute, sender);
                                }
                            }
                        }
                        finally
                        {
                            gpAccessInProgress = false; // To reentrant issue
                        }
                    }

                    // During a topology change the edit is also copied into the saved custom
                    // configurations, whether or not it was pushed to the interpreter.
                    if (gpHandlerObj?.TopologyHandlerInstance?.IsModifyTopologyInProgress == true)
                    {
                        SetParameterInSavedConfiguration(attribute);
                    }
            }
        }

        private void UpdateParameters(string sMnemo, IAttribute attribute, object sender)
        {
            // Parameters unknown to the interpreter only get their modification flags recomputed;
            // nothing is written to the interpreter.
            if (!gpHandlerObj.Ps3Interpreter.ParameterMnemos.Contains(sMnemo))
            {
                var parameter = gpHandlerObj.GetCurrentConfiguration().GetParameter(sMnemo);
                gpHandlerObj.ParamValueAttributeHandler.UpdateValueAttributes(parameter);
                gpAccessInProgress = false; // To reentrant issue
                return;
            }

            var value = GetValueFromModel(sMnemo, attribute);

            // When the interpreter refuses the value, the parameter is refreshed from the
            // interpreter so the UI shows the value it actually holds.
            if (UpdateParameterValueToGp(sMnemo, value))
            {
                var parameter = gpHandlerObj.DicoParamByMnemo[sMnemo];

                gpHandlerObj.ParamValueAttributeHandler.UpdateValueAttributes(parameter);

                // modification du modèle via gpconsistency =>Refresh parameters and parameters visibilities impacted
                if (gpHandlerObj.GpConsistencyHandler.IsGpConsistencyEnable)
                {
                    // Consistency rules may have changed other parameters and their visibility, so
                    // these are pulled back into the model.
                    ParameterMnemoToUpdate(sender);
                }
            }
            else
            {
                gpHandlerObj.ParamHandler.UpdateParameter(sender, sMnemo);
            }
        }

        /// <summary>
        /// Method to update the list of modified parameters either through GpConsistency modifications 
        /// or through Configuration change.
        /// </summary>
        /// <param name="sender"></param>
        private void ParameterMnemoToUpdate(object sender)
        {
            var paramMnemo = gpHandlerObj.Ps3Interpreter.GetParametersThatHaveBeenModified();
            gpHandlerObj.ParamHandler.UpdateParameters(sender, paramMnemo);

            var paramMnemoVisibility = gpHandlerObj.Ps3Interpreter.GetParametersVisibilityThatHaveBeenModified();
            gpHandlerObj.ParamVisibilityHandler.UpdateParametersVisibility(sender, paramMnemoVisibility);
        }

        /// <summary>
        /// Update a parameter value in the model.
        /// </summary>
        /// <param name="valueAttribute"></param>
        /// <param name="currentValue"></param>
        private bool UpdateModelValue(IAttribute valueAttribute, long currentValue)
        {
            // True only when the attribute exists and ChangeFrom reports a change.
            return valueAttribute != null && valueAttribute.ChangeFrom(this, currentValue, true);
        }

        /// <summary>
        /// Set a parameter for a Configuration Saved (Saved, custom1, custom2, custom3).
        /// </summary>
        private void SetParameterInSavedConfiguration(IAttribute attribute)
        {
            var cusConf1Value = "CusConf1Value";
            var cusConf2Value = "CusConf2Value";
            var cusConf3Value = "CusConf3Value";

            var driveFunctionsUtility = new DriveFunctionsUtility();
            var deviceBrick = gpHandlerObj.GetDtmDeviceBrick();
            if (deviceBrick != null && driveFunctionsUtility != null)
            {
                // Each custom configuration is written only when the device state reports that it
                // exists.
                var isCustomConf1Exists = driveFunctionsUtility.ReadDeviceStateParamOffline(deviceBrick, cusConf1Value);
                var isCustomConf2Exists = driveFunctionsUtility.ReadDeviceStateParamOffline(deviceBrick, cusConf2Value);
                var isCustomConf3Exists = driveFunctionsUtility.ReadDeviceStateParamOffline(deviceBrick, cusConf3Value);

                var curParameter = ParametersHelper.GetRelatedParameterByAttribute(attribute);

                // curParameter is dereferenced here without a null check, so an attribute with no
                // related parameter ends in an exception.
                var curParaAtrribute = gpHandlerObj?.GetCurrentConfiguration()
                    ?.GetParameter(curParameter.Id)
                    ?.GetAttribute("Value");

                var curParaAtrributeValue = curParameter?.GetAttribute("Value")?.AsString();

                if (curParaAtrribute != null
                    && curParaAtrribute.Parent is BaseDeviceParameter paramTypeAttribute)
                {
                    SetAttributeValue(isCustomConf1Exists, isCustomConf2Exists, isCustomConf3Exists,
                        paramTypeAttribute, cusConf1Value, cusConf2Value,
                        cusConf3Value, curParaAtrributeValue);
                }
            }
        }

        /// <summary>
        /// Add a Attribute to a Device parameter
        /// </summary>
        /// <param name="isCustomConf1Exists"></param>
        /// <param name="isCustomConf2Exists"></param>
        /// <param name="isCustomConf3Exists"></param>
        /// <param name="paramTypeAttribute"></param>
        /// <param name="cusConf1Value"></param>
        /// <param name="cusConf2Value"></param>
        /// <param name="cusConf3Value"></param>
        /// <param name="newVal"></param>
        private void SetAttributeValue(bool isCustomConf1Exists, bool isCustomConf2Exists, bool isCustomConf3Exists
            , BaseDeviceParameter paramTypeAttribute, string cusConf1Value, string cusConf2Value
            , string cusConf3Value, string newVal)
        {
            if (isCustomConf1Exists)
            {
                paramTypeAttribute.SetAttributeValue(cusConf1Value, newVal, true);
            }

            if (isCustomConf2Exists)
            {
                paramTypeAttribute.SetAttributeValue(cusConf2Value, newVal, true);
            }

            if (isCustomConf3Exists)
            {
                paramTypeAttribute.SetAttributeValue(cusConf3Value, newVal, true);
            }
        }

        private string GetParameterId(DeviceParameter deviceParameter)
        {
            var id = deviceParameter.Id;
            if (deviceParameter.HasLinkedAttributes())
            {
                id = deviceParameter.Mnemo;
            }

            return id;
        }
        #endregion
    }
}
