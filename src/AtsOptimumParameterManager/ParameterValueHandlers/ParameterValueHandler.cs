using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AtsOptimumDtmModel;
using AtsOptimumInterpreter;
using CommonDtmShared;
using CommonParameterTemplates;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Descriptors.DataTypes.Enums;
using ParametersManager.Descriptors.DataTypes.Mixed;
using ParametersManager.Tools;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Attributes.Mixed;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Parameters;
using AtsOptimumParameterManager.OperationHandlers;
using AtsOptimumParameterManager.Utilities.Logger;
using ParameterType = AtsOptimumDtmModel.AtlasParameter.EnumType;

namespace AtsOptimumParameterManager.ParameterValueHandlers
{
    /// <summary>
    /// Class to handle all supported parameter value events.
    /// </summary>
    public class ParameterValueHandler
    {
        #region Private Members

        /// <summary>
        /// Flag to check the access status of GP.
        /// Will be set to true if waiting for the response from GP
        /// and will be false once receives response.
        /// </summary>
        private bool gpAccessInProgress = false;

        /// <summary>
        /// Common lock Object for current and default values from model.
        /// </summary>
        private readonly object accessLock = new object();

        /// <summary>
        /// GpHandler Object.
        /// </summary>
        private readonly GpHandler gpHandlerObj = null;

        /// <summary>
        /// Identifier to get DisplayedValue attr from specified parameter.
        /// </summary>
        private const string DisplayedValue = "DisplayedValue";

        /// <summary>
        /// Identifier to get DisplayedMinValue attr from specified parameter.
        /// </summary>
        private const string DisplayedMinValue = "DisplayedMinValue";

        /// <summary>
        /// Identifier to get DisplayedMaxValue attr from specified parameter.
        /// </summary>
        private const string DisplayedMaxValue = "DisplayedMaxValue";

        /// <summary>
        /// Identifier to get DisplayedFactoryValue attr from specified parameter.
        /// </summary>
        private const string DisplayedFactoryValue = "DisplayedFactoryValue";

        #endregion Private Members

        #region Public Methods

        /// <summary>
        /// Constructor of ParameterValueHandler class
        /// </summary>
        /// <param name="gpHandler">GpHandler Instance</param>
        public ParameterValueHandler(GpHandler gpHandler)
        {
            // A null handler is rejected here because most methods dereference gpHandlerObj
            // without a check.
            if (gpHandler == null)
            {
                throw new NullReferenceException("GpHandler object can not be null.");
            }
            else
            {
                this.gpHandlerObj = gpHandler;
            }
        }

        /// <summary>
        /// Method to initialize real and factory values of a specific parameter.
        /// *Available only for visible and editable parameter*
        /// </summary>
        /// <param name="deviceParameter">Device Parameter whose CV and FS values needs to be intialized.</param>
        /// <param name="currentValue">Current value from GP.</param>
        /// <returns>True if initialized successfully, false otherwise.</returns>
        internal bool InitializeParameterValues(DeviceParameter deviceParameter, long currentValue)
        {
            try
            {
                IExtendedAttribute valueAttribute = deviceParameter.GetAttribute("Value");
                if (valueAttribute != null)
                {
                    // Add the attribute and the parameter mnemonic into dictionary if it does not exists.
                    if (!this.gpHandlerObj.DicoParamMnemoByAttribute.ContainsKey(valueAttribute))
                    {
                        // This map lets the ValueChanged handler find the engine mnemonic from the
                        // attribute that raised the event; the first mnemonic registered for an
                        // attribute is kept.
                        this.gpHandlerObj.DicoParamMnemoByAttribute.Add(valueAttribute, deviceParameter.Mnemo);
                    }

                    // Attach event to update model once there is a change in value from PM side (by user).
                    valueAttribute.ValueChanged += new IAttributeValueChangedHandler(ParameterValueHasChanged);
                    // The handler is attached before the initial value is written, so this write
                    // raises ParameterValueHasChanged; it is only ignored if model loading is
                    // flagged as in progress at that time.
                    this.UpdateModelValue(valueAttribute, currentValue);

                    // Case of DeviceParameter object
                    this.gpHandlerObj.ParamDisplayValueHandler.UpdateDisplayValue(deviceParameter);
                    this.gpHandlerObj.ParamDisplayValueHandler.UpdateFactoryValue(deviceParameter);
                    // Minimum and maximum are updated under the same lock that GetCurrentValue and
                    // GetFactoryValue take, so these reads do not interleave with engine value
                    // reads.
                    lock (accessLock)
                    {
                        this.gpHandlerObj.ParamMinimumValueHandler.UpdateValue(deviceParameter);
                        this.gpHandlerObj.ParamMaximumValueHandler.UpdateValue(deviceParameter);
                    }
                }
            }
            catch (Exception ex)
            {
                GpHMILogger.LogError($"Error in InitializeParameterValues() method : {ex.Message}");
            }
            // Always returns true, even when the value attribute is missing or an exception was
            // logged.
            return true;
        }

        /// <summary>
        /// GetEnumIdsAndPossibleValues Method
        /// </summary>
        /// <param name="attribute">IAttribute</param>
        /// <returns>Dictionary type of possible values/ids</returns>
        public Dictionary<string, int> GetEnumIdsAndPossibleValues(IAttribute attribute)
        {
            Dictionary<string, int> paramPossibleValues = null;
            try
            {
                // Only enum attributes whose grandparent is a configuration and that were
                // registered by InitializeParameterValues get possible values; every other case
                // returns null.
                if (attribute is IEnumerableAttribute && attribute.Parent.Parent is IConfiguration)
                {
                    if (gpHandlerObj != null && gpHandlerObj.DicoParamMnemoByAttribute.ContainsKey(attribute))
                    {
                        IAtlasInterpreter dtmInterpreter = gpHandlerObj?.Ps3Interpreter;

                        // Get the parameter mnemonic
                        string mnemo = gpHandlerObj?.DicoParamMnemoByAttribute[attribute];
                        // Retrieve the new possible values
                        if (!string.IsNullOrEmpty(mnemo) && dtmInterpreter.ParameterMnemos.Contains(mnemo))
                        {
                            paramPossibleValues = dtmInterpreter.GetParameterPossibleValues(mnemo);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GpHMILogger.LogError($"Error in GetEnumIdsAndPossibleValues() method : {ex.Message}");
            }
            return paramPossibleValues;
        }

        /// <summary>
        /// UpdateValueToGp Method
        /// </summary>
        /// <param name="parameter">Parameter</param>
        public void UpdateValueToGp(IParameter parameter)
        {
            try
            {
                IExtendedAttribute valueAttribute = parameter.GetAttribute("Value");
                string mnemo = parameter.GetAttribute("Mnemo").AsString();
                if (valueAttribute != null)
                {
                    // The attribute value is converted to the engine's numeric form; an
                    // unconvertible value becomes 0 and is not sent.
                    long value = this.GetValueFromModel(mnemo, valueAttribute);

                    // Update the value back to GP.
                    if (long.TryParse(valueAttribute.AsObject()?.ToString(), out long rawValue) && rawValue == value)
                    {
                        this.UpdateParameterValueToGp(mnemo, value);
                    }

                    // Update all dependent attributes
                    this.gpHandlerObj.ParamValueAttributeHandler.UpdateValueAttributes(parameter);
                }
            }
            catch (Exception ex)
            {
                GpHMILogger.LogError($"Error in UpdateValueToGp() method : {ex.Message}");
            }
        }

        /// <summary>
        /// Method to get raw value of the specified parameter value based on the specified criteria.
        /// </summary>
        /// <param name="deviceParameter">Device Parameter.</param>
        /// <param name="attributeId">Attribute Id.</param>
        /// <returns>Raw value.</returns>
        public string GetRawValueOfAttribute(ICustomParameter deviceParameter, string attributeId)
        {
            // Returns an empty string for an unknown parameter or an unhandled attributeId, while
            // GetEditModeValueOfAttribute returns null in those cases.
            string result = string.Empty;
            try
            {
                string paramMnemo = deviceParameter.Id;
                if (deviceParameter is DeviceParameter device)
                {
                    paramMnemo = this.GetParameterId(device);
                }

                AtlasParameter atlasParameter = this.gpHandlerObj.Ps3Interpreter.GetParameterInfo(paramMnemo);
                if (atlasParameter != null)
                {
                    // Get the value from GP/DTM
                    switch (attributeId)
                    {
                        case DisplayedValue:
                            result = atlasParameter.CurrentValue.ToString(CultureInfo.InvariantCulture);
                            break;
                        case DisplayedFactoryValue:
                            result = atlasParameter.DefaultValue.ToString(CultureInfo.InvariantCulture);
                            break;
                        case DisplayedMaxValue:
                            result = this.gpHandlerObj.ParamMaximumValueHandler.GetRawValue(deviceParameter);
                            break;
                        case DisplayedMinValue:
                            result = this.gpHandlerObj.ParamMinimumValueHandler.GetRawValue(deviceParameter);
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                GpHMILogger.LogError($"Error in GetRawValueOfAttribute() method : {ex.Message}");
            }
            return result;
        }

        /// <summary>
        /// Method to get edit mode value of the specified parameter.
        /// </summary>
        /// <param name="deviceParameter">Device Parameter.</param>
        /// <param name="attributeId">Attribute Id.</param>
        /// <returns>Edit mode value.</returns>
        public string GetEditModeValueOfAttribute(ICustomParameter deviceParameter, string attributeId)
        {
            string result = null;
            try
            {
                if (deviceParameter is DeviceParameter device)
                {
                    IExtendedAttribute valueAttribute;
                    switch (attributeId)
                    {
                        case DisplayedValue:
                            result = this.gpHandlerObj.ParamDisplayValueHandler.GetCurrentValue(device);
                            break;
                        case DisplayedMaxValue:
                            result = this.gpHandlerObj.ParamMaximumValueHandler.GetDisplayValue(device);
                            break;
                        case DisplayedMinValue:
                            result = this.gpHandlerObj.ParamMinimumValueHandler.GetDisplayValue(device);
                            break;
                        case DisplayedFactoryValue:
                            result = this.gpHandlerObj.ParamDisplayValueHandler.GetFactoryValue(device);
                            break;
                        // Pure enum attributes already carry their display text; mixed types and
                        // all others go through the interpreter using the numeric real value.
                        case "Value":
                            valueAttribute = deviceParameter.GetAttribute(attributeId);
                            if ((valueAttribute != null) &&
                                !(valueAttribute is AbstractMixedAttribute) &&
                                (valueAttribute is IEnumerableAttribute))
                            {
                                // Get the displayed value of enum type.
                                result = (valueAttribute as IAttribute).AsDisplayedValue();
                            }
                            else
                            {
                                // For other value attribute type, let's get the displayed value from interpreter.
                                string mnemo = this.GetParameterId(device);
                                result = valueAttribute?.AsObject().ToString();
                                // A value that does not parse as an integer is converted as 0.
                                long.TryParse(result, NumberStyles.Integer, CultureInfo.InvariantCulture, out long value);
                                result = this.gpHandlerObj.Ps3Interpreter.TransformRealValueToDisplayedValue(mnemo, value);
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                GpHMILogger.LogError($"Error in GetEditModeValueOfAttribute() method : {ex.Message}");
            }
            return result;
        }

        /// <summary>
        /// Method to get Current value of a parameter.
        /// </summary>
        /// <param name="parameterId">Parameter Id</param>
        /// <returns>Current value</returns>
        public long GetCurrentValue(string parameterId)
        {
            long currentValue = 0;
            try
            {
                lock (accessLock)
                {
                    // Get the current value
                    AtlasParameter atlasParameter = this.gpHandlerObj.Ps3Interpreter.GetParameterInfo(parameterId);
                    if (atlasParameter != null)
                    {
                        // For signed parameters the stored value is truncated to its low 32 bits
                        // and sign-extended, e.g. 4294967295 becomes -1.
                        currentValue = this.gpHandlerObj.Ps3Interpreter.IsParameterSigned(parameterId) ?
                                            unchecked((int)atlasParameter.CurrentValue) : atlasParameter.CurrentValue;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors return 0, which callers cannot tell apart from a real zero value.
                GpHMILogger.LogError($"Error in GetCurrentValue() method : {ex.Message}");
            }
            return currentValue;
        }

        /// <summary>
        /// Method to get factory value of a parameter.
        /// </summary>
        /// <param name="parameterId">Parameter Id</param>
        /// <returns>Factory Value.</returns>
        public long GetFactoryValue(string parameterId)
        {
            long factoryValue = 0;
            try
            {
                lock (accessLock)
                {
                    // Get the factory value
                    AtlasParameter atlasParameter = this.gpHandlerObj.Ps3Interpreter.GetParameterInfo(parameterId);
                    if (atlasParameter != null)
                    {
                        // Same 32-bit sign handling as GetCurrentValue, but keyed by the engine's
                        // Mnemo rather than the passed id.
                        factoryValue = (this.gpHandlerObj.Ps3Interpreter.IsParameterSigned(atlasParameter.Mnemo)) ?
                                       unchecked((int)(atlasParameter.DefaultValue)) : (atlasParameter.DefaultValue);
                    }
                }
            }
            catch (Exception ex)
            {
                GpHMILogger.LogError($"Error in GetFactoryValue() method : {ex.Message}");
            }
            return factoryValue;
        }

        /// <summary>
        /// Method to update model value if any.
        /// </summary>
        /// <param name="deviceParameter">Parameter whose current and default value needs to be updated.</param>
        public void UpdateModelValue(DeviceParameter deviceParameter)
        {
            try
            {
                // Get parameter Id
                string paramMnemo = this.GetParameterId(deviceParameter);
                // Skip handling for "VGP" parameter.
                if (paramMnemo != "VGP")
                {
                    // Get Current Value
                    long currentValue = this.GetCurrentValue(paramMnemo);
                    // Update Value Attribute
                    IExtendedAttribute valueAttribute = deviceParameter.GetAttribute("Value");
                    if (valueAttribute != null)
                    {
                        // Dependent modified flags are refreshed only when ChangeFrom reports a
                        // change; the display value is refreshed in every case.
                        if (this.UpdateModelValue(valueAttribute, currentValue))
                        {
                            this.gpHandlerObj.ParamValueAttributeHandler.UpdateValueAttributes(deviceParameter);
                        }
                        // Update the display value attribute
                        this.gpHandlerObj.ParamDisplayValueHandler.UpdateDisplayValue(deviceParameter);
                    }
                }
            }
            catch (Exception ex)
            {
                GpHMILogger.LogError($"Error in UpdateModelValue() method : {ex.Message}");
            }
        }

        /// <summary>
        /// Method to get the corresponding value from the model.
        /// </summary>
        /// <param name="sMnemo">Mnemonics.</param>
        /// <param name="attribute">Attribute.</param>
        /// <returns>Value from model.</returns>
        public long GetValueFromModel(string sMnemo, IAttribute attribute)
        {
            // Only Integer and Boolean always take the attribute value; enum and string types need
            // an enum or mixed data type, otherwise result stays a plain object that never parses,
            // giving 0.
            ParameterType paramType = this.gpHandlerObj.Ps3Interpreter.GetParameterType(sMnemo);
            object result = new object();
            switch (paramType)
            {
                case ParameterType.Integer:
                case ParameterType.Boolean:
                    result = attribute.AsObject();
                    break;
                case ParameterType.Enum32:
                case ParameterType.Enum:
                case ParameterType.String:
                    if (attribute.DataType is AbstractEnumType || attribute.DataType is AbstractMixedType)
                    {
                        result = attribute.AsObject();
                    }
                    break;
                case ParameterType.Unknown:
                default:
                    break;
            }

            // On parse failure the value is 0; the warning is logged only for mnemonics containing
            // a colon.
            if (!long.TryParse(result.ToString(), out long value))
            {
                if (sMnemo.Contains(":"))
                {

                    GpHMILogger.LogWarnning($"Unexpected value [{result}] decoded for parameter [{sMnemo}]");
                }
            }
            return value;
        }
        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// UpdateParameterValueToGp method.
        /// </summary>
        /// <param name="sMnemo">Parameter mnemonic.</param>
        /// <param name="value">Parameter value</param>
        private bool UpdateParameterValueToGp(string sMnemo, long value)
        {
            // Set the value for specific parameter
            return this.gpHandlerObj.Ps3Interpreter.SetParameterCurrentValue(sMnemo, value);
        }

        /// <summary>
        /// Method invoked when CV attribute has been changed.
        /// </summary>
        /// <param name="sender">Who called this ParameterValueHasChanged.</param>
        /// <param name="attribute">Value attribute which is being changed.</param>
        private void ParameterValueHasChanged(object sender, IAttribute attribute)
        {
            // This handler serves both user edits and model writes made by this class, so it
            // filters on loading state and on a re-entrancy flag.
            if (this.gpHandlerObj != null)
            {
                ISystemDevice systemDevice = this.gpHandlerObj.GetSystemDevice() as ISystemDevice;
                if (!this.gpHandlerObj.IsModelLoadingInProgress &&
                    systemDevice != null &&
                    !systemDevice.IsLoadingTranslations)
                {
                    // Blocks re-entry while this handler is writing to the engine, since the
                    // updates below may change attributes and raise this event again.
                    if (this.gpAccessInProgress == false)
                    {
                        this.gpAccessInProgress = true;
                        try
                        {

                            var relatedAttribute = ParametersHelper.GetRelatedParameterByAttribute(attribute);
                            if (relatedAttribute != null && this.gpHandlerObj.DicoParamMnemoByAttribute.ContainsKey(attribute))
                            {
                                // Get the parameter mnemonic
                                string sMnemo = this.gpHandlerObj.DicoParamMnemoByAttribute[attribute];
                                // #97003 Determine weather currentMnemo is in latest paramModel list
                                var isCurrentParaExisted = this.gpHandlerObj.Ps3Interpreter.ParameterMnemos.Contains(sMnemo);
                                // When the mnemonic is no longer known to the engine, nothing is
                                // written and only the modified flags are refreshed.
                                if (!isCurrentParaExisted)
                                {
                                    // Get Related Device Parameter and Check
                                    var deviceParameter =
                                        this.gpHandlerObj.GetCurrentConfiguration().GetParameter(sMnemo);
                                    // Update ModfiedCV/FS value attributes for specified parameter.
                                    this.gpHandlerObj.ParamValueAttributeHandler.UpdateValueAttributes(deviceParameter);
                                }
                                else
                                {
                                    // Retrieve the new value
                                    long value = this.GetValueFromModel(sMnemo, attribute);
                                    // The engine may refuse the value; in that case the parameter is
                                    // reread from the engine so the screen shows the accepted value
                                    // and its error.
                                    bool retVal = this.UpdateParameterValueToGp(sMnemo, value);
                                    if (retVal)
                                    {
                                        // Get Related Device Parameter and Check
                                        IParameter deviceParameter =
                                            this.gpHandlerObj.DicoParamByMnemo[sMnemo];

                                        // Update ModfiedCV/FS value attributes for specified parameter.
                                        this.gpHandlerObj.ParamValueAttributeHandler.UpdateValueAttributes(deviceParameter);

                                        // #107257: GP consistency handling
                                        if (this.gpHandlerObj.GpConsistencyHandler.IsGpConsistencyEnable)
                                        {
                                            // Update related parameters on HMI
                                            List<string> relatedParameters = this.gpHandlerObj.Ps3Interpreter.GetParametersThatHaveBeenModified();
                                            // With consistency enabled, values and visibilities that
                                            // the engine changed as side effects of this write are
                                            // pulled back into the screen.
                                            this.gpHandlerObj.ParamHandler.UpdateParameters(sender, relatedParameters);
                                            // Update related visibilities of parameters on HMI
                                            List<string> listParamsHmiIdToUpdate = this.gpHandlerObj.Ps3Interpreter.GetParametersVisibilityThatHaveBeenModified();
                                            this.gpHandlerObj.ParamVisibilityHandler.UpdateParametersVisibility(sender, listParamsHmiIdToUpdate);
                                        }
                                    }
                                    else
                                    {
                                        // #93562: GP did not accept the new value. Update back the parameter value on HMI to show the proper error message.
                                        this.gpHandlerObj.ParamHandler.UpdateParameter(sender, sMnemo);
                                    }
                                }
                            }
                        }
                        finally
                        {
                            // Reset on every path out of the guarded block.
                            this.gpAccessInProgress = false;
                        }
                    }

                    // Topology Handling
                    if (this.gpHandlerObj.TopologyHandlerInstance?.IsModifyTopologyInProgress ?? false)
                    {
                        // Topology has been modified, Set Expert-mode value in "Saved Configuration" through DTM
                        this.SetParameterInSavedConfiguration(attribute);
                    }
                }
            }
        }

        /// <summary>
        /// Method to update CV and FS in the model if any.
        /// </summary>
        /// <param name="valueAttribute">Value attribute to update.</param>
        /// <param name="currentValue">Current value from GP.</param>
        /// <returns>True if updated, false otherwise.</returns>
        private bool UpdateModelValue(IAttribute valueAttribute, long currentValue)
        {
            // Update the attribute value if any.
            return valueAttribute?.ChangeFrom(this, currentValue, forceNotification: true) ?? false;
        }

        /// <summary>
        /// Method to set the parameter in "Saved Configuration".
        /// </summary>
        /// <param name="attribute">Variation of the parameter</param>
        private void SetParameterInSavedConfiguration(IAttribute attribute)
        {
            // Only while a topology change is in progress is the edited value copied into every
            // customer configuration slot the device reports as active.
            DriveFunctionsUtility driveFunctionsUtility = new DriveFunctionsUtility();
            if (this.gpHandlerObj != null)
            {
                IDeviceBrick dtmDeviceBrick = this.gpHandlerObj.GetDtmDeviceBrick();
                if (dtmDeviceBrick != null && driveFunctionsUtility != null)
                {
                    string cf1ValueAtb = "CusConf1Value";
                    string cf2ValueAtb = "CusConf2Value";
                    string cf3ValueAtb = "CusConf3Value";

                    bool cf1 = driveFunctionsUtility.ReadDeviceStateParamOffline(dtmDeviceBrick, cf1ValueAtb);
                    bool cf2 = driveFunctionsUtility.ReadDeviceStateParamOffline(dtmDeviceBrick, cf2ValueAtb);
                    bool cf3 = driveFunctionsUtility.ReadDeviceStateParamOffline(dtmDeviceBrick, cf3ValueAtb);

                    IParameter currentParameter = ParametersHelper.GetRelatedParameterByAttribute(attribute);
                    // currentParameter.Id is dereferenced before the null-conditional below, so an
                    // attribute with no related parameter throws here.
                    IExtendedAttribute configurationValueAtb = this.gpHandlerObj.GetCurrentConfiguration()?.GetParameter(currentParameter.Id)?.GetAttribute("Value");
                    IExtendedAttribute currentValueAtb = currentParameter?.GetAttribute("Value");

                    // Every active slot receives the same text form of the current value.
                    string currentValueAsString = currentValueAtb?.AsString();

                    if (configurationValueAtb != null)
                    {
                        CommonParameterTemplates.BaseDeviceParameter baseCurrentParameter =
                            configurationValueAtb.Parent as CommonParameterTemplates.BaseDeviceParameter;
                        if (baseCurrentParameter != null)
                        {
                            if (cf1)
                            {
                                // Modify Functions CF1 should remember the modification of mode
                                baseCurrentParameter.SetAttributeValue(cf1ValueAtb, currentValueAsString);
                            }

                            if (cf2)
                            {
                                baseCurrentParameter.SetAttributeValue(cf2ValueAtb, currentValueAsString);
                            }

                            if (cf3)
                            {
                                baseCurrentParameter.SetAttributeValue(cf3ValueAtb, currentValueAsString);
                            }
                        }
                    }
                }
            }
        }

        ///<summary>
        /// Get Parameter Id.
        /// </summary>
        /// <param name="deviceParameter">DeviceParameter</param>
        /// <returns>Parameter Id</returns>
        private string GetParameterId(DeviceParameter deviceParameter)
        {
            // Linked-attribute parameters are addressed in the engine by Mnemo, all others by Id.
            string paramId = deviceParameter.Id;
            if (deviceParameter.HasLinkedAttributes())
            {
                paramId = deviceParameter.Mnemo;
            }
            return paramId;
        }
        #endregion Private Methods
    }
}
