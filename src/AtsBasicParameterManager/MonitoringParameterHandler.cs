using System;
using System.Collections.Generic;
using System.Linq;
using RENLAVO.SysDev.Architecture;

using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

using AtsBasicDtmModel;
using CommonParameterTemplates;


namespace AtsBasicParameterManager
{
    /// <summary>
    /// Class responsible for Monitoring Parameter Handler 
    /// </summary>
    public class MonitoringParameterHandler : BaseHandler
    {
        /**************************************************************
         *                            Fields                          *
         **************************************************************/

        private readonly AtlasParameterManagerBrick pmBrickInstance;
        private Dictionary<string, Dictionary<string, IParameter>> _monitoringParameterDictionary;
        private readonly object _accessLock = new object();
        private readonly List<string> _monitoredParameters = new List<string>();
        private readonly Dictionary<IAttribute, string> _dicoParamMnemoByAttribute;

        /**************************************************************
         *                      Constructor & Destructor              *
         **************************************************************/

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="pmBrick"></param>
        public MonitoringParameterHandler(ParametersManagerBrick pmBrick) : base(pmBrick)
        {
            // Null for any other ParametersManagerBrick type; MonitoredValueValueChanged then does
            // nothing.
            pmBrickInstance = pmBrick as AtlasParameterManagerBrick;
            _dicoParamMnemoByAttribute = new Dictionary<IAttribute, string>();
        }

        /*********************************************************************
         *                              Methods                              *
         *********************************************************************/

        /// <summary>
        /// The method used to initialize the handler.
        /// </summary>
        public override void InitializeHandler()
        {
            base.InitializeHandler();

            // Both root groups feed the same _monitoredParameters list.
            AddAndSubscribeToMonitoringParameters("MonitoringParameterList");
            AddAndSubscribeToMonitoringParameters("DISP_MainGfxMenu");
        }

        /// <summary>
        /// The method used to release the handler.
        /// </summary>
        public override void ReleaseHandler()
        {
            try
            {
                base.ReleaseHandler();

                if (_dicoParamMnemoByAttribute != null)
                {
                    // Handlers are detached before the map is cleared; once the keys are gone,
                    // these attributes can no longer be reached to unsubscribe.
                    foreach (var monitoredAttributes in _dicoParamMnemoByAttribute.Keys)
                    {
                        if (monitoredAttributes != null)
                        {
                            monitoredAttributes.ValueChanged -= MonitoredValueValueChanged;
                        }
                    }

                    _dicoParamMnemoByAttribute.Clear();
                }

                if (_monitoringParameterDictionary != null)
                {
                    foreach (var item in _monitoringParameterDictionary.Values)
                    {
                        item.Clear();
                    }

                    _monitoringParameterDictionary.Clear();
                }
            }
            catch (Exception)
            {
                //Method must never fail
            }
        }

        /// <summary>
        /// Retrieves MonitoringParameterDictionary.
        /// </summary>
        /// <returns>List of Monitoring parameters.</returns>
        public Dictionary<string, Dictionary<string, IParameter>> GetMonitoringParameterDictionary()
        {
            try
            {
                // The dictionary is built lazily on the first call. The field is assigned before
                // it is populated, so if population throws, later calls return the partly filled
                // dictionary as it is. ReleaseHandler empties it without setting it to null, so it
                // is not rebuilt after release.
                if (_monitoringParameterDictionary == null)
                {
                    _monitoringParameterDictionary = new Dictionary<string, Dictionary<string, IParameter>>();
                    InitializeMonitoringParameterDictionary();
                }
            }
            catch (Exception)
            {
                //Method must never fail
            }

            return _monitoringParameterDictionary;
        }

        /// <summary>
        /// Retrieves the monitored parameters.
        /// </summary>
        /// <returns>List of monitored parameter ids.</returns>
        public List<string> GetMonitoredParameters()
        {
            // Returns the live list, not a copy. ReleaseHandler does not clear it.
            return _monitoredParameters;
        }

        /// <summary>
        /// This method is used to InitializeMonitoringParameterDictionary.
        /// </summary>
        private void InitializeMonitoringParameterDictionary()
        {
            var monitoringGroup = PmBrickInstance 
                                                    ?.GetModel("DeviceParameters")
                                                    ?.GetGroup("DISP_Monitoring");
            PopulateMonitoringGroups(monitoringGroup);
        }

        /// <summary>
        /// Populate the monitoring groups.
        /// </summary>
        /// <param name="group">The group.</param>
        private void PopulateMonitoringGroups(IGroup group)
        {
            // Only leaf groups become keys, and parent groups contribute none of their own
            // parameters. Example: DISP_Monitoring with subgroup A (no subgroups) and subgroup B
            // (subgroups B1 and B2) gives the keys A, B1 and B2. A root with no subgroups is
            // itself the single key. A null group reaches PopulateMonitoringGrp, which ignores it.
            var subGroups 
                            = group?.GetSubgroups();
            if ((subGroups != null) && (subGroups.Count > 0))
            {
                foreach (var subgroup in group.GetSubgroups())
                {
                    PopulateMonitoringGroups(subgroup);
                }
            }
            else
            {
                PopulateMonitoringGrp(group);
            }
        }

        /// <summary>
        /// Populate the monitoring grp.
        /// </summary>
        /// <param name="group">The group.</param>
        private void PopulateMonitoringGrp(IGroup group)
        {
            // A repeated group id keeps the parameter set of the first group.
            if ((group != null) && (!_monitoringParameterDictionary.ContainsKey(group.Id)))
            {
                var monitoringParameters = new Dictionary<string, IParameter>();
                _monitoringParameterDictionary.Add(group.Id, monitoringParameters);

                PopulateListOfMonitoringParams(group, monitoringParameters);
            }
        }

        /// <summary>
        /// Populate the list of monitoring parameters.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <param name="monitoringParameters">The monitoring parameters.</param>
        private void PopulateListOfMonitoringParams(IGroup group, Dictionary<string, IParameter> monitoringParameters)
        {
            AddGroupParametersToMonitoringParameters(group, monitoringParameters);

            if (group.GetSubgroups().Count > 0)
            {
                foreach (var subgroup in group.GetSubgroups())
                {
                    PopulateListOfMonitoringParams(subgroup, monitoringParameters);
                }
            }
        }

        /// <summary>
        /// Add parameters of group to the monitoring parameters.
        /// </summary>
        /// <param name="group">Parameter group.</param>
        /// <param name="monitoringParameters">monitoringParameters group.</param>
        private void AddGroupParametersToMonitoringParameters(IGroup group, Dictionary<string, IParameter> monitoringParameters)
        {
            foreach (var groupParam in group.GetParameters())
            {
                // The first parameter seen with a given id is kept; later ones with the same id
                // are skipped.
                if (monitoringParameters.ContainsKey(groupParam.Id) == false)
                {
                    monitoringParameters.Add(groupParam.Id, groupParam);
                }
            }
        }

        /// <summary>
        /// Add and subscribe to monitoring parameters 
        /// </summary>
        /// <param name="groupName">The group name</param>
        private void AddAndSubscribeToMonitoringParameters(string groupName)
        {
            // The recursive call for subgroups enters this lock again on the same thread. Monitor
            // locks are reentrant, so this does not deadlock.
            lock (_accessLock)
            {
                if (!string.IsNullOrEmpty(groupName))
                {
                    var group = PmBrickInstance
                                                ?.GetModel("DeviceParameters")
                                                ?.GetGroup(groupName);
                    if (group != null)
                    {
                        foreach (var parameter in group.GetParameters())
                        {
                            var paramId = parameter.Id;
                            // This deduplicates by parameter id across both root groups and all
                            // their subgroups. A parameter listed twice is mapped, subscribed and
                            // range-adjusted only once, by the first group that reaches it.
                            if (!_monitoredParameters.Contains(paramId))
                            {
                                _monitoredParameters.Add(paramId);

                                var paramValueAttribute = parameter.GetAttribute("Value");
                                var paramMnemo = parameter.GetAttribute("Mnemo").AsString();
                                // If this attribute object is already mapped, the Mnemo stored
                                // first is kept.
                                if (!_dicoParamMnemoByAttribute.ContainsKey(paramValueAttribute))
                                {
                                    _dicoParamMnemoByAttribute.Add(paramValueAttribute, paramMnemo);
                                }

                                paramValueAttribute.ValueChanged += MonitoredValueValueChanged;
                                paramValueAttribute.Range.CheckRangeEnabled = false;
                            }
                        }

                        if (group.GetSubgroups().Count > 0)
                        {
                            foreach (var subgroup in group.GetSubgroups())
                            {
                                // Each subgroup is looked up again by its id through the model
                                // instead of being used directly. A subgroup the model cannot find
                                // by id is skipped, together with its parameters.
                                AddAndSubscribeToMonitoringParameters(subgroup.Id);
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handler of value attribute change
        /// </summary>
        /// <param name="sender">change sender</param>
        /// <param name="attribute">attribute concerned by the change</param>
        private void MonitoredValueValueChanged(object sender, IAttribute attribute)
        {
            var systemDevice = GetSystemDevice();
            // pmBrickInstance is null when the constructor received a brick that is not an
            // AtlasParameterManagerBrick. Since null == false is false, no displayed value is
            // updated in that case. Changes are also ignored while a model loads, before the
            // topology is initialized, and while translations load.
            if ((pmBrickInstance?.ModelLoadingInProgress == false)
                && (systemDevice != null)
                && systemDevice.IsTopologyInitialized
                && !systemDevice.IsLoadingTranslations)
            {
                var deviceParameter = attribute.Parent as IParameter;

                if (_dicoParamMnemoByAttribute.ContainsKey(attribute))
                {
                    if (deviceParameter is DeviceParameter param)
                    {
                        if (attribute is IEnumAttribute) //only way we can update proper label for enums
                        {
                            // For an enum, the attribute's displayed label is joined to the unit
                            // label with a space. Example: label "Fast" with UnitLabel "x" gives
                            // "Fast x". An empty unit leaves a trailing space.
                            param.DisplayedValue = attribute.AsDisplayedValue() + " " + param.UnitLabel;
                        }
                        else 
                        {
                            var paramMnemo = _dicoParamMnemoByAttribute[attribute];
                            if (pmBrickInstance != null)
                            {
                                // A non-enum value is converted through the brick, using the Mnemo
                                // stored when the parameter was subscribed.
                                var value = pmBrickInstance.GetParameterValue(paramMnemo, attribute); 
                                param.DisplayedValue = pmBrickInstance.GetParameterDisplayValue(param, value);
                            }
                       }                       
                    }
                }
            }
        }
    }

    /// <summary>
    /// Class responsible for device parameters
    /// </summary>
    public class ParameterHandler
    {
        /**************************************************************
         *                            Fields                          *
         **************************************************************/
        private readonly OperationHandlers.GpHandler gpHandlerObj;
        /// <summary>
        /// These Mnemos are passed to the interpreter as monitored settings. UpdateParameter still
        /// refreshes them even when the interpreter reports them as monitored.
        /// </summary>
        private readonly List<string> _monitoredSettingsParamList = new List<string>(){ "STT", "R1", "R2", "R3", "AO1", "AI1A",
                                                    "DO1", "DO2", "DLTS", "L3A", "L4A", "NMA1", "NMA2", "NMA3",
                                                    "NMA4", "NMA5", "NMA6", "NMA7", "NMA8", "NCA1", "NCA2", "NCA3", "NCA4",
                                                    "NCA5", "NCA6", "NCA7", "NCA8", "TH1V", "IPR" };

        /// <summary>
        /// Only UpdateMutableAttribute fills this list, with the ids of GatingOff parameters. This
        /// class never clears it, and GetMutableParameterIds returns this same instance.
        /// </summary>
        private readonly List<string> _mutableParameterIds = new List<string>();

        /***************************************************************
         *                     Constructor & Destructor                *
         ***************************************************************/

        public ParameterHandler(OperationHandlers.GpHandler gpHandler)
        {
            // Every member of this class goes through gpHandlerObj, so null is rejected here.
            gpHandlerObj = gpHandler ?? throw new NullReferenceException("GpHandler object can not be null.");
        }

        /**************************************************************
         *                            Methods                         *
         **************************************************************/

        /// <summary>
        /// Initializes the parameters.
        /// Read all parameter values from config and initializes into respective drop list of PMBrick.
        /// </summary>
        /// 
        public void InitializeParameter()
        {
            try
            {
                // Order matters. The current configuration is processed before the visibility
                // configuration, and DicoParamByMnemo keeps the first parameter registered for
                // each Mnemo. So when both share a Mnemo, the current-configuration parameter owns
                // the entry, and linked visibility parameters borrow its MutableValue.
                if (gpHandlerObj.Ps3Interpreter.ParameterMnemos != null)
                {
                    //Initialize parameters from current configuration
                    InitializeFromCurrentConfiguration();

                    //Initialize parameters from linked configuration
                    InitializeFromLinkedParamConfiguration();

                    gpHandlerObj.Ps3Interpreter.SetMonitoredSettingsParameters(_monitoredSettingsParamList);
                }
            }
            catch (Exception)
            {
                // Method must never fail
            }
        }

        /// <summary>
        /// Updates all parameter values of the current configuration to the gp.
        /// </summary>
        /// 
        public void UpdateParameterValuesToGp()
        {
            try
            {
                if (gpHandlerObj.Ps3Interpreter.ParameterMnemos != null)
                {
                    var listOfDeviceParameter = gpHandlerObj.GetCurrentConfiguration().GetParameters();
                    foreach (var deviceParameter in listOfDeviceParameter)
                    {
                        gpHandlerObj.ParamValueHandler.UpdateValueToGp(deviceParameter);
                    }
                }
            }
            catch (Exception)
            {
                // Method must never fail
            }
        }

        /// <summary>
        /// Reads parameter values from Drive and updates the value on model.
        /// </summary>
        /// <param name="listParamsMnemoToUpdate"></param> List of parameter mnemo to update
        /// 
        public void UpdateParameters(object sender, List<string> listParamsMnemoToUpdate)
        {
            try
            {
                // Drive reads apply only while GP consistency is enabled. TopologyHandler switches
                // it off while it refreshes identification parameters.
                if (gpHandlerObj.GpConsistencyHandler.IsGpConsistencyEnable)
                {
                    // Empty Mnemos are skipped. A null entry throws on Equals, and because the
                    // catch sits outside the loop, the remaining Mnemos are not updated.
                    foreach (var sMnemo in listParamsMnemoToUpdate)
                    {
                        if (!sMnemo.Equals(string.Empty))
                        {
                            UpdateParameter(sender, sMnemo);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Method must never fail
            }
        }

        /// <summary>
        /// Reads parameter value from Drive and updates the value on model.
        /// </summary>
        /// <param name="sMnemo"></param> parameter Mnemo
        public void UpdateParameter(object sender, string sMnemo)
        {
            try
            {
                if (gpHandlerObj.DicoParamByMnemo.ContainsKey(sMnemo))
                {
                    // Parameters the interpreter monitors are skipped, except those in
                    // _monitoredSettingsParamList.
                    if (!(gpHandlerObj.Ps3Interpreter.GetMonitoredParameters().Contains(sMnemo)) || _monitoredSettingsParamList.Contains(sMnemo))
                    {
                        var paramType = gpHandlerObj.Ps3Interpreter.GetParameterType(sMnemo);
                        if (gpHandlerObj.DicoParamByMnemo[sMnemo] is DeviceParameter deviceParameter)
                        {
                            // The unit label is refreshed before the value attributes are rebuilt.
                            gpHandlerObj.UnitParamHandler.UpdateParameterUnit(deviceParameter);
                            UpdateParameter(paramType, deviceParameter);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Method must never fail
            }
        }

        /// <summary>
        /// Get the mutable parameters.
        /// </summary>
        /// <returns> List of parameter id that are mutable. </returns>
        public List<string> GetMutableParameterIds()
        {
            return _mutableParameterIds;
        }

        /// <summary>
        /// This method is used to reset any persisted attributes such as (AllowModification,
        /// ProcessParameterModified).
        /// This is required due to a defect in the Pm Brick.
        /// </summary>
        public void ResetAnyPersistedAttributes()
        {
            try
            {
                var applicativeStatesConfiguration = gpHandlerObj
                      ?.GetExtraDataParameterManagerPort()
                      ?.GetModel("Environment")
                      ?.GetConfiguration("ApplicativeState");
                var applicativeStateAttribute
                    = applicativeStatesConfiguration?.GetAttribute("AllowModification");

                // By Default allow modification of any identification parameter
                if ((applicativeStateAttribute != null) && applicativeStateAttribute.AsBoolean() == false)
                {
                    // The attribute is written only when it differs, so no change is raised when
                    // it is already true.
                    applicativeStateAttribute.ChangeFrom(this, true, true);
                }

                applicativeStateAttribute
                    = applicativeStatesConfiguration?.GetAttribute("ProcessParameterModified");
                if ((applicativeStateAttribute != null) && applicativeStateAttribute.AsBoolean())
                {
                    // ProcessParameterModified is forced back to false, again only when it is
                    // currently true.
                    applicativeStateAttribute.ChangeFrom(this, false, true);
                }
            }
            catch (Exception)
            {
                // Method must never fail
            }
        }

        /// <summary>
        /// Resets the read only property of the gating off parameters outside the advanced ethernet groups.
        /// </summary>
        public void ResetReadOnlyPropertyOfParameters()
        {
            try
            {
                if (gpHandlerObj != null)
                {
                    var ramParameters = gpHandlerObj.GetCurrentConfiguration().GetParameters();
                    var pmBrick = gpHandlerObj.GetParametersManagerBrick();
                    var ethernetParameterGroup = pmBrick.GetModel("DeviceParameters");
                    // ToList makes a new list, so adding the master group below leaves the group's
                    // own parameters untouched.
                    var ethernetParameterAdvancedGroupParameters = ethernetParameterGroup?.GetGroup("EthernetParameterAdvancedGroup")?.GetParameters().ToList();
                    var ethernetParameterMasterGroupParameters = ethernetParameterGroup?.GetGroup("EthernetParameterAdvancedMasterGroup")?.GetParameters().ToList();
                    if (ethernetParameterMasterGroupParameters != null)
                    {
                        // If the advanced group is missing, the list stays null and nothing is
                        // reset, even when the master group exists.
                        ethernetParameterAdvancedGroupParameters?.AddRange(ethernetParameterMasterGroupParameters);
                    }
                    if ((ramParameters != null) && ethernetParameterAdvancedGroupParameters != null)
                    {
                        GetAttribute(ramParameters, ethernetParameterAdvancedGroupParameters);
                    }
                }
            }
            catch (Exception)
            {
                // Method must never fail
            }
        }

        /// <summary>
        /// Retrieve the number of decimal place value of the given mnemo.
        /// </summary>
        /// <param name="sMnemo"> Mnemo name as input </param>
        /// <returns>returns the parameter number of decimal place.</returns>
        public uint GetParameterNbDecimalValue(string sMnemo)
        {
            return gpHandlerObj.Ps3Interpreter.GetParameterNumberOfDecimal(sMnemo);
        }

        /// <summary>
        /// Resets the read only property of the gating off parameters.
        /// </summary>
        /// <param name="ramParameters"></param> Parameters the configuration linked with the parameters.
        /// <param name="ethernetParameterAdvancedGroupParameters"></param> Parameters of the advanced ethernet groups, left unchanged.
        private void GetAttribute(IList<IParameter> ramParameters, List<IParameter> ethernetParameterAdvancedGroupParameters)
        {
            foreach (var parameter in ramParameters)
            {
                var valueAttribute = parameter?.GetAttribute("Value");
                var mutableValueAttribute = parameter?.GetAttribute("MutableValue");
                var readOnlyAttribute = valueAttribute?.GetProperty("ReadOnly");

                // ReadOnly is only ever flipped from true to false, and only for GatingOff
                // parameters outside the two advanced Ethernet groups. Contains uses the default
                // equality of the parameter objects. A null parameter yields null attributes and
                // is skipped.
                if (!ethernetParameterAdvancedGroupParameters.Contains(parameter) && mutableValueAttribute != null &&
                    mutableValueAttribute.AsString().Equals("GatingOff") &&
                    readOnlyAttribute != null && readOnlyAttribute.AsBoolean())
                {
                    readOnlyAttribute.ChangeFrom(this, false, true);
                }
            }
        }

        /// <summary>
        /// This method will update the parameter by type.
        /// </summary>
        /// <param name="paramType">Type of parameter</param>
        /// <param name="deviceParameter">Parameter mnemo</param>
        private void UpdateParameter(AtlasParameter.EnumType paramType, DeviceParameter deviceParameter)
        {
            switch (paramType)
            {
                case AtlasParameter.EnumType.SIMPLE:
                case AtlasParameter.EnumType.MIXED:
                    UpdateSimpleAndMixedParameter(deviceParameter);
                    break;
                case AtlasParameter.EnumType.ENUM:
                case AtlasParameter.EnumType.ENUM_MIXED:
                    UpdateEnumerateParameterAttributes(deviceParameter);
                    break;
                case AtlasParameter.EnumType.REGISTER:
                    UpdateRegisterParameterAttribute(deviceParameter);
                    break;
                // NONE and any type not listed leave the parameter untouched.
                case AtlasParameter.EnumType.NONE:
                default:
                    return;
            }
        }

        /// <summary>
        /// Initializes the parameters and setting the attributes with existing model configurations for Visibility configuration.
        /// </summary>
        private void InitializeFromLinkedParamConfiguration()
        {
            // Get the visibility configuration
            var visibilityConfiguration = gpHandlerObj.GetParametersManagerBrick().GetModel("DeviceParameters")?.GetConfiguration("ParameterVisibility");

            if (visibilityConfiguration != null)
            {
                // Get the parameters from visibility configuration
                var visibilityParameters = visibilityConfiguration.GetParameters();

                InitializeParameters(visibilityParameters);
            }
        }

        /// <summary>
        /// Initializes the parameters and setting the attributes with existing model configurations.
        /// </summary>
        private void InitializeFromCurrentConfiguration()
        {
            // Get the parameters from the current configuration
            var currentConfigurationParameters = gpHandlerObj.GetCurrentConfiguration().GetParameters();

            InitializeParameters(currentConfigurationParameters);
        }

        /// <summary>
        /// Initializes the parameters and setting the attributes with existing model configurations and update to PM brick.
        /// </summary>
        /// <param name="parametersConfiguration">Parameter configuration whose parameters will be initialized</param>
        private void InitializeParameters(IList<IParameter> parametersConfiguration)
        {
            foreach (var parameter in parametersConfiguration)
            {
                if (parameter is DeviceParameter deviceParameter)
                {

                    var key = parameter.Id;
                    if (deviceParameter.HasLinkedAttributes())
                    {
                        var linkedParam = deviceParameter.GetAttributeValue("Mnemo");
                        // A linked parameter is looked up in the interpreter by its Mnemo
                        // attribute value. If that value is null, the Id is used instead.
                        key = linkedParam != null ? linkedParam.ToString() : parameter.Id;
                    }
                    // Get the DTM model parameter
                    // then copy the DTM model parameter mnemo to Camel case mnemo
                        if (gpHandlerObj.Ps3Interpreter.ParameterMnemos.Contains(key))
                    {
                        var atlasParameter = gpHandlerObj.Ps3Interpreter.GetParameterInfo(key);
                        if (atlasParameter != null)
                        {
                            // Mnemo takes the interpreter's spelling before it is used as the
                            // dictionary key. UpdateParameterUnit also uses it as the unit key for
                            // linked parameters.
                            deviceParameter.Mnemo = atlasParameter.Mnemo;

                            if (!gpHandlerObj.DicoParamByMnemo.ContainsKey(deviceParameter.Mnemo))
                            {
                                gpHandlerObj.DicoParamByMnemo.Add(deviceParameter.Mnemo, parameter);
                            }

                            gpHandlerObj.ParamVisibilityHandler.InitializeParameterForVisibilityMgmt(deviceParameter);

                            //Monitor HW attribute Change
                            deviceParameter.AttributeChanged += ParameterAttributeHasChanged;

                            //Initialize Unit
                            gpHandlerObj.UnitParamHandler.UpdateParameterUnit(deviceParameter);

                            //Initialize Parameter Value
                            if (InitializeParameterValues(deviceParameter, atlasParameter.CurrentValue))
                            {
                                // Mutability and range are set only when value initialization
                                // succeeded.
                                UpdateMutableAttribute(deviceParameter);
                                UpdateParametersRangeValue(deviceParameter);
                            }
                            
                        }
                    }
                }
            }
        }

        /// <summary>
        /// update HW parameter value
        /// </summary>
        /// <param name="sender">target of change</param>
        /// <param name="e">change edata</param>
        private void ParameterAttributeHasChanged(object sender, AttributeChangedEventArgs e)
        {
            //Get the current parameter
            var currentParameter = sender as DeviceParameter;
            if (currentParameter != null)
            {
                // change displayed value whenever user change value to Update with drop down updation paramvalue
                if (e.AttributeName == "DisplayedFactoryValue")
                {
                    gpHandlerObj.ParamValueAttributeHandler.UpdateValueAttributes(currentParameter);
                }
            }
        }

        /// <summary>
        /// This method will initialize the parameters.
        /// </summary>
        /// <param name="deviceParameter"></param> Device Parameter
        /// <param name="currentValue"></param> current value
        /// <returns></returns> Returns true if operation was successful; otherwise false.
        private bool InitializeParameterValues(DeviceParameter deviceParameter, long currentValue)
        {
            return gpHandlerObj.ParamValueHandler.InitializeParameterValues(deviceParameter, currentValue);
        }

        /// <summary>
        /// This method will update the parameter range value.
        /// </summary>
        /// <param name="deviceParameter"></param> DeviceParameter
        private void UpdateParametersRangeValue(DeviceParameter deviceParameter)
        {
            gpHandlerObj.ParamRangeHandler.UpdateParametersRange(deviceParameter);
        }

        /// <summary>
        /// Update the parameter mutable status based on the mutable Value in MMDB.
        /// </summary>
        /// <param name="deviceParameter"></param> DeviceParameter
        private void UpdateMutableAttribute(DeviceParameter deviceParameter)
        {
            var mutableValueName = "MutableValue";
            var mutableValueAttribute = deviceParameter.GetAttribute(mutableValueName);
            // A linked parameter with no MutableValue of its own borrows the one from the
            // parameter registered under its Mnemo.
            if (mutableValueAttribute == null && deviceParameter.HasLinkedAttributes())
            {
                var linkedParamMnemo = deviceParameter.Mnemo;

                // This indexer cannot miss. InitializeParameters adds the Mnemo to
                // DicoParamByMnemo before it calls UpdateMutableAttribute. The entry may be this
                // same parameter, in which case the fallback finds no MutableValue either.
                var originalParam = gpHandlerObj.DicoParamByMnemo[linkedParamMnemo];
                if (originalParam != null)
                {
                    mutableValueAttribute = originalParam.GetAttribute(mutableValueName);
                }
            }

            string mutableValue = mutableValueAttribute != null ? mutableValueAttribute.AsString() : null;

            if (!string.IsNullOrEmpty(mutableValue))
            {
                // Check whether parameter is mutable based on attribute 'Value' in MMDB.

                if (mutableValue == "GatingOff")
                {
                    // Reached only for an exact, case-sensitive "GatingOff". Any other value
                    // leaves the parameter as it is, and GatingOffStatus is never set back to
                    // false here.
                    deviceParameter.GatingOffStatus = true;
                    var id = deviceParameter.Id;
                    _mutableParameterIds.Add(id);
                }
            }
        }

        /// <summary>
        /// This method is used to update Value for simple and mixed parameter.
        /// </summary>
        /// <param name="parameter"> Parameter to update.</param>
        private void UpdateSimpleAndMixedParameter(DeviceParameter parameter)
        {
            // Minimum and maximum are refreshed before the range. In every update path the model
            // value is written last.
            gpHandlerObj.ParamMinimumValueHandler.UpdateValue(parameter);
            gpHandlerObj.ParamMaximumValueHandler.UpdateValue(parameter);

            gpHandlerObj.ParamDisplayValueHandler.UpdateFactoryValue(parameter);
            gpHandlerObj.ParamRangeHandler.UpdateParametersRange(parameter);
            gpHandlerObj.ParamValueHandler.UpdateModelValue(parameter);
        }

        /// <summary>
        /// This method is used to update attribute for enumerate parameters.
        /// </summary>
        /// <param name="parameter"> Parameter to update.</param>
        private void UpdateEnumerateParameterAttributes(DeviceParameter parameter)
        {
            gpHandlerObj.ParamRangeHandler.UpdateParametersRange(parameter);
            gpHandlerObj.ParamDisplayValueHandler.UpdateFactoryValue(parameter);
            gpHandlerObj.ParamValueHandler.UpdateModelValue(parameter);
        }

        /// <summary>
        /// This method is used to update label attribute for register parameters.
        /// </summary>
        /// <param name="parameter"> Parameter to update.</param>
        private void UpdateRegisterParameterAttribute(DeviceParameter parameter)
        {
            gpHandlerObj.ParamDisplayValueHandler.UpdateFactoryValue(parameter);
            gpHandlerObj.ParamValueHandler.UpdateModelValue(parameter);
        }
    }

    /// <summary>
    /// Handler responsible of drive toopology
    /// </summary>
    public class TopologyHandler
    {
        private SystemDeviceBrick _systemDevice;
        private readonly OperationHandlers.GpHandler _gpHandlerObj;
        private const string SetCurrentControlParameters = "SetCurrentControlParameters";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="gpHandler">General parameter handler</param>
        /// <exception cref="NullReferenceException">gp hamdler object is null</exception>
        public TopologyHandler(OperationHandlers.GpHandler gpHandler)
        {
            _gpHandlerObj = gpHandler ?? throw new NullReferenceException("GpHandler object can not be null.");
        }

        /// <summary>
        /// Initialize the topology handler
        /// </summary>
        public void Initialize()
        {
            // If the system device is not a SystemDeviceBrick, no subscription is made and
            // TopologyApplied never runs.
            _systemDevice = _gpHandlerObj.GetSystemDevice() as SystemDeviceBrick;
            if (_systemDevice != null)
            {
                _systemDevice.TopologyApplied += TopologyApplied;
            }
        }

        /// <summary>
        ///Releaser the topology handler
        /// </summary>
        public void ReleaseHandler()
        {
            if (_systemDevice != null)
            {
                _systemDevice.TopologyApplied -= TopologyApplied;
            }
        }

        /// <summary>
        /// Retrieves Topology Modified flag Status.
        /// </summary>
        /// <returns> Value of flag true while the topology is being applied; false otherwise.</returns>
        public bool IsModifyTopologyInProgress { get; private set; }

        /// <summary>
        /// Topology apply handler
        /// </summary>
        private void TopologyApplied()
        {
            if ((_systemDevice != null) && _systemDevice.IsTopologyInitialized)
            {
                // The flag is set only around the identification and consistency updates in this
                // block.
                IsModifyTopologyInProgress = true;
                // update the identification parameter
                if (IsReferenceChanged())
                {
                    // When the reference changed and a current configuration exists, device
                    // identification is refreshed twice: here and again below.
                    _gpHandlerObj.IdentificationParamHandler.UpdateDeviceIdentificationParameters();
                }
                // Consistency is switched off whenever it is on, or when the mode changes, so
                // UpdateParameters ignores drive reads during the refresh. The block below always
                // switches it back on.
                if (_systemDevice.ModeChangingBetweenStandardAndExpert || _gpHandlerObj.GpConsistencyHandler.IsGpConsistencyEnable)
                {
                    _gpHandlerObj.GpConsistencyHandler.DisableConsistency();
                }
                if (_gpHandlerObj.GetCurrentConfiguration() != null)
                {
                    _gpHandlerObj.IdentificationParamHandler.UpdateDeviceIdentificationParameters();
                    _gpHandlerObj.IdentificationParamHandler.UpdateFirmwareIdentificationParameter();
                }
                //update the consistency
                if (!_gpHandlerObj.GpConsistencyHandler.IsGpConsistencyEnable)
                {
                    _gpHandlerObj.GpConsistencyHandler.EnableConsistency();
                }
                IsModifyTopologyInProgress = false;
            }
            else
            {
                // Before topology initialization, only the flag is set; EnableConsistency is not
                // called.
                _gpHandlerObj.GpConsistencyHandler.IsGpConsistencyEnable = true;
            }

            // This runs on both branches, and only when the service is registered as synchronous.
            if (_systemDevice?.Kernel?.ServicesManager?
                        .SynchronousServiceRegistered(SetCurrentControlParameters)==true)
            {
                _systemDevice?.Kernel?.ServicesManager?.ExecuteInternalService(SetCurrentControlParameters);
            }

            // Update Topology created 
            var topologyCreatedAttribute = _gpHandlerObj
                                                ?.GetExtraDataParameterManagerPort()
                                                ?.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#TopologyCreated");
            // TopologyCreated is set to true after every TopologyApplied event, initialized or
            // not. A missing attribute simply ends the handler.
            if (topologyCreatedAttribute == null)
            {
                return;
            }
            topologyCreatedAttribute.ChangeFrom(this, true);    
        }

        /// <summary>
        /// Update reference for the drive
        /// </summary>
        /// <returns>reference updation status</returns>
        private bool IsReferenceChanged()
        {
            var isValueChanged = false;
            // Both values are always compared. A difference in either NCD or SCAL reports a
            // change.
            if (_gpHandlerObj.ParamValueHandler.GetCurrentValue("NCD") != _gpHandlerObj.IdentificationParamHandler.GetValue("Drive_NCD"))
            {
                isValueChanged = true;
            }
            if (_gpHandlerObj.ParamValueHandler.GetCurrentValue("SCAL") != _gpHandlerObj.IdentificationParamHandler.GetValue("Drive_SCAL"))
            {
                isValueChanged = true;
            }
            return isValueChanged;
        }
    }

    /// <summary>
    /// This class is responsible for unit parameter handler. 
    /// </summary>
    public class UnitParameterHandler
    {
        private readonly Dictionary<string, IParameter> unitParameterById;
        private readonly ParametersManagerBrick pmBrickInstance;
        private readonly OperationHandlers.GpHandler gpHandlerObj;

        /***************************************************************
         *                     Constructor & Destructor                *
         ***************************************************************/

        public UnitParameterHandler(ParametersManagerBrick pmBrick, OperationHandlers.GpHandler gpHandler)
        {
            gpHandlerObj = gpHandler ?? throw new NullReferenceException("GpHandler object can not be null.");
            unitParameterById = new Dictionary<string, IParameter>();
            pmBrickInstance = pmBrick;
            // Initialize runs inside the constructor and dereferences pmBrick, so a null brick
            // throws from here.
            Initialize();
        }

        /// <summary>
        /// Get the unit label value for the given unit id.
        /// </summary>
        /// <param name="unitId"> Unit id whose label needs to be fetched.</param>
        /// <returns></returns> Unit label value.
        public string GetValue(string unitId)
        {
            var unitValue = string.Empty;
            try
            {
                // A null unitId makes ContainsKey throw ArgumentNullException. That exception is
                // caught, so the result is an empty string, the same as for an unknown id.
                if (unitParameterById != null && unitParameterById.ContainsKey(unitId))
                {
                    var unitLabelAttribute = unitParameterById[unitId]?.GetAttribute("ShortLabel");
                    if (unitLabelAttribute != null)
                    {
                        unitValue = unitLabelAttribute.AsString();
                    }
                }
            }
            catch (Exception)
            {
                // Method must never fail
            }

            return unitValue;
        }

        /// <summary>
        /// Update the parameter unit label value.
        /// </summary>
        /// <param name="deviceParameter"> Device parameter of which unit label needs to be updated.</param>
        public void UpdateParameterUnit(DeviceParameter deviceParameter)
        {
            try
            {
                if (deviceParameter != null)
                {
                    var key = deviceParameter.Id;
                    if (deviceParameter.HasLinkedAttributes())
                    {
                        // For linked parameters, Mnemo must already hold the interpreter's
                        // spelling, which ParameterHandler.InitializeParameters assigns before it
                        // calls this method.
                        key = deviceParameter.Mnemo;
                    }
                    var unitId = gpHandlerObj.Ps3Interpreter.GetParameterUnitId(key);
                    var unitLabelValue = GetValue(unitId);
                    // An empty label leaves the previous UnitLabel in place.
                    if (!string.IsNullOrEmpty(unitLabelValue))
                    {
                        deviceParameter.UnitLabel = unitLabelValue;
                    }
                }
            }
            catch (Exception)
            {
                // Method must never fail
            }
        }

        /// <summary>
        /// Retrieves the unit label of the given parameter.
        /// </summary>
        /// <param name="parameter"> Parameter whose unit label needs to be fetched.</param>
        /// <returns></returns> Unit label.
        public string GetParameterUnitId(IParameter parameter)
        {
            // This returns the unit's short label, not its id, or an empty string. It always looks
            // up by parameter Id, even for linked parameters.
            var unitId = string.Empty;
            if (parameter != null)
            {
                try
                {
                    var id = gpHandlerObj.Ps3Interpreter.GetParameterUnitId(parameter.Id);
                    if (!string.IsNullOrEmpty(id))
                    {
                        unitId = GetValue(id);
                    }
                }
                catch (Exception)
                {
                    // Method must never fail
                }
            }

            return unitId;
        }

        /// <summary>
        /// Initialize the unit parameter dictionary holding all unit parameters.
        /// </summary>
        private void Initialize()
        {
            // Without a UNITS configuration the map stays empty, and every lookup yields an empty
            // string.
            var unitsConfiguration = pmBrickInstance.GetModel("DeviceParameters")?.GetConfiguration("UNITS");
            if (unitsConfiguration != null)
            {
                foreach (var unitParameter in unitsConfiguration.GetParameters())
                {
                    // The first unit parameter for each id is kept.
                    if (!unitParameterById.ContainsKey(unitParameter.Id))
                    {
                        unitParameterById.Add(unitParameter.Id, unitParameter);
                    }
                }
            }
        }
    }
}
