/*
 * Keeps parameter Hidden attributes in line with the visibility the interpreter reports, and
 * mirrors the Hidden attribute of monitoring parameters onto the Visibility attribute of matching
 * groups in the extra-data model. Parameters are registered by hmiId through
 * InitializeParameterForVisibilityMgmt. UpdateParametersVisibility and
 * UpdateParameterVisibilityState then either rewrite their Hidden attribute from the interpreter
 * or show them all. The monitoring part starts in the constructor by watching the active-tab
 * attribute: the first switch to the monitoring tab walks the group tree, records the matched
 * groups and subscribes to each matched parameter's Hidden changes. ReleaseHandler removes those
 * subscriptions and the tab subscription.
 */
using System;
using System.Collections.Generic;
using Ats48PlusParameterManager.OperationHandlers;
using CommonParameterTemplates;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Groups;

namespace Ats48PlusParameterManager.ParameterValueHandlers
{
    /// <summary>
    /// Responsible of the management of parameter visibility.
    /// </summary>
    public class ParameterVisibilityHandler
    {
        private const string ActiveTabPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ActiveTab";
        private const string ParameterVisibilityModeAtbPath = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#ParameterVisibilityState|ATB#ParameterVisibilityModeOn";
        /// <summary>
        /// Kept so ReleaseHandler can detach the tab handler attached in the constructor.
        /// </summary>
        private IAttribute _activeTabAttribute;
        /// <summary>
        /// Read once at construction; when the port or the attribute is missing it stays null, and
        /// UpdateParametersVisibility then applies nothing.
        /// </summary>
        private readonly IAttribute _parameterVisibilityMode;

        private const string HiddenAtb = "Hidden";

        private readonly GpHandler _gpHandlerObj;

        /// <summary>
        /// Registered parameters keyed by hmiId; the first parameter registered under an hmiId
        /// keeps the slot, and later ones with the same hmiId are not stored.
        /// </summary>
        public readonly Dictionary<string, IParameter> ParameterByParamHmiId;
        /// <summary>
        /// Null until the monitoring tab is first shown, so null also means the monitoring map has
        /// not been built yet; keys are parameter ids with the TVMonitoring prefix removed.
        /// </summary>
        private Dictionary<string, IGroup> _monitoringParameterGroups;

        /// <summary>
        /// Constructor of this handler.
        /// <param name="gpHandler">undisclosed.</param>
        /// </summary>
        public ParameterVisibilityHandler(GpHandler gpHandler)
        {
            _gpHandlerObj = gpHandler ?? throw new NullReferenceException("GpHandler object can not be null.");
            _parameterVisibilityMode = _gpHandlerObj.GetExtraDataParameterManagerPort()?.GetAttribute(ParameterVisibilityModeAtbPath);
            ParameterByParamHmiId = new Dictionary<string, IParameter>();

            SubscribeForActiveTabChanged();
        }

        /// <summary>
        /// Unregisters from events when the AceessPm is released.
        /// </summary>
        public void ReleaseHandler()
        {
            if (_monitoringParameterGroups != null)
            {
                foreach (string paramId in _monitoringParameterGroups.Keys)
                {
                    // Each monitored parameter is fetched again from the current configuration to
                    // detach the handler attached during initialization.
                    IExtendedAttribute hiddenAtb = _gpHandlerObj.GetCurrentConfiguration().GetParameter(paramId)?.GetAttribute(HiddenAtb);
                    if (hiddenAtb != null)
                    {
                        hiddenAtb.ValueChanged -= ParamHiddenValueChanged;
                    }
                }

                _monitoringParameterGroups?.Clear();
                // Resetting to null lets a later initialization build the map from scratch.
                _monitoringParameterGroups = null;
            }

            if (_activeTabAttribute != null)
            {
                _activeTabAttribute.ValueChanged -= ActiveTabChanged;
            }
        }

        /// <summary>
        /// Method to subscribe for active tab page changed event.
        /// </summary>
        private void SubscribeForActiveTabChanged()
        {
            _activeTabAttribute = _gpHandlerObj.GetExtraDataParameterManagerPort()?.GetAttribute(ActiveTabPath);
            if (_activeTabAttribute != null)
            {
                _activeTabAttribute.ValueChanged += ActiveTabChanged;
            }
        }

        /// <summary>
        /// Callback for active tab page changed event.
        /// </summary>
        /// <param name="sender"> sender</param>
        /// <param name="attribute"> attribute</param>
        private void ActiveTabChanged(object sender, IAttribute attribute)
        {
            // Only the exact string "MonitoringTabPage" triggers work; the map is built on the
            // first such switch and reused while it is non-null.
            if (attribute.AsString().Equals("MonitoringTabPage"))
            {
                if (_monitoringParameterGroups == null)
                {
                    _monitoringParameterGroups = new Dictionary<string, IGroup>();
                    InitializeForMonitoringNodesForVisibility("DISP_MainGfxMenu");
                }
            }
        }

        /// <summary>
        /// Initialize the visibility map of the concerning groups/parameters.
        /// </summary>
        /// <param name="groupName">Name of the group</param>
        private void InitializeForMonitoringNodesForVisibility(string groupName)
        {
            // The group is looked up by name in the ExtraDataPM model, including on the recursive
            // calls, which pass a subgroup's full id.
            IGroup monitoringGroup = _gpHandlerObj.GetDtmDeviceBrick().ExtraDataParametersManager?.GetModel("ExtraDataPM").GetGroup(groupName);

            if (monitoringGroup != null)
            {
                foreach (var subGroup in monitoringGroup.GetSubgroups())
                {
                    // A subgroup id such as "Monitoring.TVMonitoring.ABC" becomes "ABC", which is
                    // then used as the parameter id.
                    string groupId = subGroup.Id.Replace("Monitoring.TVMonitoring.", string.Empty);

                    // present group is in parameter xml - not a separator. Eg. Monitoring, Monitoring.TVMonitoring
                    // separators will not violate the condition, separator has it's own visibility
                    if (!string.IsNullOrEmpty(groupId) && !_monitoringParameterGroups.ContainsKey(groupId))
                    {
                        // Subgroups whose stripped id names no parameter in the current
                        // configuration are not tracked, but they are still descended below.
                        IParameter parameter = _gpHandlerObj.GetCurrentConfiguration().GetParameter(groupId);
                        if (parameter != null)
                        {
                            _monitoringParameterGroups.Add(groupId, subGroup);

                            IExtendedAttribute hiddenAtb = parameter.GetAttribute(HiddenAtb);
                            if (hiddenAtb != null)
                            {
                                // Subscribing before the initial sync keeps the group's Visibility
                                // in step with later Hidden changes; the initial value is the
                                // inverse of Hidden, so Hidden true gives Visibility false.
                                hiddenAtb.ValueChanged += ParamHiddenValueChanged;
                                var visibility = !hiddenAtb.AsBoolean();

                                // override automatic visibility updates from instant response framework,
                                // with the direct update here when visibility changes.
                                subGroup.GetAttribute("Visibility")?.ChangeFrom(this, visibility, true);
                            }
                        }
                    }

                    // Recursion covers nested subgroups at any depth; the ContainsKey check above
                    // keeps a group reached twice from being added or subscribed again.
                    if (subGroup.GetSubgroups().Count > 0)
                    {
                        InitializeForMonitoringNodesForVisibility(subGroup.Id);
                    }
                }
            }
        }

        /// <summary>
        /// Updates visibility when Hidden attribute value changes for parameters-only (NonGroups - for which hidden attribute available)
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="attribute">attribute</param>
        private void ParamHiddenValueChanged(object sender, IAttribute attribute)
        {
            // The Hidden attribute's parent is the parameter, whose id is the key in the
            // monitoring map; the group's Visibility is set to the inverse of the new Hidden
            // value.
            var paramId = attribute.Parent?.Id;

            // No groups in _monitoringParameterGroups, so this condition will take care groups monitored.
            if (paramId != null && _monitoringParameterGroups.ContainsKey(paramId))
            {
                _monitoringParameterGroups[paramId]?.GetAttribute("Visibility")?.ChangeFrom(this, !attribute.AsBoolean(), true);
            }
        }

        /// <summary>
        /// Method to update parameters visibility.
        /// </summary>
        /// <param name="sender">sender object.</param>
        /// <param name="listParamsHmiIdToUpdate">listParamsHmiIdToUpdate.</param>
        public void UpdateParametersVisibility(object sender, List<string> listParamsHmiIdToUpdate)
        {
            try
            {
                // With GP consistency disabled, the interpreter's visibility is not applied at
                // all.
                if (!_gpHandlerObj.GpConsistencyHandler.IsGpConsistencyEnable)
                {
                    return;
                }

                // Because of the comparison with false, a missing visibility-mode attribute (null)
                // also skips the update, and with the mode on every parameter is left as it is.
                if (_parameterVisibilityMode?.AsBoolean() == false)
                {
                    foreach (string hmiId in listParamsHmiIdToUpdate)
                    {
                        UpdateParameterVisibility(hmiId);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Method to update plugins UpdateParameterVisibility attribute of an existing parameter with the values of each attribute.
        /// </summary>
        /// <param name="deviceParameter">The device parameter</param>
        internal void InitializeParameterForVisibilityMgmt(CommonParameterTemplates.DeviceParameter deviceParameter)
        {
            try
            {
                IExtendedAttribute hmiId = deviceParameter.GetAttribute("hmiId");
                // Parameters without a non-empty hmiId are neither registered nor updated.
                if (!string.IsNullOrEmpty(hmiId != null ? hmiId.AsString() : null))
                {
                    if (!ParameterByParamHmiId.ContainsKey(hmiId.AsString()))
                    {
                        ParameterByParamHmiId.Add(hmiId.AsString(), deviceParameter);
                    }

                    // Applies the interpreter's visibility right away; for a duplicate hmiId this
                    // updates the parameter registered first, not this one.
                    UpdateParameterVisibility(hmiId.AsString());
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// true shows every registered parameter; false recomputes Hidden for each one from the
        /// interpreter. Exceptions are caught and dropped.
        /// </summary>
        internal void UpdateParameterVisibilityState(bool parameterVisibilityState)
        {
            try
            {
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
            }
        }

        private void ShowAllParameters()
        {
            foreach (IParameter parameter in ParameterByParamHmiId.Values)
            {
                if (parameter is DeviceParameter deviceParameter)
                {
                    // bool.ToString gives "False", the same string form used for Hidden in
                    // UpdateParameterVisibility.
                    deviceParameter.SetAttributeValue(HiddenAtb, false.ToString(), true);
                }
            }
        }

        private void HideTheNonActiveParameters()
        {
            foreach (string paramHmiId in ParameterByParamHmiId.Keys)
            {
                UpdateParameterVisibility(paramHmiId);
            }
        }

        private void UpdateParameterVisibility(string hmiId)
        {
            if (!string.IsNullOrEmpty(hmiId))
            {
                // An unregistered hmiId is still queried but changes no attribute.
                bool getParameterVisibility = _gpHandlerObj.Ps3Interpreter.GetParameterVisibility(hmiId);
                if (ParameterByParamHmiId.ContainsKey(hmiId))
                {
                    // Visible true becomes Hidden "False" and visible false becomes "True";
                    // registered entries that are not DeviceParameter are left alone.
                    string isHidden = getParameterVisibility ? false.ToString() : true.ToString();
                    if (ParameterByParamHmiId[hmiId] is DeviceParameter currentParameter)
                    {
                        currentParameter.SetAttributeValue(HiddenAtb, isHidden, true);
                    }
                }
            }
        }
    }
}
