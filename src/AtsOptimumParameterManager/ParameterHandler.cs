/*
 * Connects the device parameters of the DeviceParameters model to the mnemo-keyed data of
 * Ps3Interpreter and to the value, range, unit and visibility handlers reached through GpHandler.
 * InitializeParameter registers each known parameter in GpHandler.DicoParamByMnemo, subscribes to
 * its attribute changes and loads its initial value. It does this first from the current
 * configuration and then from the ParameterVisibility configuration. UpdateParameter later
 * refreshes one parameter by mnemo, picking the update steps from the interpreter's parameter
 * type. Other public methods reset applicative-state flags and read-only properties, and every
 * public method except the constructor, the two getters and GetParameterNbDecimalValue swallows
 * its exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AtsOptimumDtmModel;
using AtsOptimumParameterManager.OperationHandlers;
using CommonParameterTemplates;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;
using static AtsOptimumDtmModel.AtlasParameter;

namespace AtsOptimumParameterManager
{
    public class ParameterHandler
    {
        private readonly GpHandler gpHandlerObj;
        /// <summary>
        /// Mnemos handed to the interpreter at initialisation. In UpdateParameter they are
        /// refreshed even when the interpreter also reports them as monitored, which is not true of
        /// other monitored mnemos.
        /// </summary>
        private readonly List<string> _monitoredSettingsParamList = new List<string>
                                                                    {
                                                                        "STT", "R1", "R2",
                                                                        "R3", "AO1", "AI1A", "DO1",
                                                                        "DO2", "DLTS", "L3A", "L4A",
                                                                        "NMA1", "NMA2", "NMA3",
                                                                        "NMA4", "NMA5", "NMA6",
                                                                        "NMA7", "NMA8", "NCA1", "NCA2",
                                                                        "NCA3", "NCA4", "NCA5",
                                                                        "NCA6", "NCA7", "NCA8",
                                                                        "TH1V"
                                                                    };
        /// <summary>
        /// Ids of parameters found with MutableValue GatingOff during initialisation, in the order
        /// they were met. GetMutableParameterIds returns this same list instance.
        /// </summary>
        private readonly List<string> _mutableParameterIds = new List<string>();
        public ParameterHandler(GpHandler gpHandler)
        {
            // A null handler fails here with NullReferenceException instead of on first use.
            gpHandlerObj = gpHandler ?? throw new NullReferenceException("GpHandler object can not be null.");
        }
        public void InitializeParameter()
        {
            try
            {
                // Without interpreter mnemos nothing is registered, so DicoParamByMnemo stays
                // empty for later updates.
                if (gpHandlerObj.Ps3Interpreter.ParameterMnemos != null)
                {
                    // Order matters: DicoParamByMnemo keeps the first parameter added for a mnemo,
                    // so the current configuration claims a mnemo before the ParameterVisibility
                    // configuration can.
                    InitializeFromCurrentConfiguration();
                    InitializeFromLinkedParamConfiguration();
                    gpHandlerObj.Ps3Interpreter.SetMonitoredSettingsParameters(_monitoredSettingsParamList);
                }
            }
            catch (Exception)
            {
            }
        }
        public void UpdateParameterValuesToGp()
        {
            try
            {
                if (gpHandlerObj.Ps3Interpreter.ParameterMnemos != null)
                {
                    // Pushes every current-configuration parameter, with no filtering by mnemo.
                    foreach (IParameter parameter in gpHandlerObj.GetCurrentConfiguration().GetParameters())
                    {
                        gpHandlerObj.ParamValueHandler.UpdateValueToGp(parameter);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        public void UpdateParameters(object sender, List<string> listParamsMnemoToUpdate)
        {
            try
            {
                // While consistency is disabled, as TopologyHandler does during topology
                // application, requested updates are dropped, not queued.
                if (gpHandlerObj.GpConsistencyHandler.IsGpConsistencyEnable)
                {
                    foreach (string paramMnemo in listParamsMnemoToUpdate)
                    {
                        // Empty mnemos are skipped. A null entry or a null list throws, and the
                        // catch then ends the whole loop silently.
                        if (!paramMnemo.Equals(string.Empty))
                        {
                            UpdateParameter(sender, paramMnemo);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        public void UpdateParameter(object sender, string sMnemo)
        {
            try
            {
                if (gpHandlerObj.DicoParamByMnemo.ContainsKey(sMnemo))
                {
                    // Mnemos the interpreter monitors are skipped unless they are in the settings
                    // list. For example, STT is refreshed even when monitored, while a monitored
                    // mnemo outside the list is not.
                    if (!gpHandlerObj.Ps3Interpreter.GetMonitoredParameters().Contains(sMnemo) || _monitoredSettingsParamList.Contains(sMnemo))
                    {
                        EnumType paramType = gpHandlerObj.Ps3Interpreter.GetParameterType(sMnemo);
                        DeviceParameter devParameter = gpHandlerObj.DicoParamByMnemo[sMnemo] as DeviceParameter;
                        if (devParameter != null)
                        {
                            // The unit label is refreshed before any type-specific step, including
                            // for Undefined types.
                            gpHandlerObj.UnitParamHandler.UpdateParameterUnit(devParameter);
                            switch (paramType)
                            {
                                case EnumType.Undefined:
                                    break;
                                case EnumType.Simple:
                                case EnumType.Mixed:
                                    UpdateSimpleAndMixedParameter(devParameter);
                                    break;
                                case EnumType.Dual:
                                case EnumType.Double:
                                    UpdateEnumerateParameterAttributes(devParameter);
                                    break;
                                case EnumType.Register:
                                    UpdateRegisterParameterAttribute(devParameter);
                                    break;
                                default:
                                    // This is caught by the method's own catch, so an unknown type
                                    // ends the update silently.
                                    throw new Exception("An unknown parameter type has been detected");
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        public List<string> GetMutableParameterIds()
        {
            return _mutableParameterIds;
        }
        public void ResetAnyPersistedAttributes()
        {
            try
            {
                ParametersManager.Valorizations.Configurations.IConfiguration applicativeState =
                    gpHandlerObj?.GetExtraDataParameterManagerPort()?.GetModel("Environment")?.GetConfiguration("ApplicativeState");
                IAttribute allowModification = applicativeState?.GetAttribute("AllowModification");
                // Each flag is written only when it differs: AllowModification is forced to true
                // and ProcessParameterModified to false. A missing model, configuration or
                // attribute leaves that flag untouched.
                if (allowModification != null && !allowModification.AsBoolean())
                {
                    allowModification.ChangeFrom(this, true, true);
                }
                IAttribute processParameterModified = applicativeState?.GetAttribute("ProcessParameterModified");
                if (processParameterModified != null && processParameterModified.AsBoolean())
                {
                    processParameterModified.ChangeFrom(this, false, true);
                }
            }
            catch (Exception)
            {
            }
        }
        public void ResetReadOnlyPropertyOfParameters()
        {
            try
            {
                if (gpHandlerObj != null)
                {
                    IList<IParameter> currentconfParameterList = gpHandlerObj.GetCurrentConfiguration().GetParameters();
                    ParametersManager.Valorizations.Model.IModel paramModel =
                        gpHandlerObj.GetParametersManagerBrick().GetModel("DeviceParameters");
                    if (paramModel != null && currentconfParameterList != null)
                    {
                        // If EthernetParameterAdvancedGroup is absent, no parameter has its
                        // read-only property reset, even when the master group exists.
                        List<IParameter> ethernetParametersList =
                            paramModel.GetGroup("EthernetParameterAdvancedGroup")?.GetParameters().ToList();
                        if (ethernetParametersList != null)
                        {
                            List<IParameter> masterEthernetParametersList =
                                paramModel.GetGroup("EthernetParameterAdvancedMasterGroup")?.GetParameters().ToList();
                            if (masterEthernetParametersList != null)
                            {
                                ethernetParametersList.AddRange(masterEthernetParametersList);
                            }
                            foreach (IParameter currentconfParam in currentconfParameterList)
                            {
                                // Parameters of either Ethernet group keep their read-only state,
                                // and all others go through ResetReadOnlyPropertyOfParameter.
                                if (!ethernetParametersList.Contains(currentconfParam))
                                {
                                    ResetReadOnlyPropertyOfParameter(currentconfParam);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        public uint GetParameterNbDecimalValue(string sMnemo)
        {
            // Delegates directly with no catch, so interpreter exceptions reach the caller.
            return gpHandlerObj.Ps3Interpreter.GetParameterNumberOfDecimal(sMnemo);
        }
        public void EndModificationPropertyOfParameters()
        {
            try
            {
                ParametersManager.Valorizations.Groups.IGroup group = gpHandlerObj.GetParametersManagerBrick().GetModel("DeviceParameters")?.GetGroup("MyMenu");
                // EndModification is set only when MyMenu exists and holds at least one parameter.
                if (group != null && group.GetParameters() != null && group.GetParameters().Count > 0)
                {
                    group.EndModification = true;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Changes only parameters whose MutableValue reads GatingOff and whose Value is currently
        /// read-only, switching ReadOnly from true to false.
        /// </summary>
        private void ResetReadOnlyPropertyOfParameter(IParameter param)
        {
            IExtendedAttribute valueAttribute = param.GetAttribute("Value");
            IExtendedAttribute mutableValueAttribute = param.GetAttribute("MutableValue");
            if (valueAttribute != null && mutableValueAttribute != null && mutableValueAttribute.AsString().Equals("GatingOff"))
            {
                IAttribute readOnlyProperty = valueAttribute.GetProperty("ReadOnly");
                if (readOnlyProperty != null && readOnlyProperty.AsBoolean())
                {
                    readOnlyProperty.ChangeFrom(this, false, true);
                }
            }
        }
        /// <summary>
        /// ParameterVisibility parameters go through the same initialisation as the current
        /// configuration, and a missing configuration is skipped.
        /// </summary>
        private void InitializeFromLinkedParamConfiguration()
        {
            ParametersManager.Valorizations.Configurations.IConfiguration linkedParamAdvancedConfiguration =
                gpHandlerObj.GetParametersManagerBrick().GetModel("DeviceParameters")?.GetConfiguration("ParameterVisibility");
            if (linkedParamAdvancedConfiguration != null)
            {
                IList<IParameter> parametersConfiguration = linkedParamAdvancedConfiguration.GetParameters();
                InitializeParameters(parametersConfiguration);
            }
        }
        private void InitializeFromCurrentConfiguration()
        {
            IList<IParameter> parametersConfiguration = gpHandlerObj.GetCurrentConfiguration().GetParameters();
            InitializeParameters(parametersConfiguration);
        }
        /// <summary>
        /// For each parameter: pick the lookup key and skip the parameter unless the interpreter
        /// knows that key. Then copy the interpreter mnemo, register it, hook visibility and
        /// attribute events, set the unit and load the current value. Mutable and range updates run
        /// only when InitializeParameterValues reports success.
        /// </summary>
        private void InitializeParameters(IList<IParameter> parametersConfiguration)
        {
            foreach (IParameter param in parametersConfiguration)
            {
                var deviceParameter = param as DeviceParameter;
                string paramMnemoOrId = param.Id;
                //If custom parameter, need to consider old mnemo for loading
                if (deviceParameter != null && deviceParameter.HasLinkedAttributes())
                {
                    var paramMnemo = deviceParameter.GetAttributeValue("Mnemo");
                    // For example, a custom parameter with id X and Mnemo attribute Y is looked up
                    // as Y, and with no Mnemo value it falls back to X.
                    paramMnemoOrId = paramMnemo != null
                        ? paramMnemo.ToString()
                        : param.Id;
                }
                if (gpHandlerObj.Ps3Interpreter.ParameterMnemos.Contains(paramMnemoOrId))
                {
                    AtlasParameter atlasParam = gpHandlerObj.Ps3Interpreter.GetParameterInfo(paramMnemoOrId);
                    if (atlasParam != null && deviceParameter != null)
                    {
                        //Initialize the paramter with mnemo
                        deviceParameter.Mnemo = atlasParam.Mnemo;
                        // A mnemo already claimed keeps its first parameter, but this one is still
                        // initialised below.
                        if (!gpHandlerObj.DicoParamByMnemo.ContainsKey(deviceParameter.Mnemo))
                        {
                            gpHandlerObj.DicoParamByMnemo.Add(deviceParameter.Mnemo, param);
                        }
                        gpHandlerObj.ParamVisibilityHandler.InitializeParameterForVisibilityMgmt(deviceParameter);
                        // Lets factory-value changes flow back to the value attributes through
                        // ParameterAttributeHasChanged.
                        deviceParameter.AttributeChanged += ParameterAttributeHasChanged;
                        gpHandlerObj.UnitParamHandler.UpdateParameterUnit(deviceParameter);
                        if (InitializeParameterValues(deviceParameter, atlasParam.CurrentValue))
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
            // Reacts only to DisplayedFactoryValue changes on a DeviceParameter; other attribute
            // names are ignored.
            if (sender is DeviceParameter changedParameter && e.AttributeName == "DisplayedFactoryValue")
            {
                gpHandlerObj.ParamValueAttributeHandler.UpdateValueAttributes(changedParameter);
            }
        }
        private bool InitializeParameterValues(DeviceParameter deviceParameter, long currentValue)
        {
            return gpHandlerObj.ParamValueHandler.InitializeParameterValues(deviceParameter, currentValue);
        }
        private void UpdateParametersRangeValue(DeviceParameter deviceParameter)
        {
            gpHandlerObj.ParamRangeHandler.UpdateParametersRange(deviceParameter);
        }
        /// <summary>
        /// Marks the parameter as gating-off when its MutableValue equals GatingOff. For a linked
        /// parameter with no MutableValue of its own, the MutableValue of the parameter registered
        /// under its mnemo is used instead.
        /// </summary>
        private void UpdateMutableAttribute(DeviceParameter deviceParameter)
        {
            const string attrName = "MutableValue";
            IExtendedAttribute mutableValueAttribute = deviceParameter.GetAttribute(attrName);
            //For linked parameter consider parameter mnemo to validate the mutable value attributes
            if (mutableValueAttribute == null && deviceParameter.HasLinkedAttributes())
            {
                string mnemo = deviceParameter.Mnemo;
                // The mnemo was registered in InitializeParameters just before this call, so this
                // finds either this parameter or the one that claimed the mnemo first.
                IParameter atlasParameter = gpHandlerObj.DicoParamByMnemo[mnemo];
                if (atlasParameter != null)
                {
                    mutableValueAttribute = atlasParameter.GetAttribute(attrName);
                }
            }
            string mutableValue = mutableValueAttribute?.AsString();
            if (!string.IsNullOrEmpty(mutableValue) && mutableValue == "GatingOff")
            {
                deviceParameter.GatingOffStatus = true;
                string id = deviceParameter.Id;
                _mutableParameterIds.Add(id);
            }
        }
        /// <summary>
        /// Simple and mixed types refresh the minimum and maximum before the factory value and
        /// range, and write the model value last.
        /// </summary>
        private void UpdateSimpleAndMixedParameter(DeviceParameter parameter)
        {
            gpHandlerObj.ParamMinimumValueHandler.UpdateValue(parameter);
            gpHandlerObj.ParamMaximumValueHandler.UpdateValue(parameter);
            gpHandlerObj.ParamDisplayValueHandler.UpdateFactoryValue(parameter);
            gpHandlerObj.ParamRangeHandler.UpdateParametersRange(parameter);
            gpHandlerObj.ParamValueHandler.UpdateModelValue(parameter);
        }
        /// <summary>
        /// Dual and double types skip the minimum and maximum steps.
        /// </summary>
        private void UpdateEnumerateParameterAttributes(DeviceParameter parameter)
        {
            gpHandlerObj.ParamRangeHandler.UpdateParametersRange(parameter);
            gpHandlerObj.ParamDisplayValueHandler.UpdateFactoryValue(parameter);
            gpHandlerObj.ParamValueHandler.UpdateModelValue(parameter);
        }
        /// <summary>
        /// Register types get no range update, only the factory and model values.
        /// </summary>
        private void UpdateRegisterParameterAttribute(DeviceParameter parameter)
        {
            gpHandlerObj.ParamDisplayValueHandler.UpdateFactoryValue(parameter);
            gpHandlerObj.ParamValueHandler.UpdateModelValue(parameter);
        }
    }
}
