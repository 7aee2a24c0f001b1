/*
 * Keeps device parameters from two named groups of the DeviceParameters model under watch, and
 * rebuilds their displayed value whenever their Value attribute changes. InitializeHandler
 * subscribes to every parameter of those groups and their subgroups, records each parameter id
 * once, and maps each Value attribute to its Mnemo text. The change handler later reads that map.
 * Separately, GetMonitoringParameterDictionary lazily builds a lookup from the DISP_Monitoring
 * group's leaf subgroups to their parameters by id. ReleaseHandler detaches every handler and
 * empties both maps.
 */
using System;
using System.Collections.Generic;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Parameters;
using RENLAVO.SysDev.Architecture;

namespace AtsOptimumParameterManager
{
    public class MonitoringParameterHandler : BaseHandler
    {
        /// <summary>
        /// Null when the brick passed in is not an AtlasParameterManagerBrick, because of the as
        /// cast; the change handler then does nothing.
        /// </summary>
        private readonly AtlasParameterManagerBrick pmBrickInstance;
        /// <summary>
        /// Held for the whole recursive subscription walk. C# locks are reentrant, so the nested
        /// calls for subgroups take it again on the same thread without blocking.
        /// </summary>
        private readonly object _accessLock = new object();
        /// <summary>
        /// Maps each Value attribute to the Mnemo string read when it was subscribed. The change
        /// handler uses it to recognise monitored attributes and find their mnemo, and release uses
        /// it to unsubscribe.
        /// </summary>
        private readonly Dictionary<IAttribute, string> _dicoParamMnemoByAttribute;
        /// <summary>
        /// Ids of parameters already subscribed, so a parameter that appears in both groups, or is
        /// reached twice, gets only one handler.
        /// </summary>
        private readonly List<string> _monitoredParameters = new List<string>();
        /// <summary>
        /// Null until the first GetMonitoringParameterDictionary call. The outer key is a leaf
        /// group id and the inner key is a parameter id.
        /// </summary>
        private Dictionary<string, Dictionary<string, IParameter>> _monitoringParameterDictionary;
        public MonitoringParameterHandler(ParametersManagerBrick pmBrick) : base(pmBrick)
        {
            pmBrickInstance = pmBrick as AtlasParameterManagerBrick;
            _dicoParamMnemoByAttribute = new Dictionary<IAttribute, string>();
        }
        public override void InitializeHandler()
        {
            base.InitializeHandler();
            // Groups are walked in this order, so a parameter already met in the first group is
            // skipped in the second.
            AddAndSubscribeToMonitoringParameters("MonitoringParameterList");
            AddAndSubscribeToMonitoringParameters("DISP_MainGfxMenu");
        }
        public override void ReleaseHandler()
        {
            try
            {
                base.ReleaseHandler();
                if (_dicoParamMnemoByAttribute != null)
                {
                    // Handlers are detached before Clear, because once the keys are gone there is
                    // no way left to reach the attributes and unsubscribe.
                    foreach (IAttribute attribute in _dicoParamMnemoByAttribute.Keys)
                    {
                        if (attribute != null)
                        {
                            attribute.ValueChanged -= MonitoredValueValueChanged;
                        }
                    }
                    _dicoParamMnemoByAttribute.Clear();
                }

                if (_monitoringParameterDictionary != null)
                {
                    foreach (Dictionary<string, IParameter> paramDic in _monitoringParameterDictionary.Values)
                    {
                        paramDic.Clear();
                    }
                    _monitoringParameterDictionary.Clear();
                }
            }
            catch (Exception)
            {
            }
        }
        public Dictionary<string, Dictionary<string, IParameter>> GetMonitoringParameterDictionary()
        {
            try
            {
                // Built only once, and later calls return the same instance. An exception during
                // the build is swallowed and leaves the dictionary partly filled.
                if (_monitoringParameterDictionary == null)
                {
                    _monitoringParameterDictionary =
                        new Dictionary<string, Dictionary<string, IParameter>>();
                    InitializeMonitoringParameterDictionary();
                }
            }
            catch (Exception)
            {
            }
            return _monitoringParameterDictionary;
        }
        public List<string> GetMonitoredParameters()
        {
            return _monitoredParameters;
        }
        private void InitializeMonitoringParameterDictionary()
        {
            // A missing model or group yields null here. PopulateMonitoringGroups tolerates this
            // and the dictionary stays empty.
            IGroup group = PmBrickInstance?.GetModel("DeviceParameters")?.GetGroup("DISP_Monitoring");

            PopulateMonitoringGroups(group);
        }
        /// <summary>
        /// Descends to the leaves, so only groups without subgroups become keys. For example,
        /// DISP_Monitoring with subgroups A (holding A1 and A2) and B (holding none) gives keys A1,
        /// A2 and B. If DISP_Monitoring has no subgroups, it becomes the single key itself.
        /// </summary>
        private void PopulateMonitoringGroups(IGroup group)
        {
            IList<IGroup> subgroups = group?.GetSubgroups();
            if (subgroups != null && subgroups.Count > 0)
            {
                foreach (IGroup subgroup in group.GetSubgroups())
                {
                    PopulateMonitoringGroups(subgroup);
                }
            }
            else
            {
                PopulateMonitoringGrp(group);
            }
        }
        private void PopulateMonitoringGrp(IGroup group)
        {
            // A leaf id that is already present keeps its first entry, so a repeated id adds
            // nothing.
            if (group != null && !_monitoringParameterDictionary.ContainsKey(group.Id))
            {
                Dictionary<string, IParameter> monitoringParameters = new Dictionary<string, IParameter>();
                _monitoringParameterDictionary.Add(group.Id, monitoringParameters);
                PopulateListOfMonitoringParams(group, monitoringParameters);
            }
        }
        /// <summary>
        /// Flattens the parameters of a group and of any nested subgroups into one dictionary.
        /// Reached from a leaf, the subgroup branch finds nothing to do.
        /// </summary>
        private void PopulateListOfMonitoringParams(IGroup group, Dictionary<string, IParameter> monitoringParameters)
        {
            AddGroupParametersToMonitoringParameters(group, monitoringParameters);
            if (group.GetSubgroups().Count > 0)
            {
                foreach (IGroup subgroup in group.GetSubgroups())
                {
                    PopulateListOfMonitoringParams(subgroup, monitoringParameters);
                }
            }
        }
        private void AddGroupParametersToMonitoringParameters(IGroup group, Dictionary<string, IParameter> monitoringParameters)
        {
            IList<IParameter> parameters = group.GetParameters();
            foreach (IParameter parameter in parameters)
            {
                // The first parameter with a given id wins, and later duplicates are ignored
                // instead of making Add throw.
                if (!monitoringParameters.ContainsKey(parameter.Id))
                {
                    monitoringParameters.Add(parameter.Id, parameter);
                }
            }
        }
        private void AddAndSubscribeToMonitoringParameters(string groupName)
        {
            lock (_accessLock)
            {
                if (!string.IsNullOrEmpty(groupName))
                {
                    // Each subgroup is looked up again by its id through the model, so a subgroup
                    // whose id GetGroup cannot resolve is skipped together with its parameters.
                    IGroup group = PmBrickInstance?.GetModel("DeviceParameters")?.GetGroup(groupName);
                    if (group != null)
                    {
                        IList<IParameter> parameters = group.GetParameters();
                        foreach (IParameter parameter in parameters)
                        {
                            AddAndSubscribeEachParameterToMonitoringParameters(parameter);
                        }

                        if (group.GetSubgroups().Count > 0)
                        {
                            foreach (IGroup subgroup in group.GetSubgroups())
                            {
                                AddAndSubscribeToMonitoringParameters(subgroup.Id);
                            }
                        }
                    }
                }
            }
        }
        private void AddAndSubscribeEachParameterToMonitoringParameters(IParameter parameter)
        {
            if (parameter != null)
            {
                string parameterId = parameter.Id;
                if (!_monitoredParameters.Contains(parameterId))
                {
                    // The id is recorded before subscribing, so a repeated id anywhere in the walk
                    // never attaches a second handler.
                    _monitoredParameters.Add(parameterId);
                    IExtendedAttribute valueAttribute = parameter.GetAttribute("Value");
                    string mnemoValue = parameter.GetAttribute("Mnemo").AsString();
                    if (!_dicoParamMnemoByAttribute.ContainsKey(valueAttribute))
                    {
                        _dicoParamMnemoByAttribute.Add(valueAttribute, mnemoValue);
                    }
                    valueAttribute.ValueChanged += MonitoredValueValueChanged;
                    if (valueAttribute.Range != null)
                    {
                        valueAttribute.Range.CheckRangeEnabled = false;
                    }
                }
            }
        }
        /// <summary>
        /// Ignores changes while the model is loading, before the topology is initialised, or while
        /// translations load. The lifted comparison with false is also false when pmBrickInstance
        /// is null, so that case is skipped too. Only attributes in the mnemo map that belong to a
        /// DeviceParameter are handled.
        /// </summary>
        private void MonitoredValueValueChanged(object sender, IAttribute attribute)
        {
            ISystemDevice systemDevice = GetSystemDevice();
            if (pmBrickInstance?.ModelLoadingInProgress == false &&
                systemDevice != null && systemDevice.IsTopologyInitialized &&
                !systemDevice.IsLoadingTranslations)
            {
                IParameter parameter = attribute.Parent as IParameter;
                if (_dicoParamMnemoByAttribute.ContainsKey(attribute))
                {
                    if (parameter is CommonParameterTemplates.DeviceParameter deviceParameter)
                    {
                        if (attribute is IEnumAttribute)
                        {
                            // For enum values, the displayed text and the unit label are joined by
                            // a single space, so an empty unit label leaves a trailing space.
                            deviceParameter.DisplayedValue = attribute.AsDisplayedValue() + " " + deviceParameter.UnitLabel;
                        }
                        else
                        {
                            string mnemo = _dicoParamMnemoByAttribute[attribute];
                            if (pmBrickInstance != null)
                            {
                                // Other attributes are turned into a raw long through their stored
                                // mnemo, and the brick then formats that long for display.
                                long value = pmBrickInstance.GetParameterValue(mnemo, attribute);
                                deviceParameter.DisplayedValue = pmBrickInstance.GetParameterDisplayValue(deviceParameter, value);
                            }
                        }
                    }
                }
            }
        }
    }
}
