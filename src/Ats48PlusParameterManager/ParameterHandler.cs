/*
 * Binds configuration parameters to device data by mnemo and refreshes them when the device
 * reports changes. InitializeParameter resolves each parameter's key, records it in the GP
 * handler's DicoParamByMnemo, and subscribes to its attribute changes. It then initializes the
 * parameter's unit, value, mutability and range, and passes the monitored-settings list to the
 * interpreter. UpdateParameters and UpdateParameter act only on mnemos registered during that
 * initialization, so InitializeParameter must run first. They dispatch on the interpreter's
 * parameter type to a fixed sequence of GP sub-handler calls. Other methods push values to GP or
 * reset selected state attributes. Each public method except the getters swallows every exception.
 */
using ATS48PlusDtmModel;
using Ats48PlusParameterManager.OperationHandlers;
using CommonParameterTemplates;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ats48PlusParameterManager
{
    public class ParameterHandler
    {
        // Attributes -----------------------
        private readonly GpHandler gpHandlerObj;
        /// <summary>
        /// Filled during initialization with the ids of parameters whose MutableValue is
        /// "GatingOff". Ids are appended without a duplicate check, so a parameter initialized from
        /// both configurations is listed twice.
        /// </summary>
        private readonly List<string> _mutableParameterIds = new List<string>();

        /// <summary>
        /// Mnemos that UpdateParameter still refreshes even when the interpreter reports them as
        /// monitored. The same list instance is also handed to the interpreter during
        /// initialization.
        /// </summary>
        private readonly List<string> _monitoredSettingsParamList = new List<string> {"STT", "R1", "R2", "R3", "AO1", "AI1A", "DO1", "DO2", "DLTS",
                                                                                      "L3A", "L4A", "NMA1", "NMA2", "NMA3", "NMA4", "NMA5", "NMA6", "NMA7", "NMA8", "NCA1", "NCA2", "NCA3", "NCA4", "NCA5", "NCA6", "NCA7", "NCA8",
                                                                                      "TH1V"};

        // Constructors / destructors -----------------------
        public ParameterHandler(GpHandler gpHandler)
        {
            gpHandlerObj = gpHandler ?? throw new NullReferenceException("GpHandler object can not be null.");
        }

        // Methods -----------------------

        /// <summary>
        /// Initialize parameter
        /// 
        /// Get value from GP and initialize parameter MDL.
        /// Listen change event from GP parameter.
        /// </summary>
        public void InitializeParameter()
        {
            try
            {
                // Without interpreter mnemos nothing is initialized, and the monitored-settings
                // list is not passed to the interpreter either.
                if (gpHandlerObj.Ps3Interpreter.ParameterMnemos == null)
                {
                    return;
                }

                // The current configuration is processed before "ParameterVisibility". Because
                // DicoParamByMnemo keeps the first parameter added per mnemo, the current
                // configuration's parameter wins when both share a mnemo.
                InitializeFromCurrentConfiguration();
                InitializeFromLinkedParamConfiguration();

                // Set Monitored Settings Parameter List to PS3Interpreter
                gpHandlerObj.Ps3Interpreter.SetMonitoredSettingsParameters(_monitoredSettingsParamList);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Update Ats48PlusDevice parameter values to GP
        /// </summary>
        public void UpdateParameterValuesToGp()
        {
            try
            {
                if (gpHandlerObj.Ps3Interpreter.ParameterMnemos == null)
                {
                    return;
                }

                IConfiguration configuration = gpHandlerObj.GetCurrentConfiguration();
                IList<IParameter> parameters = configuration.GetParameters();
                // Pushes every current-configuration parameter to GP in list order. An exception
                // on one parameter stops the remaining pushes.
                foreach (IParameter parameter in parameters)
                {
                    gpHandlerObj.ParamValueHandler.UpdateValueToGp(parameter);
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Update a parameter with device value.
        /// </summary>
        ///<param name="sender">Sender of the message</param>
        /// <param name="listParamsMnemoToUpdate">List of parameters mnemo to update</param>
        public void UpdateParameters(object sender, List<string> listParamsMnemoToUpdate)
        {
            try
            {
                // While GP consistency is disabled, device updates are dropped entirely rather
                // than queued.
                if (gpHandlerObj.GpConsistencyHandler.IsGpConsistencyEnable == false)
                {
                    return;
                }

                foreach (string sMnemo in listParamsMnemoToUpdate)
                {
                    // Empty mnemos are skipped. A null entry throws on Equals, and the caught
                    // exception abandons the rest of the list.
                    if (!sMnemo.Equals(string.Empty))
                    {
                        UpdateParameter(sender, sMnemo);
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Update a parameter with device value.
        /// </summary>
        ///<param name="sender">Sender of the message</param>
        /// <param name="sMnemo">Parameter mnemo</param>
        public void UpdateParameter(object sender, string sMnemo)
        {
            try
            {
                // Mnemos never registered during initialization are ignored.
                if (!gpHandlerObj.DicoParamByMnemo.ContainsKey(sMnemo))
                {
                    return;
                }

                // Parameters the interpreter monitors are left untouched here unless they are
                // listed in _monitoredSettingsParamList. For example, "STT" is refreshed even
                // though it is monitored.
                if (gpHandlerObj.Ps3Interpreter.GetMonitoredParameters().Contains(sMnemo) &&
                    !_monitoredSettingsParamList.Contains(sMnemo))
                {
                    return;
                }

                AtlasParameter.EnumType type = gpHandlerObj.Ps3Interpreter.GetParameterType(sMnemo);
                if (!(gpHandlerObj.DicoParamByMnemo[sMnemo] is DeviceParameter parameter))
                {
                    return;
                }

                // The unit is refreshed first, for every type including Text.
                gpHandlerObj.UnitParamHandler.UpdateParameterUnit(parameter);

                switch (type)
                {
                    // Text parameters receive only the unit refresh above.
                    case AtlasParameter.EnumType.Text:
                        break;
                    case AtlasParameter.EnumType.Simple:
                    case AtlasParameter.EnumType.Mixed:
                        UpdateSimpleAndMixedParameter(parameter);
                        break;
                    case AtlasParameter.EnumType.Enumerate:
                    case AtlasParameter.EnumType.MixedEnum:
                        UpdateEnumerateParameterAttributes(parameter);
                        break;
                    case AtlasParameter.EnumType.Register:
                        UpdateRegisterParameterAttribute(parameter);
                        break;
                    default:
                        // An unrecognized type throws. The catch below swallows it, so the
                        // parameter keeps only its unit refresh.
                        throw new Exception("An unknown parameter type has been detected");
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Returns the live list rather than a copy.
        /// </summary>
        public List<string> GetMutableParameterIds()
        {
            return _mutableParameterIds;
        }

        /// <summary>
        /// Reset persisted Attributes on specified parameters
        /// </summary>
        public void ResetAnyPersistedAttributes()
        {
            try
            {
                // Any missing link in the chain yields null, and then neither attribute is
                // touched.
                var states = gpHandlerObj?.GetExtraDataParameterManagerPort()
                                        ?.GetModel("Environment")
                                         ?.GetConfiguration("ApplicativeStates");
                var allowModification = states?.GetAttribute("AllowModification");
                if (allowModification != null && allowModification.AsBoolean() == false)
                {
                    // AllowModification is written back to true only when it currently reads
                    // false.
                    allowModification.ChangeFrom(this, true, true);
                }
                var processParameterModified = states?.GetAttribute("ProcessParameterModified");
                if (processParameterModified != null && processParameterModified.AsBoolean() == true)
                {
                    // ProcessParameterModified is written back to false only when it currently
                    // reads true.
                    processParameterModified.ChangeFrom(this, false, true);
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }
        /// <summary>
        /// Reset ReadOnly property of parameter to disable gating off icon visibility
        /// </summary>
        public void ResetReadOnlyPropertyOfParameters()
        {
            try
            {
                // Parameters of the two Ethernet advanced groups are excluded from the ReadOnly
                // reset below.
                IList<IParameter> parameters = gpHandlerObj?.GetCurrentConfiguration()?.GetParameters();
                IModel deviceModel = gpHandlerObj?.GetParametersManagerBrick()?.GetModel("DeviceParameters");
                List<IParameter> paraCom = deviceModel?.GetGroup("EthernetParameterAdvancedGroup")?.GetParameters()?.ToList();
                List<IParameter> parammaster = deviceModel?.GetGroup("EthernetParameterAdvancedMasterGroup")?.GetParameters()?.ToList();
                if (parammaster != null)
                {
                    // When the advanced group is missing, paraCom stays null even if the master
                    // group exists, and the null check below then skips the whole reset.
                    paraCom?.AddRange(parammaster);
                }
                if (parameters != null && paraCom != null)
                {
                    foreach (IParameter parameter in parameters)
                    {
                        if (!paraCom.Contains(parameter))
                        {
                            var valueAttribute = parameter.GetAttribute("Value");
                            var mutableValueAttribute = parameter.GetAttribute("MutableValue");
                            // Only parameters whose MutableValue is exactly "GatingOff" are
                            // considered. Their Value attribute's ReadOnly property is cleared
                            // only when it is currently true.
                            if (valueAttribute != null && mutableValueAttribute != null && mutableValueAttribute.AsString().Equals("GatingOff"))
                            {
                                var readOnlyAttribute = valueAttribute.GetProperty("ReadOnly");
                                if (readOnlyAttribute != null && readOnlyAttribute.AsBoolean())
                                {
                                    readOnlyAttribute.ChangeFrom(this, false, true);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        public uint GetParameterNbDecimalValue(string sMnemo)
        {
            return gpHandlerObj.Ps3Interpreter.GetParameterNumberOfDecimal(sMnemo);
        }

        // ParametersManager Parameter value related methods --------------------------------

        private void InitializeFromLinkedParamConfiguration()
        {
            // Only the model lookup is null-guarded. A missing model or a missing
            // "ParameterVisibility" configuration simply skips this pass.
            IConfiguration parameterVisibilityConfiguration =
                gpHandlerObj.GetParametersManagerBrick().GetModel("DeviceParameters")
                   ?.GetConfiguration("ParameterVisibility");
            if (parameterVisibilityConfiguration != null)
            {
                IList<IParameter> parameterList = parameterVisibilityConfiguration.GetParameters();
                InitializeParameters(parameterList);
            }
        }

        private void InitializeFromCurrentConfiguration()
        {
            var parameterList = gpHandlerObj.GetCurrentConfiguration().GetParameters();
            InitializeParameters(parameterList);
        }
        private void InitializeParameters(IList<IParameter> parametersConfiguration)
        {
            foreach (IParameter parameter in parametersConfiguration)
            {
                var deviceParameter = parameter as DeviceParameter;
                // The lookup key defaults to the parameter Id. For a DeviceParameter with linked
                // attributes, it becomes the value of the "Mnemo" attribute, falling back to the
                // Id when that value is null. For example, Id "P" with Mnemo "M" is looked up as
                // "M".
                var keyName = parameter.Id;
               
                if (deviceParameter != null && deviceParameter.HasLinkedAttributes())
                {
                    var result = deviceParameter.GetAttributeValue("Mnemo");
                    keyName = result != null ? result.ToString() : parameter.Id;
                }

                // Keys unknown to the interpreter are skipped, as are parameters that are not
                // DeviceParameters.
                if (gpHandlerObj.Ps3Interpreter.ParameterMnemos.Contains(keyName))
                {
                    var pi = gpHandlerObj.Ps3Interpreter.GetParameterInfo(keyName);
                    if (pi != null && deviceParameter != null)
                    {
                        deviceParameter.Mnemo = pi.Mnemo; //Mnemo is set from device so it is always valid

                        // An existing entry is kept, so a later parameter with the same mnemo is
                        // not registered. It is still initialized below.
                        if (!gpHandlerObj.DicoParamByMnemo.ContainsKey(deviceParameter.Mnemo))
                        {
                            gpHandlerObj.DicoParamByMnemo.Add(deviceParameter.Mnemo, parameter);
                        }
                        gpHandlerObj.ParamVisibilityHandler.InitializeParameterForVisibilityMgmt(deviceParameter);

                        // Each pass that initializes a parameter attaches the handler again, so a
                        // parameter present in both configurations receives the event twice.
                        deviceParameter.AttributeChanged += ParameterAttributeHasChanged;
                        gpHandlerObj.UnitParamHandler.UpdateParameterUnit(deviceParameter);
                        // Mutability and range are set only when value initialization reports
                        // success.
                        if (InitializeParameterValues(deviceParameter, pi.CurrentValue))
                        {
                            UpdateMutableAttribute(deviceParameter);
                            UpdateParametersRangeValue(deviceParameter);
                        }
                    }
                }
            }
        }

        private void ParameterAttributeHasChanged(object sender, AttributeChangedEventArgs e)
        {
            // Only a change of DisplayedFactoryValue on a DeviceParameter refreshes the value
            // attributes. Every other attribute change is ignored.
            if (sender is DeviceParameter parameter && e.AttributeName == "DisplayedFactoryValue")
            {
                gpHandlerObj.ParamValueAttributeHandler.UpdateValueAttributes(parameter);
            }
        }

        private bool InitializeParameterValues(DeviceParameter deviceParameter, long currentValue)
        {
            return gpHandlerObj.ParamValueHandler.InitializeParameterValues(deviceParameter, currentValue);
        }

        /// <summary>
        /// Update Parameters range value
        /// </summary>
        /// <param name="deviceParameter">Parameter to be updated.</param>
        private void UpdateParametersRangeValue(DeviceParameter deviceParameter)
        {
            gpHandlerObj.ParamRangeHandler.UpdateParametersRange(deviceParameter);
        }

        /// <summary>
        /// Update Parameter MutableValue attribute value.
        /// </summary>
        private void UpdateMutableAttribute(DeviceParameter deviceParameter)
        {
            string attributeName = "MutableValue";
            IExtendedAttribute mutableValueAttribute = deviceParameter.GetAttribute(attributeName);
            // Falls back to the parameter registered under this mnemo, which is the first one
            // added. The indexer cannot miss here, because initialization registers the mnemo
            // before calling this method.
            if (mutableValueAttribute == null && deviceParameter.HasLinkedAttributes())
            {
                string mnemo = deviceParameter.Mnemo;
                IParameter linkedParameter = gpHandlerObj.DicoParamByMnemo[mnemo];
                if (linkedParameter != null)
                {
                    mutableValueAttribute = linkedParameter.GetAttribute(attributeName);
                }
            }

            string mutableValue = mutableValueAttribute?.AsString();
            // A missing or empty MutableValue leaves the parameter unchanged.
            if (!string.IsNullOrEmpty(mutableValue))
            {
                if (mutableValue == "GatingOff")
                {
                    deviceParameter.GatingOffStatus = true;
                    var deviceParameterId = deviceParameter.Id;
                    _mutableParameterIds.Add(deviceParameterId);
                }
            }
        }

        /// <summary>
        /// Update simple or mixed parameter
        /// </summary>
        /// <param name="parameter">Parameters to update.</param>
        private void UpdateSimpleAndMixedParameter(DeviceParameter parameter)
        {
            // Minimum and maximum are refreshed before the factory display value and the range,
            // and the model value is refreshed last.
            gpHandlerObj.ParamMinimumValueHandler.UpdateValue(parameter);
            gpHandlerObj.ParamMaximumValueHandler.UpdateValue(parameter);

            gpHandlerObj.ParamDisplayValueHandler.UpdateFactoryValue(parameter);

            gpHandlerObj.ParamRangeHandler.UpdateParametersRange(parameter);
            gpHandlerObj.ParamValueHandler.UpdateModelValue(parameter);
        }

        /// <summary>
        /// Update enumerate/mixedEnum Parameter attributes
        /// </summary>
        /// <param name="parameter">Parameter to be updated.</param>
        private void UpdateEnumerateParameterAttributes(DeviceParameter parameter)
        {
            // Enumerations refresh their range first, then the factory display value, then the
            // model value.
            gpHandlerObj.ParamRangeHandler.UpdateParametersRange(parameter);
            gpHandlerObj.ParamDisplayValueHandler.UpdateFactoryValue(parameter);
            gpHandlerObj.ParamValueHandler.UpdateModelValue(parameter);
        }

        /// <summary>
        /// Update register Parameter attributes
        /// </summary>
        /// <param name="parameter">Parameter to be updated.</param>
        private void UpdateRegisterParameterAttribute(DeviceParameter parameter)
        {
            // Register parameters get no min, max or range refresh, only the factory display and
            // model value.
            gpHandlerObj.ParamDisplayValueHandler.UpdateFactoryValue(parameter);
            gpHandlerObj.ParamValueHandler.UpdateModelValue(parameter);
        }
    }
}
