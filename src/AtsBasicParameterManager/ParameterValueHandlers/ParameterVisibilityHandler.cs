/*
 * Keeps the "Hidden" attribute of device parameters in step with the PS3 interpreter's visibility,
 * and mirrors "Hidden" into the "Visibility" attribute of monitoring groups.
 * InitializeParameterForVisibilityMgmt registers parameters by hmiId and applies their visibility
 * at once. UpdateParametersVisibility re-applies it for a list when GP consistency is on and
 * visibility mode is off. UpdateParameterVisibilityState either clears Hidden everywhere or
 * re-applies the interpreter's values. Monitoring groups are collected lazily on the first switch
 * to the monitoring tab, and ReleaseHandler removes the Hidden and active-tab subscriptions.
 */
using System;
using System.Collections.Generic;
using AtsBasicParameterManager.OperationHandlers;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;
using CommonParameterTemplates;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Architecture;
using ParametersManager.Valorizations;

namespace AtsBasicParameterManager.ParameterValueHandlers
{
    public class ParameterVisibilityHandler
    {
        #region Private Fields
        /// <summary>
        /// Path of the extra-data attribute naming the active tab; its ValueChanged drives the lazy
        /// monitoring-group setup.
        /// </summary>
        private const string ActiveTabPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ActiveTab";
        /// <summary>
        /// Path of the extra-data visibility-mode attribute; it is read once in the constructor and
        /// may stay null.
        /// </summary>
        private const string ParameterVisibilityModeAtbPath = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#ParameterVisibilityState|ATB#ParameterVisibilityModeOn";

        private IAttribute _activeTabAttribute;
        private readonly IAttribute _parameterVisibilityMode;
        private const string HiddenAtb = "Hidden";

        private readonly GpHandler _gpHandlerObj;

        /// <summary>
        /// Registered parameters keyed by hmiId; the first parameter registered for an hmiId is
        /// kept and later ones with the same hmiId are ignored.
        /// </summary>
        public readonly Dictionary<string, IParameter> ParameterByParamHmiId;
        /// <summary>
        /// Maps parameter id to monitoring subgroup. It is null until the monitoring tab is first
        /// shown, and ReleaseHandler sets it back to null so a later tab switch rebuilds it.
        /// </summary>
        private Dictionary<string, IGroup> _monitoringParameterGroups;
        #endregion

        #region Constructor

        public ParameterVisibilityHandler(GpHandler gpHandler)
        {
            // Any exception is swallowed, so fields assigned after a failing step stay null,
            // including ParameterByParamHmiId if the port lookup throws.
            try
            {
                _gpHandlerObj = gpHandler ?? throw new NullReferenceException("GpHandler object can not be null.");
                _parameterVisibilityMode = _gpHandlerObj.GetExtraDataParameterManagerPort()?.GetAttribute(ParameterVisibilityModeAtbPath);
                ParameterByParamHmiId = new Dictionary<string, IParameter>();
                SubscribeForActiveTabChanged();
            }
            catch (Exception)
            {
                // exception should not break the process for DTM OFFLINE process
            }
        }

        #endregion


        #region Handle GP access visibility

        /// <summary>
        /// Update the cached value and visibility for a specified list of parameters
        /// from the master dictionary.
        /// </summary>
        public void UpdateParametersVisibility(object sender, List<string> listParamsHmiIdToUpdate)
        {
            try
            {
                if (_gpHandlerObj.GpConsistencyHandler.IsGpConsistencyEnable)
                {
                    // The visibility-mode attribute must exist and read false. When it is null the
                    // comparison is null == false, which is false, so nothing is updated.
                    if (_parameterVisibilityMode?.AsBoolean() == false)
                    {
                        foreach (var paramHmiId in listParamsHmiIdToUpdate)
                        {
                            UpdateParameterVisibility(paramHmiId);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // exception should not break the process for update parameters
            }
        }

        public void ReleaseHandler()
        {
            try
            {
                // Hidden subscriptions exist only for parameters in the monitoring dictionary, so
                // removal walks its keys and looks each parameter up again in the current
                // configuration.
                if (_monitoringParameterGroups != null)
                {
                    foreach (var paramName in _monitoringParameterGroups.Keys)
                    {
                        var paramHidden = _gpHandlerObj.GetCurrentConfiguration().GetParameter(paramName)?.GetAttribute(HiddenAtb);
                        if (paramHidden != null)
                        {
                            paramHidden.ValueChanged -= ParamHiddenValueChanged;
                        }
                    }

                    _monitoringParameterGroups?.Clear();
                    _monitoringParameterGroups = null;
                }

                if (_activeTabAttribute != null)
                {
                    _activeTabAttribute.ValueChanged -= ActiveTabChanged;
                }
            }
            catch (Exception)
            {
                // exception should not break the process for update parameters
            }
        }

        internal void InitializeParameterForVisibilityMgmt(DeviceParameter deviceParameter)
        {
            try
            {
                var paramHmiId = deviceParameter.GetAttribute("hmiId");
                // Parameters with a missing or empty hmiId are neither registered nor updated.
                if (!string.IsNullOrEmpty(paramHmiId?.AsString()))
                {
                    if (!ParameterByParamHmiId.ContainsKey(paramHmiId.AsString()))
                    {
                        ParameterByParamHmiId.Add(paramHmiId.AsString(), deviceParameter);
                    }

                    UpdateParameterVisibility(paramHmiId.AsString());
                }
            }
            catch (Exception)
            {
                // exception should not break the process for update parameters
            }
        }

        internal void UpdateParameterVisibilityState(bool parameterVisibilityState)
        {
            try
            {
                // True clears Hidden on every registered parameter. False recomputes each from the
                // interpreter, so parameters it reports as invisible become hidden again.
                if (parameterVisibilityState)
                {
                    ShowAllParameters();
                }
                else
                {
                    HideTheNonActiveParameters();
                }
            }
            catch (Exception)
            {
                // exception should not break the process for update parameters
            }
        }

        private void SubscribeForActiveTabChanged()
        {
            var extraDataParamMngrPort = _gpHandlerObj.GetExtraDataParameterManagerPort();
            _activeTabAttribute = extraDataParamMngrPort?.GetAttribute(ActiveTabPath);
            if (_activeTabAttribute != null)
            {
                _activeTabAttribute.ValueChanged += ActiveTabChanged;
            }
        }

        private void ActiveTabChanged(object sender, IAttribute attribute)
        {
            // Only the "MonitoringTabPage" value triggers setup, and only while the dictionary is
            // null, so repeated switches to that tab do not subscribe twice.
            if (attribute.AsString().Equals("MonitoringTabPage") && _monitoringParameterGroups == null)
            {
                _monitoringParameterGroups = new Dictionary<string, IGroup>();
                InitializeForMonitoringNodesForVisibility("DISP_MainGfxMenu");
            }
        }

        private void InitializeForMonitoringNodesForVisibility(string groupName)
        {
            var itemGroup = _gpHandlerObj.GetDtmDeviceBrick().ExtraDataParametersManager?.GetModel("ExtraDataPM").GetGroup(groupName);
            if (itemGroup != null)
            {
                foreach (var subgroup in itemGroup.GetSubgroups())
                {
                    // Strips the "Monitoring.TVMonitoring." prefix: for example, subgroup id
                    // "Monitoring.TVMonitoring.X1" maps to parameter id "X1", and ids without that
                    // prefix are used unchanged.
                    var paramId = subgroup.Id.Replace("Monitoring.TVMonitoring.", string.Empty);
                    if (!string.IsNullOrEmpty(paramId) && !_monitoringParameterGroups.ContainsKey(paramId))
                    {
                        var parameterId = _gpHandlerObj.GetCurrentConfiguration().GetParameter(paramId);

                        if (parameterId != null)
                        {
                            // A subgroup is recorded only when the current configuration has a
                            // matching parameter; the key check above keeps the first subgroup
                            // found for an id.
                            _monitoringParameterGroups.Add(paramId, subgroup);

                            var paramHidden = parameterId.GetAttribute(HiddenAtb);
                            if (paramHidden != null)
                            {
                                // Subscribes first, then seeds Visibility as the inverse of
                                // Hidden, so the group matches the parameter from the start.
                                paramHidden.ValueChanged += ParamHiddenValueChanged;
                                var isHidden = paramHidden.AsBoolean();
                                subgroup.GetAttribute("Visibility")?.ChangeFrom(this, !isHidden, true);
                            }
                        }
                    }

                    // Descends depth-first, looking up each nested subgroup in the model by its
                    // own id.
                    if (subgroup.GetSubgroups().Count > 0)
                    {
                        InitializeForMonitoringNodesForVisibility(subgroup.Id);
                    }
                }
            }
        }

        private void ParamHiddenValueChanged(object sender, IAttribute attribute)
        {
            var param = attribute.Parent;
            // Only parameters recorded in the monitoring dictionary update a group; Visibility
            // becomes the negation of the new Hidden value.
            if (param != null && _monitoringParameterGroups.ContainsKey(param.Id))
            {
                _monitoringParameterGroups[param.Id]?.GetAttribute("Visibility")?.ChangeFrom(this, !attribute.AsBoolean(), true);
            }
        }

        private void ShowAllParameters()
        {
            foreach (var deviceParameter in ParameterByParamHmiId.Values)
            {
                if (deviceParameter is DeviceParameter atsBasicParameterAlwaysVisible)
                {
                    // Writes the text "False" into Hidden, the same string form
                    // UpdateParameterVisibility uses.
                    atsBasicParameterAlwaysVisible.SetAttributeValue(HiddenAtb, "False", true);
                }
            }
        }

        private void HideTheNonActiveParameters()
        {
            foreach (var paramAlwaysHidden in ParameterByParamHmiId.Keys)
            {
                UpdateParameterVisibility(paramAlwaysHidden);
            }
        }
        #endregion

        #region Private Helpers

        private void UpdateParameterVisibility(string hmiId)
        {
            if (!string.IsNullOrEmpty(hmiId))
            {
                // The interpreter is queried even for unregistered hmiIds; only registered ones
                // get a Hidden write.
                var visibilityMode = _gpHandlerObj.Ps3Interpreter.GetParameterVisibility(hmiId);

                if (ParameterByParamHmiId.ContainsKey(hmiId))
                {
                    // Hidden is the inverse of the interpreter's visibility: true gives "False",
                    // false gives "True".
                    var newVisibility = visibilityMode ? "False" : "True";
                    if (ParameterByParamHmiId[hmiId] is DeviceParameter atsBasicParameterAlwaysVisible)
                    {
                        atsBasicParameterAlwaysVisible.SetAttributeValue(HiddenAtb, newVisibility, true);
                    }
                }
            }
        }
        #endregion
    }
}
