using System.Collections.Generic;
using CommonDtmInterfaces;
using CommonParameterTemplates;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Parameters;

namespace CommonDtmComponent.CommonDtmParameterManager
{
    /// <summary>
    ///     This class handles monitored parameters of deive.It subscribe for attribute value changed
    /// </summary>
    /// <remarks>
    ///     For more information on handlers, see <see cref="CommonDtmInterfaces.IHandler" />
    /// </remarks>
    public abstract class DtmMonitoringParameterHandler : IDtmMonitoringParameterHandler
    {
        /// <summary>
        /// Guards the recursive subscription walk; C# locks are reentrant, so the recursive calls
        /// do not deadlock.
        /// </summary>
        private readonly object _accessLock = new object();

        /// <summary>
        /// Keyed by the attribute object itself, this maps each Value attribute to its Mnemo and
        /// also marks which attributes are monitored.
        /// </summary>
        private readonly Dictionary<IAttribute, string> _dicoParamMnemoByAttribute;
        private readonly List<string> _monitoredParameters = new List<string>();
        /// <summary>
        /// Built lazily on first request and cleared on release, so after a release the next
        /// request rebuilds it.
        /// </summary>
        private Dictionary<string, Dictionary<string, IParameter>> _dictMonitoringParameterByGroup;

        /// <summary>Reference to the Base Handler Manager.</summary>
        private IBaseHandlerManager _baseHandlerManager;

        /// <summary>Interface to the Parameters Manager Brick.</summary>
        private ParametersManagerBrick _pmBrickInstance;

        /// <summary>
        /// Initile the DtmMonitoringParameterHandler by passing the Base Handler Manager 
        /// </summary>
        /// <param name="baseHandlerManager">Reference to the Base Handler Manager.</param>
        protected DtmMonitoringParameterHandler(IBaseHandlerManager baseHandlerManager)
        {
            _baseHandlerManager = baseHandlerManager;
            _dicoParamMnemoByAttribute = new Dictionary<IAttribute, string>();
        }

        /// <summary>
        /// Define the monitored descriptions groups in configuration file
        /// </summary>
        public abstract List<string> MonitoringParameterGroups { get; }

        /// <summary>
        ///     Define the monitored descriptions parameters groups in **configuration file** where the menu refer to
        /// </summary>
        /// <remarks>
        /// Eg. 'My Device' in 'MyDeviceDataMainMenu'
        /// </remarks>
        public abstract string MonitoringParametersForDisplayTab { get; }

        /// <summary>
        /// Gets or sets the list of monitored settings parameters.
        /// </summary>
        /// <value>
        /// The list of monitored settings parameters.
        /// </value>
        public abstract List<string> ListOfMonitoredSettingsParameters { get; }

        /// <summary>Get the monitored parameters list.</summary>
        /// <returns> IDs of the monitored parameters. </returns>
        public List<string> GetMonitoredParameters()
        {
            return _monitoredParameters;
        }

        /// <summary>
        ///     Initialize the DtmMonitoringParameterHandler.
        ///     - Clear the monitored parameters list
        ///     - Instantiate the Base Handler Manager
        ///     - All the attribute of the set of groups provided shall be loaded into the by Id attributes dictionary
        /// </summary>
        public void InitializeHandler()
        {
            try
            {
                // The brick is cached here for the display dictionary, which is built later.
                _pmBrickInstance = _baseHandlerManager.GetParametersManagerBrick();
                foreach (var descGrp in MonitoringParameterGroups)
                {
                    AddAndSubscribeToMonitoringParameters(descGrp);
                }
            }
#pragma warning disable 168
            catch (System.Exception ex)
#pragma warning restore 168
            {
                System.Diagnostics.Debug.WriteLine("Unable to subscribe to monitored values changed");
            }
            finally
            {
                // The list is passed once the groups have been walked, so the interpreter receives
                // the full set, or all that was subscribed before a group failed.
                _baseHandlerManager.DtmInterpreter.SetMonitoredParameters(_monitoredParameters);
                _baseHandlerManager.DtmInterpreter.SetMonitoredSettingsParameters(ListOfMonitoredSettingsParameters);
            }
        }

        /// <summary>
        /// Release the handler through Detaching events that were not detached yet in the handler
        /// Here the attributes Value changed event is released.
        /// </summary>
        public void ReleaseHandler()
        {
            try
            {
                if (_dicoParamMnemoByAttribute != null)
                {
                    foreach (IAttribute attribute in _dicoParamMnemoByAttribute.Keys)
                    {
                        if (attribute != null)
                        {
                            // Every attribute subscribed at initialization is a key here, so going
                            // over the keys detaches all of them.
                            attribute.ValueChanged -= MonitoredValueValueChanged;
                        }
                    }
                    _dicoParamMnemoByAttribute.Clear();
                }
                if (_dictMonitoringParameterByGroup != null)
                {
                    foreach (Dictionary<string, IParameter> dic in _dictMonitoringParameterByGroup.Values)
                    {
                        dic.Clear();
                    }
                    _dictMonitoringParameterByGroup.Clear();
                    _dictMonitoringParameterByGroup = null;
                }

                // After release, a value-change callback that still runs will throw on the null
                // manager.
                _baseHandlerManager = null;
            }
#pragma warning disable 168
            catch (System.Exception ex)
#pragma warning restore 168
            {
                System.Diagnostics.Debug.WriteLine("Unable to release DtmMonitoringParameterHandler");
            }
        }

        /// <summary>
        /// Gets a dictionary of the parameters of each group of description.
        /// </summary>
        /// <returns> Dictionary containing the parameters by group. </returns>
        public Dictionary<string, Dictionary<string, IParameter>> GetMonitoringParameterDictionary()
        {
            try
            {
                // The dictionary is created before it is filled; an exception while filling
                // discards it, so the next request rebuilds it.
                if (_dictMonitoringParameterByGroup == null)
                {
                    _dictMonitoringParameterByGroup = new Dictionary<string, Dictionary<string, IParameter>>();
                    InitializeMonitoringParameterDictionary();
                }
            }
#pragma warning disable 168
            catch (System.Exception ex)
#pragma warning restore 168
            {
                System.Diagnostics.Debug.WriteLine("Can't get GetMonitoringParameterDictionary");
                Dictionary<string, Dictionary<string, IParameter>> partialDictionary = _dictMonitoringParameterByGroup;
                _dictMonitoringParameterByGroup = null;
                return partialDictionary ?? new Dictionary<string, Dictionary<string, IParameter>>();
            }
            return _dictMonitoringParameterByGroup;
        }

        /// <summary>Initialize monitoring parameter dictionary.</summary>
        private void InitializeMonitoringParameterDictionary()
        {
            // A missing group gives null here, and PopulateMonitoringGrp then throws; the caller
            // catches that.
            IGroup monitoringGroup = _pmBrickInstance?.GetModel("DeviceParameters")?.GetGroup(MonitoringParametersForDisplayTab);
            PopulateMonitoringGrp(monitoringGroup);
        }

        private void PopulateMonitoringGrp(IGroup monitoringGroup)
        {
            foreach (var group in monitoringGroup.GetSubgroups())
            {
                // If two subgroups share an Id, only the first is kept.
                if (!_dictMonitoringParameterByGroup.ContainsKey(group.Id))
                {
                    var monitoringParameters = new Dictionary<string, IParameter>();
                    _dictMonitoringParameterByGroup.Add(group.Id, monitoringParameters);

                    PopulateListOfMonitoringParams(group, monitoringParameters);
                }
            }
        }

        /// <summary>Populate the list of parameters for monitoring.</summary>
        /// <param name="group">Group to be populated.</param>
        /// <param name="monitoringParameters">Monitoring parameters list.</param>
        private void PopulateListOfMonitoringParams(IGroup group, Dictionary<string, IParameter> monitoringParameters)
        {
            // Both branches add this group's own parameters; the first then also recurses into the
            // subgroups, flattening the whole subtree into one dictionary. The first Id found
            // wins.
            if (group.GetSubgroups().Count > 0)
            {
                foreach (var param in group.GetParameters())
                {
                    if (!monitoringParameters.ContainsKey(param.Id))
                    {
                        monitoringParameters.Add(param.Id, param);
                    }
                }
                foreach (var tmpGroup in group.GetSubgroups())
                {
                    PopulateListOfMonitoringParams(tmpGroup, monitoringParameters);
                }
            }
            else
            {
                foreach (var param in group.GetParameters())
                {
                    if (!monitoringParameters.ContainsKey(param.Id))
                    {
                        monitoringParameters.Add(param.Id, param);
                    }
                }
            }
        }

        /// <summary>Add AttributeChanged event and add IDs of the parameters to the monitored parameters
        /// list.
        /// </summary>
        /// <param name="groupName">Name of the group to search.</param>
        private void AddAndSubscribeToMonitoringParameters(string groupName)
        {
            lock (_accessLock)
            {
                // A null or empty name is skipped, which also ends the recursion for a subgroup
                // with an empty Id.
                if (!string.IsNullOrEmpty(groupName))
                {
                    IGroup group = _baseHandlerManager.GetParametersManagerBrick()?.GetModel("DeviceParameters")?.GetGroup(groupName);
                    if (group != null)
                    {
                        foreach (IParameter param in group.GetParameters())
                        {
                            string parameterId = param.Id;
                            // A parameter found in several groups is subscribed only once, so one
                            // change raises one callback.
                            if (!_monitoredParameters.Contains(parameterId))
                            {
                                _monitoredParameters.Add(parameterId);
                                IExtendedAttribute att = param?.GetAttribute("Value");
                                // A parameter with no Mnemo attribute throws here, which stops the
                                // rest of initialization.
                                string mnemo = param?.GetAttribute("Mnemo").AsString();
                                if (!_dicoParamMnemoByAttribute.ContainsKey(att))
                                {
                                    _dicoParamMnemoByAttribute.Add(att, mnemo);
                                }
                                // The subscription sits outside the ContainsKey check, but the
                                // check on the parameter Id above already prevents a double
                                // subscription.
                                att.ValueChanged += MonitoredValueValueChanged;

                                // Disable the IAttribute.Range in order to have the value stored in the dictionary
                                if (att.Range != null)
                                {
                                    att.Range.CheckRangeEnabled = false;
                                }
                            }
                        }

                        if (group.GetSubgroups().Count > 0)
                        {
                            foreach (IGroup tmpGroup in group.GetSubgroups())
                            {
                                // Recursion walks subgroups by Id, so each subgroup is looked up
                                // again through the model by its Id.
                                AddAndSubscribeToMonitoringParameters(tmpGroup.Id);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>Callback method for the monitored IParameter.AttributeChanged  event. 
        /// IAttribute.AsDisplayedValue() is not valorized for non enum parameters. IDtmParameterManagerBrick.GetParameterDisplayValue() has to be called to find the corresponding string value in the dictionnary.
        /// </summary>
        /// <param name="sender">Who sent the event.</param>
        /// <param name="attribute">changed attribute.</param>
        /// <remarks>
        ///     The monitored attribute is the value of the parameter
        /// </remarks>
        private void MonitoredValueValueChanged(object sender, IAttribute attribute)
        {
            ISystemDevice systemDevice = _baseHandlerManager.GetSystemDevice();
            ParametersManagerBrick parametersManagerBrick = _baseHandlerManager.GetParametersManagerBrick();
            IDtmParameterManagerBrick dtmParameterManagerBrick = parametersManagerBrick as IDtmParameterManagerBrick;
            // Updates are skipped while the model, topology or translations are still loading, so
            // values raised during loading are not shown.
            if ((dtmParameterManagerBrick != null) &&
                 (dtmParameterManagerBrick != null) && !dtmParameterManagerBrick.ModelLoadingInProgress &&
                 (systemDevice != null) && systemDevice.IsTopologyInitialized &&
                !systemDevice.IsLoadingTranslations)
            {
                IParameter param = attribute.Parent as IParameter;
                if (_dicoParamMnemoByAttribute.ContainsKey(attribute))
                {
                    DeviceParameter devicePrm = param as DeviceParameter;
                    if (devicePrm != null)
                    {
                        if (attribute is IEnumAttribute)
                        {
                            // Enum attributes already provide display text; the unit is added
                            // after a single space, for example "Run" and "Hz" give "Run Hz".
                            devicePrm.DisplayedValue = attribute.AsDisplayedValue() + " " + devicePrm.UnitLabel;
                        }
                        else
                        {
                            string mnemo = _dicoParamMnemoByAttribute[attribute];
                            if (parametersManagerBrick != null)
                            {
                                // For non-enum attributes, the value is converted to a model value
                                // through the mnemonic and then to display text, because
                                // AsDisplayedValue is not filled for them.
                                long valueFromModel = dtmParameterManagerBrick.GetParameterValueFromModel(mnemo, attribute);
                                devicePrm.DisplayedValue = dtmParameterManagerBrick.GetParameterDisplayValue(devicePrm, valueFromModel);
                            }
                        }
                    }
                }
            }
        }
    }
}
