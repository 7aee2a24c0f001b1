/*
 * Keeps each cached device parameter's Hidden attribute in step with the visibility the
 * interpreter reports, and mirrors Hidden onto the Visibility attribute of monitoring subgroups.
 * InitializeParameterForVisibilityMgmt caches parameters by hmiId in ParameterByParamHmiId and
 * sets their first Hidden value. UpdateParametersVisibility and UpdateParameterVisibilityState
 * later recompute or reset those values. The constructor subscribes to the active-tab attribute.
 * The first switch to the monitoring tab builds the subgroup map and subscribes to each matching
 * parameter's Hidden changes. ReleaseHandler detaches both kinds of subscription.
 */
using System;
using System.Collections.Generic;
using CommonParameterTemplates;
using ParametersManager.Architecture;
using ParametersManager.Tools;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Parameters;
using AtsOptimumParameterManager.OperationHandlers;
using AtsOptimumParameterManager.Utilities.Logger;

namespace AtsOptimumParameterManager.ParameterValueHandlers
{
    /// <summary>
    /// Class to handle the parameter visibility.
    /// </summary>
    public class ParameterVisibilityHandler
    {
        #region Private Members

        /// <summary>
        /// Paths resolved on the extra-data parameter manager port. The first yields the active
        /// tab, whose value ActiveTabChanged compares with "MonitoringTabPage". The second yields
        /// the flag that UpdateParametersVisibility reads.
        /// </summary>
        private const string ActiveTabPath = @"MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ActiveTab";
        private const string ParameterVisibilityModeAtbPath = @"MDL#Environment|CFG#States|CFG#AdditionnalStates|" +
                                                              @"CFG#ParameterVisibilityState|ATB#ParameterVisibilityModeOn";

        /// <summary>
        /// Kept so ReleaseHandler can detach ActiveTabChanged from the same attribute it was
        /// attached to. It stays null if the port or path is missing, and then no tab handling
        /// happens.
        /// </summary>
        private IAttribute _activeTabAttribute;
        /// <summary>
        /// Read on every UpdateParametersVisibility call. When it is null, the comparison with
        /// false fails, so that method changes nothing.
        /// </summary>
        private readonly IAttribute _parameterVisibilityMode;
        private const string HiddenAtb = "Hidden";
        private readonly GpHandler _gpHandlerObj;

        /// <summary>
        /// this indexer created to start caching the parameters in a dictionary for visibility purpose!
        /// so to avoid the iteration in the phase of UpdateState, so many times!
        /// </summary>
        public readonly Dictionary<string, IParameter> ParameterByParamHmiId;

        /// <summary>
        /// Maps a parameter hmiId to its monitoring subgroup. It is null until the monitoring tab
        /// is first shown and again after ReleaseHandler. ParamHiddenValueChanged indexes it
        /// directly while Hidden subscriptions exist.
        /// </summary>
        private Dictionary<string, IGroup> _monitoringParameterGroups;
        #endregion

        #region Public Methods

        /// <summary>
        /// Constructor Of ParameterVisibilityHandler
        /// </summary>
        /// <param name="gpHandler">GpHandler instance</param>
        public ParameterVisibilityHandler(GpHandler gpHandler)
        {
            // Any exception here, including the one thrown for a null handler, is logged and not
            // rethrown. Fields assigned after the failing step keep their defaults.
            try
            {
                _gpHandlerObj = gpHandler ?? throw new NullReferenceException("GpHandler object can not be null.");

                // Subscribe for Monitoring
                _parameterVisibilityMode = _gpHandlerObj.GetExtraDataParameterManagerPort()?.GetAttribute(ParameterVisibilityModeAtbPath);

                //Caching Parameters
                ParameterByParamHmiId = new Dictionary<string, IParameter>();

                // Must run after _gpHandlerObj is assigned, since it reaches the port through it.
                SubscribeForActiveTabChanged();
            }
            catch (Exception ex)
            {
             GpHMILogger.LogError($"Error while trying to create an instance of the ParameterVisibilityHandler! ErrorMsg:[{ex.Message}]");
            }
        }

        /// <summary>
        /// Method to update parameters visibility
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="listParamsHmiIdToUpdate">List of paramHmiIdToUpdate</param>
        public void UpdateParametersVisibility(object sender, List<string> listParamsHmiIdToUpdate)
        {
            try
            {
                // Nothing is recomputed unless GP consistency is enabled and the visibility-mode
                // flag reads false. A null or true flag leaves every parameter untouched.
                if (_gpHandlerObj.GpConsistencyHandler.IsGpConsistencyEnable)
                {
                    // 1. Update the visibility only in case of Expert Mode
                    if (_parameterVisibilityMode?.AsBoolean() == false)
                    {
                        // Ids not cached in ParameterByParamHmiId still cost one interpreter query
                        // each but change nothing.
                        foreach (string paramHmiId in listParamsHmiIdToUpdate)
                        {
                            UpdateParameterVisibility(paramHmiId);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
             GpHMILogger.LogError($"Error while trying update parameter visibility! ErrorMsg:[{ex.Message}]");
            }
        }

        /// <summary>
        /// ReleaseHandler Method
        /// </summary>
        public void ReleaseHandler()
        {
            try
            {
                //Unsubscribe for monitoring parameters visibility purpose!
                if (_monitoringParameterGroups != null)
                {
                    // Hidden attributes are looked up again through the current configuration
                    // rather than kept from subscription time. A parameter not found there is
                    // skipped.
                    foreach (var paramHmiId in _monitoringParameterGroups.Keys)
                    {
                        var paramHiddenAtb = _gpHandlerObj.GetCurrentConfiguration().GetParameter(paramHmiId)?.GetAttribute(HiddenAtb);
                        if (paramHiddenAtb != null)
                            paramHiddenAtb.ValueChanged -= ParamHiddenValueChanged;
                    }
                    // Resetting to null returns the map to its state before the monitoring tab was
                    // first shown.
                    _monitoringParameterGroups?.Clear();
                    _monitoringParameterGroups = null;
                }

                //Unsubscribe for active tab.
                if (_activeTabAttribute != null)
                {
                    _activeTabAttribute.ValueChanged -= new IAttributeValueChangedHandler(ActiveTabChanged);
                }
            }
            catch (Exception ex)
            {
             GpHMILogger.LogError($"Error while trying to ReleaseHandler in Parameter Visibility Handler! ErrorMsg:[{ex.Message}]");
            }
        }

        #endregion Public Functions

        #region Private Functions
        /// <summary>
        /// Initialize the parameter for visibility management.
        /// </summary>
        /// <param name="deviceParameter">devideParamter</param>
        internal void InitializeParameterForVisibilityMgmt(DeviceParameter deviceParameter)
        {
            try
            {
                // Get the paramHmiId extended attribute
                var paramHmiIdAtb = deviceParameter.GetAttribute("hmiId");

                // Is it a DisplayCommand object?
                if (!string.IsNullOrEmpty(paramHmiIdAtb?.AsString()))
                {
                    // Add the attribute and the parameter mnemonic into dictionary if it does not exists.
                    if (!ParameterByParamHmiId.ContainsKey(paramHmiIdAtb.AsString()))
                    {
                        // The first parameter registered under an hmiId is kept. A later one with
                        // the same id is not cached, but the update below still acts by id, so it
                        // changes the cached parameter.
                        ParameterByParamHmiId.Add(paramHmiIdAtb.AsString(), deviceParameter);
                    }

                    // update the parameter visibility.
                    UpdateParameterVisibility(paramHmiIdAtb.AsString());
                }
            }
            catch (Exception ex)
            {
             GpHMILogger.LogError($"Error While Trying to Initilaze Parameter Visibility Management Status! ErrorMsg:[{ex.Message}]");
            }
        }

        /// <summary>
        /// Update Parameter Visibility State Method
        /// </summary>
        /// <param name="parameterVisibilityState">ParameterVisibilityState</param>
        internal void UpdateParameterVisibilityState(bool parameterVisibilityState)
        {
            try
            {
                // True resets every cached parameter to shown. False asks the interpreter again
                // for each cached hmiId.
                if (parameterVisibilityState)
                {
                    // Show all the parameters
                    ShowAllParameters();
                }
                else
                {
                    // Make only the necessary to be visible.
                    HideTheNonActiveParameters();
                }
            }
            catch (Exception ex)
            {
               GpHMILogger.LogError($"Error while trying to Update Parameter Visibility State business-case! ErrorMsg:[{ex.Message}]");
            }
        }

        private void SubscribeForActiveTabChanged()
        {
            var extraDataParamPort = _gpHandlerObj.GetExtraDataParameterManagerPort();
            _activeTabAttribute = extraDataParamPort?.GetAttribute(ActiveTabPath);
            if (_activeTabAttribute != null)
            {
                _activeTabAttribute.ValueChanged += new IAttributeValueChangedHandler(ActiveTabChanged);
            }
        }

        private void ActiveTabChanged(object sender, IAttribute attribute)
        {
            // The monitoring setup runs only once. Later switches to this tab, or to any other
            // tab, do nothing while the map exists.
            if (attribute.AsString().Equals("MonitoringTabPage") && _monitoringParameterGroups == null)
            {
                _monitoringParameterGroups = new Dictionary<string, IGroup>();
                InitializeForMonitoringNodesForVisibility("DISP_MainGfxMenu");
            }
        }

        private void InitializeForMonitoringNodesForVisibility(string groupName)
        {
            // The group is looked up by name in the ExtraDataPM model on every call, including
            // recursive ones. Nested subgroups must therefore be reachable from the model by their
            // own id.
            var dispMainGfxMenu =
                _gpHandlerObj.GetDtmDeviceBrick().ExtraDataParametersManager?.GetModel("ExtraDataPM")
                    .GetGroup(groupName);
            if (dispMainGfxMenu != null)
            {
                foreach (var subGroup in dispMainGfxMenu.GetSubgroups())
                {
                    // Subgroup ids carry a prefix before the hmiId. For example,
                    // "Monitoring.TVMonitoring.X" gives "X", and an id without the prefix is used
                    // unchanged.
                    var paramHmiId = subGroup.Id.Replace("Monitoring.TVMonitoring.", string.Empty);
                    if (!string.IsNullOrEmpty(paramHmiId) && !_monitoringParameterGroups.ContainsKey(paramHmiId))
                    {
                        // Only subgroups whose id maps to a parameter in the current configuration
                        // are registered. For a duplicate hmiId, the first subgroup is kept.
                        var actualParam = _gpHandlerObj.GetCurrentConfiguration().GetParameter(paramHmiId);
                        if (actualParam != null)
                        {
                            _monitoringParameterGroups.Add(paramHmiId, subGroup);

                            //Subscribe for Hidden attribute
                            var paramHiddenAtb = actualParam.GetAttribute(HiddenAtb);
                            if (paramHiddenAtb != null)
                            {
                                // The initial Visibility is the inverse of Hidden, matching what
                                // ParamHiddenValueChanged sets on later changes.
                                paramHiddenAtb.ValueChanged += ParamHiddenValueChanged;

                                //Update the visibility in case Visible is different!
                                subGroup.GetAttribute("Visibility")?.ChangeFrom(this, !paramHiddenAtb.AsBoolean(), true);
                            }
                        }
                    }

                    //Get subgroups for the current subgroup
                    if (subGroup.GetSubgroups().Count > 0)
                    {
                        // Recursion looks this subgroup up by id and registers its subgroups.
                        InitializeForMonitoringNodesForVisibility(subGroup.Id);
                    }
                }
            }
        }

        private void ParamHiddenValueChanged(object sender, IAttribute attribute)
        {
            //hidden value changed!
            var actualParam = attribute.Parent;
            if (actualParam != null)
            {
                // The parent parameter's Id is the key. A change is mirrored only where that Id
                // equals the hmiId taken from the subgroup id.
                if (_monitoringParameterGroups.ContainsKey(actualParam.Id))
                {
                    _monitoringParameterGroups[actualParam.Id]?.GetAttribute("Visibility")?.ChangeFrom(this, !attribute.AsBoolean(), true);
                }
            }
        }

        /// <summary>
        /// Show All Parameters Method
        /// </summary>
        private void ShowAllParameters()
        {
            // Only DeviceParameter entries are changed. Hidden is written as the string "False"
            // without asking the interpreter.
            foreach (var param in ParameterByParamHmiId.Values)
            {
                if (param is DeviceParameter deviceParameter)
                {
                    deviceParameter.SetAttributeValue(HiddenAtb, "False");
                }
            }
        }

        /// <summary>
        /// Show The Active Parameters Method : Make only the necessary to be visible
        /// </summary>
        private void HideTheNonActiveParameters()
        {
            foreach (string hmiId in ParameterByParamHmiId.Keys)
            {
                UpdateParameterVisibility(hmiId);
            }
        }

        /// <summary>
        /// UpdateParameterVisibility Method
        /// </summary>
        /// <param name="hmiId">Parameter HmiId</param>
        private void UpdateParameterVisibility(string hmiId)
        {
            if (!string.IsNullOrEmpty(hmiId))
            {
                // GP Access!
                var isVisible = _gpHandlerObj.Ps3Interpreter.GetParameterVisibility(hmiId);
                // The interpreter is queried before this check. For example, a visible parameter
                // gets Hidden "False" and a non-visible one gets "True".
                if (ParameterByParamHmiId.ContainsKey(hmiId))
                {
                    string hidden = isVisible ? "False" : "True";
                    if (ParameterByParamHmiId[hmiId] is DeviceParameter deviceParameter)
                    {
                        deviceParameter.SetAttributeValue(HiddenAtb, hidden);
                    }
                }
            }
        }

        #endregion Private Functions
    }
}
