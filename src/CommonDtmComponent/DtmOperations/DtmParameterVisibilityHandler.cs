using CommonDtmInterfaces;
using CommonDtmShared.PleaseWaitDialogBox;
using CommonParameterTemplates;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Parameters;
using System;
using System.Collections.Generic;
using CommonDtmComponent.Properties;

namespace CommonDtmComponent.DtmOperations
{
    /// <summary>
    /// This class is responsible for updating the Visible BO for all the 
    /// parameters based on master DTM via. GP2P.
    /// </summary>
    public abstract class DtmParameterVisibilityHandler : IDtmParameterVisibilityHandler
    {
        #region --- attributes

        /// <summary>
        /// Contains all the visibility mode attributes and parameters.
        /// </summary>
        private Dictionary<string, IParameter> _parameterByParamHmiId;

        /// <summary>
        /// Contains all Monitoring node IGroup mapped to the parameter's hmiId.
        /// </summary>
        private Dictionary<string, IGroup> _monitoringParameterGroups;

        /// <summary>
        /// Contains the paramHmiId as key and its visibility percussion as value.
        /// Used for the pure UI operation of full list vs active list.
        /// This is used to postpone the UI operation to use lazy refresh i.e.
        /// whenever the tab is visited by the user.(Applicable for all the tabs)
        /// </summary>
        private Dictionary<string, bool> _pendingVisibilityChanges;

        /// <summary>
        /// Instance of the BaseHandlerManager.
        /// </summary>
        private readonly IBaseHandlerManager _baseHandlerMgr;

        /// <summary>
        /// Contains ParameterVisibilityModeOn attribute
        /// </summary>
        private IAttribute _parameterVisibilityMode;

        /// <summary>
        /// Contains ActiveTab attribute.
        /// </summary>
        private IAttribute _activeTabAttribute;

        /// <summary>
        /// Is the handler Initialized or not.
        /// </summary>
        private bool _isInitialized;
        private PleaseDialogBoxManager pleaseDialogBoxManager;

        #endregion

        #region --- constructor ---

        /// <param name="baseHandlerManager">Instance of the BaseHandlerManager.</param>
        protected DtmParameterVisibilityHandler(IBaseHandlerManager baseHandlerManager)
        {
            _baseHandlerMgr = baseHandlerManager;
        }

        #endregion

        #region --- Interface Implementation ---

        /// <summary>
        /// Contains all the parameter hmiId list.
        /// </summary>
        public Dictionary<string, IParameter> ParameterByParamHmiId
        {
            get { return _parameterByParamHmiId; }
        }

        /// <summary>
        /// Does this handler has pending visibility changes?
        /// </summary>
        public bool HasPendingVisibilityChanges
        {
            // Null-safe: before InitializeHandler runs, or after ReleaseHandler, the dictionary is
            // null and the comparison yields false rather than throwing.
            get { return _pendingVisibilityChanges?.Count > 0; }
        }

        /// <summary>
        /// An abstract property for all DTM to have their own Monitoring group IGroup.
        /// </summary>
        public abstract List<string> MonitoringParametersGroups { get; }

        /// <summary>
        /// Event handler of the initialize parameter visibility manager.
        /// </summary>
        public void InitializeHandler()
        {
            try
            {
                // Guarded so a repeated call does not subscribe ActiveTabChanged twice to the same
                // attribute.
                if(!_isInitialized)
                {
                    IParametersManagerPort port = _baseHandlerMgr.GetExtraDataParameterManagerPort();
                    // A null port leaves the mode attribute null, which makes
                    // InitializeParameterForVisibilityMgmt skip every parameter.
                    _parameterVisibilityMode = port?.GetAttribute(ParameterVisibilityModeAtbPath);
                    // The dictionary exists only while initialized; ReleaseHandler sets it back to
                    // null, so the public members all check it before use.
                    _parameterByParamHmiId = new Dictionary<string, IParameter>();
                    
                    IAttribute activateTabAtb = port?.GetAttribute(ActiveTabPath);
                    if(activateTabAtb != null)
                    {
                        activateTabAtb.ValueChanged += new IAttributeValueChangedHandler(ActiveTabChanged);
                        _activeTabAttribute = activateTabAtb;
                    }
                    // Set even when the port or either attribute is missing, so a failed lookup is
                    // not retried until ReleaseHandler clears the flag.
                    _isInitialized = true;
                }
            }
            catch(Exception)
            {
                // All the initialization errors are logged from the respective DTMs.
            }
        }

        /// <summary>
        /// Event handler for the initializing the visibility management for all parameters.
        /// </summary>
        public void InitializeParameterForVisibilityMgmt(DeviceParameter deviceParameter)
        {
            try
            { 
                //_isInitialized == true after DeviceInit.
                if (_parameterVisibilityMode != null)
                {
                    IExtendedAttribute parameterHmiId = deviceParameter?.GetAttribute("hmiId");

                    // Parameters without an hmiId attribute, or with an empty one, are never
                    // registered and so never take part in visibility changes.
                    if (!string.IsNullOrEmpty(parameterHmiId?.AsString()))
                    {
                        // Duplicate hmiIds keep the first registered parameter; later ones are
                        // still given a Hidden value but are not stored.
                        if (ParameterByParamHmiId?.ContainsKey(parameterHmiId.AsString()) == false)
                        {
                            ParameterByParamHmiId?.Add(parameterHmiId.AsString(), deviceParameter);
                        }
                        // With the mode on (show all), the parameter is forced visible; otherwise
                        // its Hidden state comes from the interpreter.
                        if (_parameterVisibilityMode.AsBoolean())
                        {
                            deviceParameter.SetAttributeValue(HiddenAtb, "False", true);
                        }
                        else
                        {
                            //Related to APP-23111 As this is an early attribute we can use ChangeFrom.
                            UpdateParameterVisibility(parameterHmiId.AsString());
                        }
                    }
                }
                
            }
            catch (Exception)
            {
                // All the initialization errors are logged from the respective DTMs.
            }
        }

        /// <summary>
        /// Event handler of the release parameter visibility manager.
        /// </summary>
        public void ReleaseHandler()
        {
            try
            {
                if (_monitoringParameterGroups != null)
                {
                    // Unsubscribes by looking each parameter up again in the current
                    // configuration, so a parameter no longer found there keeps its handler
                    // attached.
                    foreach (string id in _monitoringParameterGroups.Keys)
                    {
                        IExtendedAttribute visibleAtb = _baseHandlerMgr.GetCurrentConfiguration().
                            GetParameter(id)?.
                            GetAttribute(HiddenAtb);
                        if (visibleAtb != null)
                        {
                            visibleAtb.ValueChanged -= new IAttributeValueChangedHandler(ParamHiddenValueChanged);
                        }
                    }
                    // Resetting to null lets ActiveTabChanged rebuild the monitoring groups on the
                    // next visit to the monitoring tab.
                    _monitoringParameterGroups?.Clear();
                    _monitoringParameterGroups = null;
                }

                if (_activeTabAttribute != null)
                {
                    _activeTabAttribute.ValueChanged -= new IAttributeValueChangedHandler(ActiveTabChanged);
                    _activeTabAttribute = null;
                }
                _parameterByParamHmiId?.Clear();
                _parameterByParamHmiId = null;

                _parameterVisibilityMode = null;
                _pendingVisibilityChanges = null;

                _isInitialized = false;
                // The dialog manager is rebuilt lazily by ShowWaitDialog on the next call.
                this.pleaseDialogBoxManager = null;
            }
            catch (Exception)
            {
                //No critical
            }
        }

        /// <summary>
        /// Event handler of the update parameter visibility state
        /// </summary>
        /// <param name="sender">Object invoking the event.</param>
        /// <param name="listParamsHmiIdToUpdate">List of the hmiIds of parameters.</param>
        public void UpdateParametersVisibility(object sender, List<string> listParamsHmiIdToUpdate)
        {
            try
            {
                // Visibility updates are skipped entirely while GP consistency is disabled, for
                // example during copy and restore.
                if (_baseHandlerMgr.GpConsistencyHandler.IsGpConsistencyEnable)
                {
                    // Only in active-list mode; in show-all mode every parameter stays visible, so
                    // nothing needs refreshing.
                    if (_parameterVisibilityMode?.AsBoolean() == false)
                    {
                        foreach (string node in listParamsHmiIdToUpdate)
                        {
                            UpdateParameterVisibility(node);
                        }
                    }
                }
            }
            catch (Exception)
            {
                //No critical
            }
        }

        /// <summary>
        /// Event handler of the update parameter visibility state
        /// </summary>
        /// <param name="parameterVisibilityState">Indicate if all parameters are visible.</param>
        public void UpdateParameterVisibilityState(bool parameterVisibilityState)
        {
            if (_isInitialized)
            {
                try
                {
                    // UI operation - Hide the parameters.
                    this.ShowWaitDialog(true);
                    this.ApplyParameterVisibilityState(parameterVisibilityState);
                }
                catch (Exception)
                {
                    //No critical
                }
                finally
                {
                    // Closes the wait dialog in finally so it is dismissed even if applying the
                    // state throws.
                    this.ShowWaitDialog(false);
                }
            }
        }

        /// <summary>
        /// Refreshes the # parameter visibility as per the state of the flag.
        /// </summary>
        /// <param name="showAllParameters">True = Show all parameters and false = Show only active ones.</param>
        public void RefreshParameterVisibilityState(bool showAllParameters)
        {
            // Same as UpdateParameterVisibilityState but without the wait dialog.
            if (_isInitialized)
            {
                try
                {
                    // UI operation - Hide the parameters.
                    this.ApplyParameterVisibilityState(showAllParameters);
                }
                catch (Exception)
                {
                    //No critical
                }
            }
        }

        #endregion

        #region --- public methods ---

        /// <summary>
        /// Computes the Hidden value for every registered parameter now and stores it, so the UI
        /// update can be applied later by ApplyPendingVisibilityChanges.
        /// </summary>
        public void PrepareVisibilityChanges(bool showAllParameters)
        {
            try
            {
                // Without any registered parameters, any earlier pending set is left as it is.
                if (_isInitialized && this.ParameterByParamHmiId?.Count > 0)
                {
                    _pendingVisibilityChanges = new Dictionary<string, bool>();
                    foreach (string key in this.ParameterByParamHmiId.Keys)
                    {
                        if (showAllParameters)
                        {
                            // insert all the paramHmiIds and visibilityPecussion always "hideparameter = false"
                            _pendingVisibilityChanges[key] = false;
                        }
                        else
                        {
                            // Store the current visibility of the parameter.
                            bool isHideParameter = _baseHandlerMgr.DtmInterpreter?.GetParameterVisibility(key) ?? false;
                            // The pending value is the hidden state, i.e. !(isVisible).
                            _pendingVisibilityChanges[key] = !isHideParameter;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // A failure discards the partial set, so nothing half-built is applied.
                _pendingVisibilityChanges = null;
            }
        }

        public void ApplyPendingVisibilityChanges()
        {
            // Applies nothing unless PrepareVisibilityChanges produced at least one entry and the
            // handler is still initialized.
            if (_pendingVisibilityChanges?.Count > 0 && _isInitialized && this.ParameterByParamHmiId != null)
            {
                try
                {
                    this.ShowWaitDialog(true);
                    int totalUpdated = 0;

                    foreach (var kvp in _pendingVisibilityChanges)
                    {
                        // Keys removed since preparation, for example by a release and
                        // re-initialization, are skipped.
                        if (this.ParameterByParamHmiId.ContainsKey(kvp.Key))
                        {
                            DeviceParameter param = this.ParameterByParamHmiId[kvp.Key] as DeviceParameter;
                            if (param != null)
                            {
                                // Set the visibility percussion.
                                // If pending value = true => Parameter hidden => Hidden = true
                                // If pending value = false => Parameter visible => Hidden = false
                                string valueToSet = kvp.Value == true ? "True" : "False";
                                param.SetAttributeValue(HiddenAtb, valueToSet, true);
                                totalUpdated++;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Do nothing
                }
                finally
                {
                    this.ShowWaitDialog(false);
                    // Pending changes are always discarded after one attempt, even if some updates
                    // failed.
                    _pendingVisibilityChanges = null;
                }
            }
        }

        #endregion

        #region --- private methods ---


        /// <summary>
        /// Applies the logic of visibility on all the parameters.
        /// </summary>
        /// <param name="showAllParameters">Indicator whether to show all the parameters.</param>
        private void ApplyParameterVisibilityState(bool showAllParameters)
        {
            if (showAllParameters)
            {
                this.ShowAllParameters();
            }
            else
            {
                this.HideTheNonActiveParameters();
            }
        }

        protected void ShowWaitDialog(bool show)
        {
            try
            {
                // Only instantiate once.
                if(this.pleaseDialogBoxManager == null)
                {
                    // Created on first use, because the device brick may not be available when the
                    // handler is constructed.
                    this.pleaseDialogBoxManager = new PleaseDialogBoxManager(_baseHandlerMgr.GetDtmDeviceBrick() as DeviceBrick);
                }

                // open
                if(show)
                {
                    this.pleaseDialogBoxManager.ShowWaitDialogBoxWithoutProgressBar();
                }

                // close
                else
                {
                    this.pleaseDialogBoxManager.CloseWaitDialogBox();
                }
            }
            catch (Exception)
            {

                // Noncritical as worst case user might not see the wait dialog box.
            }
        }

        /// <summary>
        /// Attribute changed event handler of the activeTab attribute.
        /// </summary>
        /// <param name="sender">Object invoking the event.</param>
        /// <param name="attribute">Instance of the activeTab attribute.</param>
        private void ActiveTabChanged(object sender, IAttribute attribute)
        {
            // Monitoring groups are built only on the first visit to the monitoring tab; later
            // visits find the dictionary non-null and skip this.
            if (attribute.AsString().Equals("MonitoringTabPage") &&
                _monitoringParameterGroups == null)
            {
                // Initialize the monitoring group.
                _monitoringParameterGroups = new Dictionary<string, IGroup>();
                foreach (string monitoringGroups in this.MonitoringParametersGroups)
                {
                    //Related to APP-23111 to use ChangeFrom or DisableParamChangedEvent for this we need to enable Codegen enableEarly flag for this attribute.
                    this.InitializeForMonitoringNodesForVisibility(monitoringGroups);
                }
            }
        }

        /// <summary>
        /// Initialize the Monitoring nodes for visibility.
        /// </summary>
        /// <param name="groupName">Name of the group to be monitored; it can be a parameter path also.</param>
        private void InitializeForMonitoringNodesForVisibility(string groupName)
        {
            // Recurses through subgroups by Id; a group that cannot be resolved ends only that
            // branch.
            IGroup monitoringGp = _baseHandlerMgr.GetDtmDeviceBrick().ExtraDataParametersManager?.GetModel("ExtraDataPM").GetGroup(groupName);
            if (monitoringGp == null)
            {
                return;
            }
            //Looking for group under MonitoringElements branch
            foreach (IGroup gp in monitoringGp.GetSubgroups())
            { 
                //Resolves ALPHAP-186. Removed Propery "Visibility" from Macro.
                //Not empty string = parameter and not existed in the dictionary
                string paramHmiId = gp.Id.Replace("Monitoring.TVMonitoring.", string.Empty);
                if (!string.IsNullOrEmpty(paramHmiId) &&
                     _monitoringParameterGroups.ContainsKey(paramHmiId) == false)
                {
                    IParameter param = _baseHandlerMgr.GetCurrentConfiguration().GetParameter(paramHmiId);
                    //The parameter can be empty, a graph parameter or a groups.
                    if (param != null)
                    {
                        // Only groups whose hmiId resolves to a parameter are tracked, so
                        // ParamHiddenValueChanged and ReleaseHandler see just these.
                        _monitoringParameterGroups.Add(paramHmiId, gp);
                        IExtendedAttribute visibleAtb = param.GetAttribute(HiddenAtb);
                        if (visibleAtb != null)
                        {
                            visibleAtb.ValueChanged += new IAttributeValueChangedHandler(ParamHiddenValueChanged);
                            bool hideParam = visibleAtb.AsBoolean();
                            IAttribute MonitoringGpVisibilityAtb = gp.GetAttribute("Visibility");
                            //Using Hidden property of the monitoring parameters to set the visibility property of Monitoring child group.(ALPHAP-186)
                            //Added disableEvents to force q re-evaluation of the group binding.
                            MonitoringGpVisibilityAtb?.ChangeFrom(this, !hideParam, true);
                        }
                    }
                }
                // subgroups
                if (gp.GetSubgroups().Count > 0)
                {
                    this.InitializeForMonitoringNodesForVisibility(gp.Id);
                }
            }
        }

        /// <summary>
        /// Event handler of the monitoring parameter visible event.
        /// </summary>
        /// <param name="sender">Object Invoking the event.</param>
        /// <param name="attribute">Instance of the visible attribute.</param>
        private void ParamHiddenValueChanged(object sender, IAttribute attribute)
        {
            IElement element = ((IAttribute)attribute).Parent;
            // The parent Id of the Hidden attribute is used as the hmiId key into the monitoring
            // groups.
            if (element != null &&_monitoringParameterGroups.ContainsKey(element.Id))
            {
                IExtendedAttribute visibilityAtr = _monitoringParameterGroups[element.Id]?.GetAttribute("Visibility");
                if(visibilityAtr == null)
                {
                    return; //No further operation
                }
                //Related to APP-23111 to use ChangeFrom or DisableParamChangedEvent for this we need to enable Codegen enableEarly flag for this attribute.
                visibilityAtr.ChangeFrom(this, !attribute.AsBoolean(), true);
            }
        }

        /// <summary>
        /// Hides the non-status parameters.
        /// </summary>
        private void HideTheNonActiveParameters()
        {
            if (this.ParameterByParamHmiId != null && this.ParameterByParamHmiId.Count > 0)
            {
                foreach (string key in this.ParameterByParamHmiId.Keys)
                {
                    this.UpdateParameterVisibility(key);
                }
            }
        }

        /// <summary>
        /// Shows all the parameters.
        /// </summary>
        private void ShowAllParameters()
        {
            if (ParameterByParamHmiId != null && ParameterByParamHmiId.Count > 0)
            {
                foreach (IParameter param in ParameterByParamHmiId.Values)
                {
                    DeviceParameter deviceParameter = param as DeviceParameter;
                    if (deviceParameter != null)
                    {
                        deviceParameter.SetAttributeValue(HiddenAtb, "False", true);
                    }
                }
            }
        }

        /// <summary>
        /// Update the visibility Atb of the parameter.
        /// </summary>
        /// <param name="hmiId">Parameter Hmi Id.</param>
        private void UpdateParameterVisibility(string hmiId)
        {
            if (!string.IsNullOrEmpty(hmiId) &&
                ParameterByParamHmiId != null &&
                ParameterByParamHmiId.ContainsKey(hmiId))
            {
                // The interpreter reports visibility, so the Hidden attribute takes the inverse
                // text: visible gives "False".
                string visibility = _baseHandlerMgr.DtmInterpreter.GetParameterVisibility(hmiId) ? "False" : "True";
                DeviceParameter deviceParameter = ParameterByParamHmiId[hmiId] as DeviceParameter;
                if (deviceParameter != null)
                {
                    deviceParameter.SetAttributeValue(HiddenAtb, visibility, true);
                }

            }
        }
        /// <summary>
        /// Contains visible attribute.
        /// </summary>
        private const string HiddenAtb = "Hidden";

        /// <summary>
        /// Path for ActiveTab attribute.  
        /// </summary>
        private const string ActiveTabPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ActiveTab";

        /// <summary>
        /// Path for Visibility mode attribute
        /// </summary>
        private const string ParameterVisibilityModeAtbPath = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#ParameterVisibilityState|ATB#ParameterVisibilityModeOn";
        
        #endregion
    }
}
