/*
 * Keeps the display text of monitored device parameters current, and builds on demand a
 * per-subgroup index of the parameters under the "DISP_Monitoring" group. InitializeHandler walks
 * two named groups of the "DeviceParameters" model and their subgroups, recording each parameter
 * id once and attaching MonitoredValueValueChanged to its "Value" attribute. When such a value
 * changes, the handler rewrites the parameter's DisplayedValue, but only while the model, topology
 * and translations are settled. ReleaseHandler detaches those handlers and empties both
 * dictionaries. The id list, the attribute-to-mnemo map and the lazily built index are shared by
 * these methods.
 */
using CommonParameterTemplates;
using ParametersManager.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Parameters;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ats48PlusParameterManager
{
    public class MonitoringParameterHandler : BaseHandler
    {
        /// <summary>
        /// The constructor's brick cast to AtlasParameterManagerBrick, or null for any other brick
        /// type. When null, `pmBrickInstance?.ModelLoadingInProgress == false` compares a null
        /// bool? with false and yields false, so no display update is made at all.
        /// </summary>
        private readonly AtlasParameterManagerBrick pmBrickInstance;
        /// <summary>
        /// Maps each subscribed "Value" attribute to its parameter's "Mnemo" text. The change
        /// handler uses it both to accept an attribute and to fetch the mnemo passed to
        /// GetParameterValue.
        /// </summary>
        private readonly Dictionary<IAttribute, string> _dicoParamMnemoByAttribute;
        /// <summary>
        /// Parameter ids already subscribed. A parameter found in both groups, or in a group and
        /// one of its subgroups, is therefore subscribed only once.
        /// </summary>
        private readonly List<string> _monitoredParameters = new List<string>();
        /// <summary>
        /// Null until the first GetMonitoringParameterDictionary call. The keys are the ids of the
        /// direct subgroups of "DISP_Monitoring".
        /// </summary>
        private Dictionary<string, Dictionary<string, IParameter>> _monitoringParameterDictionary;
        /// <summary>
        /// The monitor is reentrant, so the recursive subgroup walk re-acquires this lock on the
        /// same thread without deadlock.
        /// </summary>
        private readonly object _accessLock = new object();
        public MonitoringParameterHandler(ParametersManagerBrick pmBrick) : base(pmBrick)
        {
            pmBrickInstance = pmBrick as AtlasParameterManagerBrick;
            _dicoParamMnemoByAttribute = new Dictionary<IAttribute, string>();
        }
        public override void InitializeHandler()
        {
            base.InitializeHandler();
            // "MonitoringParameterList" is walked first. A parameter that also appears under
            // "DISP_MainGfxMenu" keeps the subscription made there and is skipped on the second
            // walk.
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
                    foreach (IAttribute attribute in _dicoParamMnemoByAttribute.Keys)
                    {
                        if (attribute != null)
                        {
                            // Detaches from each attribute recorded in the map, so released
                            // attributes no longer call back into this handler.
                            attribute.ValueChanged -= MonitoredValueValueChanged;
                        }
                    }
                    _dicoParamMnemoByAttribute.Clear();
                }
                if (_monitoringParameterDictionary != null)
                {
                    foreach (Dictionary<string, IParameter> parameterDictionary in _monitoringParameterDictionary.Values)
                    {
                        parameterDictionary.Clear();
                    }
                    // The emptied dictionary stays non-null. A later
                    // GetMonitoringParameterDictionary call therefore returns it empty rather than
                    // rebuilding it.
                    _monitoringParameterDictionary.Clear();
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }
        /// <summary>
        /// Builds the index on first call only. If building throws, for example because
        /// "DISP_Monitoring" is absent and the group is null, the exception is swallowed. The empty
        /// or partly filled dictionary is then returned and kept, so the build is not attempted
        /// again.
        /// </summary>
        public Dictionary<string, Dictionary<string, IParameter>> GetMonitoringParameterDictionary()
        {
            try
            {
                if (_monitoringParameterDictionary == null)
                {
                    _monitoringParameterDictionary = new Dictionary<string, Dictionary<string, IParameter>>();
                    InitializeMonitoringParameterDictionary();
                }
            }
            catch (Exception)
            {
                // ignored
            }
            return _monitoringParameterDictionary;
        }
        public List<string> GetMonitoredParameters()
        {
            // Returns the live list rather than a copy. Callers see ids added later and can change
            // the list.
            return _monitoredParameters;
        }

        /// <summary>
        /// Initialize monitoring parameter dictionary
        /// </summary>
        private void InitializeMonitoringParameterDictionary()
        {
            // Resolves to null when the model or the group is missing. PopulateMonitoringGrp then
            // throws on the null group, and the caller swallows the exception.
            IGroup monitoringGroup = PmBrickInstance?.GetModel("DeviceParameters")
                                                   ?.GetGroup("DISP_Monitoring");
            PopulateMonitoringGrp(monitoringGroup);
        }
        /// <summary>
        /// Find the group which describes the monitoring function
        /// to populate the dictionary
        /// </summary>
        private void PopulateMonitoringGrp(IGroup group)
        {
            foreach (IGroup subgroup in group.GetSubgroups())
            {
                // A repeated subgroup id keeps the entry built for the first subgroup with that
                // id.
                if (!_monitoringParameterDictionary.ContainsKey(subgroup.Id))
                {
                    Dictionary<string, IParameter> monitoringParameters = new Dictionary<string, IParameter>();
                    _monitoringParameterDictionary.Add(subgroup.Id, monitoringParameters);
                    // Flattens every parameter under this subgroup, at any depth, into one
                    // dictionary keyed by parameter id.
                    PopulateListOfMonitoringParams(subgroup, monitoringParameters);
                }
            }
        }
        /// <summary>
        /// Populate list of monitored parameters
        /// </summary>
        private void PopulateListOfMonitoringParams(IGroup group, Dictionary<string, IParameter> monitoringParameters)
        {
            // Both branches add the group's own parameters, and only groups with subgroups
            // recurse. The traversal is depth-first, and a parameter id seen twice keeps the first
            // parameter found.
            if (group.GetSubgroups().Count > 0)
            {
                foreach (IParameter parameter in group.GetParameters())
                {
                    if (!monitoringParameters.ContainsKey(parameter.Id))
                    {
                        monitoringParameters.Add(parameter.Id, parameter);
                    }
                }
                foreach (IGroup subgroup in group.GetSubgroups())
                {
                    PopulateListOfMonitoringParams(subgroup, monitoringParameters);
                }
            }
            else
            {
                foreach (IParameter parameter in group.GetParameters())
                {
                    if (!monitoringParameters.ContainsKey(parameter.Id))
                    {
                        monitoringParameters.Add(parameter.Id, parameter);
                    }
                }
            }
        }

        /// <summary>
        /// Read and subscribe the monitoring parameters
        /// </summary>
        /// <param name="groupName">Group of the monitoring parameters</param>
        private void AddAndSubscribeToMonitoringParameters(string groupName)
        {
            lock (_accessLock)
            {
                if (!string.IsNullOrEmpty(groupName))
                {
                    IGroup monitoringTreeGroup = PmBrickInstance?.GetModel("DeviceParameters")?.GetGroup(groupName);
                    if (monitoringTreeGroup != null)
                    {
                        foreach (IParameter iParameter in monitoringTreeGroup.GetParameters())
                        {
                            string paramId = iParameter.Id;
                            if (!_monitoredParameters.Contains(paramId))
                            {
                                _monitoredParameters.Add(paramId);
                                // Each listed parameter is assumed to carry "Value" and "Mnemo"
                                // attributes. A missing one throws here, and the exception leaves
                                // the lock and escapes to the caller.
                                IExtendedAttribute valueAttribute = iParameter.GetAttribute("Value");
                                string paramMnemo = iParameter.GetAttribute("Mnemo").AsString();
                                // Guards against the same attribute object being reached through
                                // two parameters with different ids. The handler is still attached
                                // for each id.
                                if (!_dicoParamMnemoByAttribute.ContainsKey(valueAttribute))
                                {
                                    _dicoParamMnemoByAttribute.Add(valueAttribute, paramMnemo);
                                }
                                valueAttribute.ValueChanged += MonitoredValueValueChanged;
                                if (valueAttribute.Range != null)
                                {
                                    // Turns off range checking on the subscribed value attribute
                                    // whenever it has a range.
                                    valueAttribute.Range.CheckRangeEnabled = false;
                                }
                            }
                        }
                        if (monitoringTreeGroup.GetSubgroups().Count > 0)
                        {
                            foreach (IGroup monitoringSubgroup in monitoringTreeGroup.GetSubgroups())
                            {
                                // Each subgroup is looked up again by its Id through the model's
                                // GetGroup and walked the same way. This re-enters the lock this
                                // thread already holds.
                                AddAndSubscribeToMonitoringParameters(monitoringSubgroup.Id);
                            }
                        }
                    }
                }
            }
        }
        private void MonitoredValueValueChanged(object sender, IAttribute attribute)
        {
            var systemDevice = GetSystemDevice();
            // Skips the update when the brick cast failed, the model is loading, there is no
            // system device, the topology is not initialized, or translations are loading.
            if (pmBrickInstance?.ModelLoadingInProgress == false && systemDevice != null &&
                systemDevice.IsTopologyInitialized && !systemDevice.IsLoadingTranslations)
            {
                var parameter = attribute.Parent as IParameter;
                // Acts only on attributes registered in the map whose parent is a DeviceParameter.
                // Other senders are ignored.
                if (_dicoParamMnemoByAttribute.ContainsKey(attribute) && parameter is DeviceParameter deviceParameter)
                {
                    if (attribute is IEnumAttribute)
                    {
                        // Enum values become their displayed text, a space, then the unit label.
                        // For example, text "T" with unit label "U" gives "T U".
                        deviceParameter.DisplayedValue = attribute.AsDisplayedValue() + " " + deviceParameter.UnitLabel;
                    }
                    else
                    {
                        string paramMnemo = _dicoParamMnemoByAttribute[attribute];
                        if (pmBrickInstance != null)
                        {
                            // Non-enum values are resolved through the brick by mnemo and then
                            // formatted by the brick for display.
                            var value = pmBrickInstance.GetParameterValue(paramMnemo, attribute);
                            deviceParameter.DisplayedValue = pmBrickInstance.GetParameterDisplayValue(deviceParameter, value);
                        }
                    }
                }
            }
        }
    }
}
