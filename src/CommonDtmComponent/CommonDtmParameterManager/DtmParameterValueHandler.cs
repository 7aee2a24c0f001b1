/*
 * Moves parameter values between the parameter model's attributes and the DTM interpreter that
 * holds the GP values. Reads go from the interpreter to the model: InitializeParameterValues
 * records each Value attribute's mnemo in DicoParamMnemoByAttribute, subscribes
 * ParameterValueHasChanged and pushes the starting value, and UpdateModelValue later pulls a GP
 * value back into the attribute. Writes go the other way: an edit raises ValueChanged, and
 * ParameterValueHasChanged converts the attribute to a long, sets it in the interpreter, then
 * refreshes the dependent attributes, parameters and visibility. ReleaseHandler detaches the
 * subscriptions made during initialization, so it belongs after them. Most public methods swallow
 * exceptions and return a default of 0, null or empty.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CommonDtmInterfaces;
using CommonParameterTemplates;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Descriptors.DataTypes.Enums;
using ParametersManager.Descriptors.DataTypes.Mixed;
using ParametersManager.Tools;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Attributes.Mixed;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;

namespace CommonDtmComponent.CommonDtmParameterManager
{
    public class DtmParameterValueHandler : IDtmParameterValueHandler
    {
        /// <summary>
        /// Single access point to every collaborator used here: the DTM interpreter, the display,
        /// min, max and value-attribute handlers, the parameter and visibility handlers, and the
        /// current configuration.
        /// </summary>
        private readonly IBaseHandlerManager _baseHandlerManager;
        /// <summary>
        /// Attribute ids matched in GetEditModeValueOfAttribute and GetRawValueOfAttribute.
        /// </summary>
        private const string DisplayedValue = "DisplayedValue";
        private const string DisplayedMinValue = "DisplayedMinValue";
        private const string DisplayedMaxValue = "DisplayedMaxValue";
        private const string DisplayedFactoryValue = "DisplayedFactoryValue";
        /// <summary>
        /// Serializes the interpreter reads in GetCurrentValue and GetFactoryValue and the min/max
        /// refresh in InitializeParameterValues against each other.
        /// </summary>
        private readonly object accessLock = new object();
        /// <summary>
        /// Keyed by attribute instance, so the same mnemo can be recorded under several attributes.
        /// It is filled only by InitializeParameterValues and is never cleared here.
        /// </summary>
        private Dictionary<IAttribute, string> _dicoParamMnemoByAttribute;


        /// <summary>
        /// Re-entrancy flag for ParameterValueHasChanged. While one GP write and its follow-up
        /// refreshes run, a nested ValueChanged notification skips the write block instead of
        /// starting another one.
        /// </summary>
        private bool gpAccessInProgress = false;

        public DtmParameterValueHandler(IBaseHandlerManager baseHandlerManager)
        {
            _baseHandlerManager = baseHandlerManager;
        }

        /// <summary>
        /// Dictionary that gives the parameter mnemo from the associated value attribute
        /// </summary>
        public Dictionary<IAttribute, string> DicoParamMnemoByAttribute
        {
            get
            {
                // Created on first access, so callers never receive null.
                if (_dicoParamMnemoByAttribute == null)
                {
                    _dicoParamMnemoByAttribute = new Dictionary<IAttribute, string>();
                }
                return _dicoParamMnemoByAttribute;
            }
        }
        /// <summary>
        /// Returns 0 when the interpreter has no parameter for this id or when any call throws.
        /// </summary>
        public long GetCurrentValue(string parameterId)
        {
            long dtmCurrentValue = 0;
            try
            {
                //accessLock required to be thread safe
                lock (accessLock)
                {
                    var dtmParameter = _baseHandlerManager.DtmInterpreter.GetParameterInfo(parameterId);
                    // For signed parameters, the cast to int keeps the low 32 bits read as signed,
                    // so a stored 4294967295 comes back as -1. Unsigned parameters are returned
                    // unchanged. The signedness lookup uses parameterId, the same key as the info
                    // lookup.
                    if (dtmParameter != null)
                        dtmCurrentValue = _baseHandlerManager.DtmInterpreter.IsParameterSigned(parameterId) ? (int)dtmParameter.CurrentValue : dtmParameter.CurrentValue;
                }
            }
            catch (Exception e)
            {
                // Hide Exception
            }
            return dtmCurrentValue;
        }
        /// <summary>
        /// Returns the edit-mode text for one of the four Displayed ids or for the Value attribute.
        /// Any other id, a parameter that is not a DeviceParameter, or an exception yields null.
        /// </summary>
        public string GetEditModeValueOfAttribute(ICustomParameter deviceParameter, string attributeId)
        {
            string sValue = null;
            try
            {
                DeviceParameter dtmDeviceParameter = deviceParameter as DeviceParameter;
                if (dtmDeviceParameter != null)
                {
                    switch (attributeId)
                    {
                        //Defined at SystemDeviceConstants (in SysDev Layer)--I avoid the reference.
                        case DisplayedValue:
                            sValue = _baseHandlerManager.DtmParameterDisplayValueHandler.GetCurrentValue(dtmDeviceParameter);
                            break;
                        case DisplayedMaxValue:
                            sValue = _baseHandlerManager.DtmParameterMaxValueHandler.GetDisplayValue(dtmDeviceParameter);
                            break;
                        case DisplayedMinValue:
                            sValue = _baseHandlerManager.DtmParameterMinValueHandler.GetDisplayValue(dtmDeviceParameter);
                            break;
                        case DisplayedFactoryValue:
                            sValue = _baseHandlerManager.DtmParameterDisplayValueHandler.GetFactoryValue(dtmDeviceParameter);
                            break;
                        // Enumerated, non-mixed Value attributes already carry display text. All
                        // others go through the interpreter's numeric conversion below.
                        case ModuleConstants.ValueAttribute:
                            var attribute = deviceParameter.GetAttribute(attributeId);
                            if (attribute != null && !(attribute is AbstractMixedAttribute) && attribute is IEnumerableAttribute)
                            {
                                sValue = attribute.AsDisplayedValue();
                            }
                            else
                            {
                                long dtmValue;
                                // Parameters with linked attributes are looked up by mnemo (see
                                // GetParameterId).
                                string dtmParameterId = GetParameterId(dtmDeviceParameter);
                                sValue = attribute != null ? attribute.AsObject().ToString() : null;
                                // A null or non-integer value leaves dtmValue at 0. For example, a
                                // stored "150" is converted as 150, while an empty value is
                                // converted as 0.
                                Int64.TryParse(sValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out dtmValue);
                                sValue = _baseHandlerManager.DtmInterpreter.TransformRealValueToDisplayedValue(dtmParameterId, dtmValue);
                            }
                            break;
                        default:
                            break;

                    }                    
                }
            }
            catch(Exception e)
            {  
               // Hide Exception
            }
            return sValue;
        }
        /// <summary>
        /// Returns null unless four conditions hold: the attribute is enumerable, its Parent.Parent
        /// is an IConfiguration, it has a non-empty mnemo recorded by InitializeParameterValues,
        /// and the interpreter knows that mnemo. The map then comes straight from
        /// GetParameterPossibleValues.
        /// </summary>
        public Dictionary<string, int> GetEnumIdsAndPossibleValues(IAttribute attribute)
        {
            Dictionary<string, int> possibleValues = null;
            try
            {
                var enumAttribute = attribute as IEnumerableAttribute;
                if (enumAttribute != null && attribute.Parent.Parent is IConfiguration)
                {
                    if (DicoParamMnemoByAttribute.ContainsKey(attribute))
                    {
                        var dtmInterpreter = _baseHandlerManager.DtmInterpreter;
                        var sMnemo = DicoParamMnemoByAttribute[attribute];
                        if (!string.IsNullOrEmpty(sMnemo) && dtmInterpreter.ParameterMnemos.Contains(sMnemo))
                        {
                            possibleValues = dtmInterpreter.GetParameterPossibleValues(sMnemo);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Hide Exception
            }
            return possibleValues;
        }
        /// <summary>
        /// Mirrors GetCurrentValue for DefaultValue, including the 32-bit signed cast, but the
        /// signedness check uses the parameter's Mnemo rather than the id passed in. Returns 0 for
        /// an unknown id or on an exception.
        /// </summary>
        public long GetFactoryValue(string parameterId)
        {
            long dtmDefaultValue = 0;
            try
            {
                //accessLock required to be thread safe
                lock (accessLock)
                {
                    var dtmParameter = _baseHandlerManager.DtmInterpreter.GetParameterInfo(parameterId);
                    if (dtmParameter != null)
                    {
                        dtmDefaultValue = _baseHandlerManager.DtmInterpreter.IsParameterSigned(dtmParameter.Mnemo) ? (int)dtmParameter.DefaultValue : dtmParameter.DefaultValue;
                    }
                }
            }
            catch (Exception e)
            {
                // Hide Exception
            }
            return dtmDefaultValue;
        }
        /// <summary>
        /// Returns the unconverted value as invariant-culture text. An unknown parameter, an
        /// unhandled attribute id or an exception gives string.Empty.
        /// </summary>
        public string GetRawValueOfAttribute(ICustomParameter deviceParameter, string attributeId)
        {
            string sMin = string.Empty;
            try
            {
                string parameterId = deviceParameter.Id;
                DeviceParameter dtmDeviceParameter = deviceParameter as DeviceParameter;
                if (dtmDeviceParameter != null)
                {
                    // A DeviceParameter may resolve to its mnemo; other ICustomParameter kinds
                    // keep their Id.
                    parameterId = GetParameterId(dtmDeviceParameter);
                }
                DtmParameter dtmParameter = _baseHandlerManager.DtmInterpreter.GetParameterInfo(parameterId);
                if (dtmParameter != null)
                {
                    switch (attributeId)
                    {
                        case DisplayedValue:
                            sMin = dtmParameter.CurrentValue.ToString(CultureInfo.InvariantCulture);
                            break;
                        case DisplayedFactoryValue:
                            sMin = dtmParameter.DefaultValue.ToString(CultureInfo.InvariantCulture);
                            break;
                        // Max and min are delegated with the original parameter object, not the
                        // resolved id.
                        case DisplayedMaxValue:
                            sMin = _baseHandlerManager.DtmParameterMaxValueHandler.GetRawValue(deviceParameter);
                            break;
                        case DisplayedMinValue:
                            sMin = _baseHandlerManager.DtmParameterMinValueHandler.GetRawValue(deviceParameter);
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // Hide Exception
            }
            return sMin;
        }
        /// <summary>
        /// Converts the model's Value attribute into the long the interpreter stores. STANDARD
        /// kinds always take the attribute object, while APPLICATIVE, ENUM and OEM take it only for
        /// enum or mixed data types. Every other case leaves dValue as a plain object, whose text
        /// "System.Object" fails to parse and gives 0. For example, an attribute object of 42
        /// becomes "42" and then 42.
        /// </summary>
        public long GetValueFromModel(string sMnemo, IAttribute attribute)
        {
            var eType = _baseHandlerManager.DtmInterpreter.GetParameterType(sMnemo);
            object dValue = new object();
            switch (eType)
            {
                case DtmParameter.EnumType.STANDARD:
                case DtmParameter.EnumType.STANDARD_READ_ONLY:
                    dValue = attribute.AsObject();
                    break;
                case DtmParameter.EnumType.APPLICATIVE:
                case DtmParameter.EnumType.ENUM:
                case DtmParameter.EnumType.OEM:
                    if (attribute.DataType is AbstractEnumType || attribute.DataType is AbstractMixedType)
                    {
                        dValue = attribute.AsObject();
                    }
                    break;
                default:
                    break;
            }

            long longValue;
            // Parses with the current culture, and a failed parse gives 0. There is no try block
            // here, so exceptions from the interpreter call reach the caller.
            Int64.TryParse(dValue.ToString(), out longValue);
            return longValue;
        }

        public void InitializeHandler()
        {
        
        }

        /// <summary>
        /// Initialize parameter values on DTM Open or DTM configuration change.
        /// Method synchronize GP data with DTM model
        /// </summary>
        /// <param name="deviceParameter">Device parameter.</param>
        /// <param name="currentValue">Current value.</param>
        public bool InitializeParameterValues(DeviceParameter deviceParameter, long currentValue)
        {
            // Always returns true, even when the parameter has no extended Value attribute or a
            // step throws.
            try
            {
                var valueAttribute = deviceParameter.GetAttribute(ModuleConstants.ValueAttribute) as IExtendedAttribute;
                if (valueAttribute != null)
                {
                    // Records the mnemo once per attribute instance, so later calls keep the first
                    // mnemo.
                    if (!DicoParamMnemoByAttribute.ContainsKey(valueAttribute))
                    {
                        DicoParamMnemoByAttribute.Add(valueAttribute, deviceParameter.Mnemo);
                    }
                    // Routes edits of this attribute to ParameterValueHasChanged; ReleaseHandler
                    // detaches it.
                    valueAttribute.ValueChanged += ParameterValueHasChanged;

                    // The model value is set before the display, factory, min and max handlers
                    // refresh from the parameter.
                    UpdateModelValue(valueAttribute, currentValue);
                    _baseHandlerManager.DtmParameterDisplayValueHandler.UpdateValue(deviceParameter);
                    _baseHandlerManager.DtmParameterDisplayValueHandler.UpdateFactoryValue(deviceParameter);

                    //accessLock required to be thread safe
                    lock (accessLock)
                    {
                        _baseHandlerManager.DtmParameterMinValueHandler.UpdateValue(deviceParameter);
                        _baseHandlerManager.DtmParameterMaxValueHandler.UpdateValue(deviceParameter);
                    }
                }
            }
            catch (Exception e)
            {
                // Hide Exception
            }
            return true;
        }

        public void ReleaseHandler()
        {
            // Unsubscribes each attribute recorded by InitializeParameterValues. The dictionary
            // itself is kept, so its mnemos stay available afterwards.
            if (_dicoParamMnemoByAttribute != null)
            {
                foreach (var attribute in _dicoParamMnemoByAttribute.Keys)
                {
                    attribute.ValueChanged -= ParameterValueHasChanged;
                }
            }
        }

        /// <summary>
        /// Pulls the GP value into the model. Value attributes are refreshed only when the
        /// attribute reports a change, while the displayed value is refreshed every time.
        /// </summary>
        public void UpdateModelValue(DeviceParameter deviceParameter)
        {
            try
            {
                //GetCurrentValue read Gp value according to parameter id
                string parameterId = GetParameterId(deviceParameter);
                // Parameters whose resolved id equals "VGP" are skipped entirely.
                if (parameterId != "VGP")
                {
                    //Gp Access
                    long gpValue = GetCurrentValue(parameterId);
                    var valueAttribute = deviceParameter.GetAttribute(ModuleConstants.ValueAttribute) as IExtendedAttribute;
                    if (valueAttribute != null)
                    {
                        if (UpdateModelValue(valueAttribute, gpValue))
                        {
                            _baseHandlerManager.DtmParameterValueAttributeHandler.UpdateValueAttributes(deviceParameter);
                        }
                        _baseHandlerManager.DtmParameterDisplayValueHandler.UpdateValue(deviceParameter);
                    }
                }
            }
            catch (Exception e)
            {
                // Hide Exception
            }
        }

        /// <summary>
        /// Writes the model value of the parameter to GP and refreshes its value attributes
        /// </summary>
        /// <param name="parameter">The parameter whose value is written</param>
        public void UpdateValueToGp(IParameter parameter)
        {
            // Unlike ParameterValueHasChanged, this ignores the interpreter's result and refreshes
            // the value attributes even when the write was rejected.
            try
            {
                var valueAttribute = parameter.GetAttribute(ModuleConstants.ValueAttribute);
                string sMnemo = parameter.GetAttribute(ModuleConstants.Mnemo).AsString();
                if (valueAttribute != null)
                {
                    long value = GetValueFromModel(sMnemo, valueAttribute);
                    UpdateParameterValueToGp(sMnemo, value);
                    _baseHandlerManager.DtmParameterValueAttributeHandler.UpdateValueAttributes(parameter);
                }
            }
            catch (Exception e)
            {
                // Hide Exception
            }
        }

        /// <summary>
        /// Sets the attribute with this handler as the change source and returns the attribute's
        /// own report of the change. Returns false for a null attribute.
        /// </summary>
        private bool UpdateModelValue(IAttribute valueAttribute, long currentValue)
        {
            return (valueAttribute != null && valueAttribute.ChangeFrom(this, currentValue, true));             
        }
        /// <summary>
        /// Update parameters according to the Value attribute update
        /// </summary>
        /// <param name="sender">service instance</param>
        /// <param name="attribute">the attribute that owns the new value</param>
        private void ParameterValueHasChanged(Object sender, IAttribute attribute)
        {
            // Acts only when the parameters brick is an IDtmParameterManagerBrick, the system
            // device is non-null, and neither model loading nor translation loading is in
            // progress.
            ISystemDevice systemDevice = _baseHandlerManager.GetSystemDevice();
            IDtmParameterManagerBrick parameterManager = _baseHandlerManager.GetParametersManagerBrick() as IDtmParameterManagerBrick;
            if (parameterManager != null)
            {
                if (!parameterManager.ModelLoadingInProgress && systemDevice != null && !systemDevice.IsLoadingTranslations)
                {
                    // A nested notification raised during a write skips the write block but still
                    // reaches the topology step below.
                    if (!gpAccessInProgress)
                    {
                        gpAccessInProgress = true;
                        try
                        {
                            var parameter = attribute.GetRelatedParameterByAttribute();
                            // Attributes without a related parameter, or never recorded by
                            // InitializeParameterValues, cause no GP write.
                            if (parameter != null && DicoParamMnemoByAttribute.ContainsKey(attribute))
                            {
                                var sMnemo = DicoParamMnemoByAttribute[attribute];
                                //To be able to modify the topology we don't modify GP parameters into the protocol model if parameters are not into the protocol model
                                if (!_baseHandlerManager.DtmInterpreter.ParameterMnemos.Contains(sMnemo))
                                {
                                    // The configuration's parameter still gets its value
                                    // attributes refreshed. The flag is reset before the early
                                    // return, and finally resets it again.
                                    var dtmParameter = _baseHandlerManager.GetCurrentConfiguration().GetParameter(sMnemo);
                                    _baseHandlerManager.DtmParameterValueAttributeHandler.UpdateValueAttributes(dtmParameter);
                                    this.gpAccessInProgress = false;
                                    return;
                                }

                                // Write path: the model value is converted to a long, then set in
                                // the interpreter.
                                var value = GetValueFromModel(sMnemo, attribute);
                                if (UpdateParameterValueToGp(sMnemo, value))
                                {
                                    //Warning: if parameter is modified it can be a link to another parameter which will be corrupted
                                    //cf IGF2/2016/00581
                                
                                    var dtmParameter = this._baseHandlerManager.DtmParameterHandler.DicoParamByMnemo[sMnemo];
                                    // Refreshes the value attributes of the parameter that
                                    // DtmParameterHandler holds under this mnemo.
                                    _baseHandlerManager.DtmParameterValueAttributeHandler.UpdateValueAttributes(dtmParameter);

                                    // With GP consistency enabled, the interpreter's lists of
                                    // parameters whose values or visibility changed as a side
                                    // effect of this write are pushed back into the model, using
                                    // the original sender.
                                    if (_baseHandlerManager.GpConsistencyHandler.IsGpConsistencyEnable)
                                    {
                                        List<string> modifiedParameterMnemos = _baseHandlerManager.DtmInterpreter.GetParametersThatHaveBeenModified();
                                        _baseHandlerManager.DtmParameterHandler.UpdateParameters(sender, modifiedParameterMnemos);
                                        List<string> parameterVisibilityHasChanged = _baseHandlerManager.DtmInterpreter.GetParametersVisibilityThatHaveBeenModified();
                                        _baseHandlerManager.DtmParameterVisibilityHandler.UpdateParametersVisibility(sender, parameterVisibilityHasChanged);
                                    }
                                }
                                else
                                {
                                    // A rejected write routes the mnemo to
                                    // DtmParameterHandler.UpdateParameter instead of the refreshes
                                    // above.
                                    _baseHandlerManager.DtmParameterHandler.UpdateParameter(sender, sMnemo);
                                }
                            }
                        }
                        finally
                        {
                            // Reset in finally so that an exception from any step above cannot
                            // leave later edits skipping the write.
                            gpAccessInProgress = false;
                        }
                    }
                    // Runs for each notification that passes the loading checks, whether or not
                    // the GP write ran, but only while a topology change is in progress.
                    if (_baseHandlerManager?.DtmTopologyHandler?.IsModifyTopologyInProgress == true)
                    {
                        SetParameterInSavedConfiguration(attribute);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the parameter value in GContainer.
        /// </summary>
        /// <param name="sMnemo">Mnemo of the parameter.</param>
        /// <param name="value">Value to set.</param>
        private bool UpdateParameterValueToGp(string sMnemo, long value)
        {
            // Returns the interpreter's verdict; callers treat false as a rejected write.
            return _baseHandlerManager.DtmInterpreter.SetParameterCurrentValue(sMnemo, value);
        }
       

        /// <summary>
        /// The method allow to manage special parameters (attributes) link to standard parameters
        /// </summary>
        /// <param name="deviceParameter">The parameter on which action is taken</param>
        /// <returns>the Id</returns>
        private string GetParameterId(DeviceParameter deviceParameter)
        {
            // Parameters with linked attributes are identified in the interpreter by mnemo, all
            // others by Id.
            string parameterId = deviceParameter.Id;

            if (((Parameter)deviceParameter).HasLinkedAttributes())
            {
                parameterId = deviceParameter.Mnemo;
            }

            return parameterId;
        }
        
        /// <summary>
        /// Set the parameter value of the saved configuration to be sure that the device will load the correct configuration (consistency + timing on modifying configuration)
        /// </summary>
        /// <param name="attribute"></param>
        private void SetParameterInSavedConfiguration(IAttribute attribute)
        {
            // Names of the three customer-configuration device-state parameters, reused as the
            // attribute names written below.
            const string CustomerConfiguration1Value = "CusConf1Value";
            const string CustomerConfiguration2Value = "CusConf2Value";
            const string CustomerConfiguration3Value = "CusConf3Value";

            var functionsUtility = new CommonDtmShared.DriveFunctionsUtility();
            var storageDevice = this._baseHandlerManager.GetDtmDeviceBrick();
            if(storageDevice != null && functionsUtility != null)
            {
                // Each flag, read offline from the device brick, decides whether the matching
                // attribute receives the value.
                bool isCustomerConfiguration1Value = functionsUtility.ReadDeviceStateParamOffline(storageDevice, CustomerConfiguration1Value);
                bool isCustomerConfiguration2Value = functionsUtility.ReadDeviceStateParamOffline(storageDevice, CustomerConfiguration2Value);
                bool isCustomerConfiguration3Value = functionsUtility.ReadDeviceStateParamOffline(storageDevice, CustomerConfiguration3Value);

                var relatedParameter = attribute.GetRelatedParameterByAttribute();
                // A null relatedParameter leaves nothing to look up, so no saved value is set.
                var parameterItEditorModifiedOrUpdated = relatedParameter == null ? null : this._baseHandlerManager?.GetCurrentConfiguration()?.GetParameter(relatedParameter.Id);

                // The edited parameter's Value text goes to the current configuration's parameter
                // with the same Id. If the related parameter has no Value attribute, sValue is
                // null, and null is what gets written.
                var itEditorValueAttribute = parameterItEditorModifiedOrUpdated?.GetAttribute(ModuleConstants.ValueAttribute) as IExtendedAttribute;
                var valueAttribute = relatedParameter?.GetAttribute(ModuleConstants.ValueAttribute);
                string sValue = valueAttribute?.AsString();

                if(itEditorValueAttribute != null)
                {
                    // Writes only when the Value attribute's parent is a BaseDeviceParameter. Up
                    // to three attributes receive the same string, one per true flag.
                    var dtmParameter = itEditorValueAttribute.Parent as BaseDeviceParameter;
                    if (dtmParameter != null)
                    {
                        if (isCustomerConfiguration1Value)
                            ((Parameter)dtmParameter).SetAttributeValue(CustomerConfiguration1Value, sValue, true);

                        if (isCustomerConfiguration2Value)
                            ((Parameter)dtmParameter).SetAttributeValue(CustomerConfiguration2Value, sValue, true);

                        if (isCustomerConfiguration3Value)
                            ((Parameter)dtmParameter).SetAttributeValue(CustomerConfiguration3Value, sValue, true);
                    }
                }
            }
        }
    }
}
