/*
 * Builds a table of monitoring parameters for the currently selected group and sends it to the
 * HMI. InitializePresenter resolves the device brick and the parameter model brick, which supplies
 * the group dictionary. It also looks up HMI extra-data attributes and subscribes to the
 * active-tab and refresh attributes. A set request records the selected group key in
 * _currentSelectedNode and stores it in the last-selected attribute. A GetMonitoringParamList
 * request, or a change to either subscribed attribute, calls LoadConfiguration, which rebuilds the
 * table for that key and resets the refresh attribute to false. ReleasePresenter removes both
 * subscriptions.
 */
using System;
using System.Data;
using RENLAVO.SysDev.Architecture;
using GUIDeviceLibrary.SketchView;
using KernelInterfaces.Techno;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;
using AtsBasicParameterManager;
using UIMessagesLibrary.UISpecificMessages;
using ParametersManager.Services;
using ParametersManager.Valorizations.Attributes.Enum;
using System.Collections.Generic;
namespace AtsBasicDrivePanelPresenters.Display
{
    /// <summary>
    /// Business Presenter for the monitoring parameter grid
    /// </summary>
    public class MonitoringGridBusinessPresenter : SketchViewBaseBusinessPresenter
    {
        /// <summary>
        /// Current selected node
        /// </summary>
        string _currentSelectedNode = string.Empty;

        /// <summary>
        /// Active tab Model tree path
        /// </summary>
        private const string ActiveTabPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ActiveTab";

        /// <summary>
        /// Monitoring Parameters refreshed attribute path
        /// </summary>
        private const string MonitoringParamRefreshed = "MDL#Environment|CFG#AdditionnalStates|CFG#MonitoringParamGrid|ATB#MoniteredParamRefereshed";

        /// <summary>
        /// Last selected Monitoring Parameter group attribute path
        /// </summary>
        private const string LastSelectedMonitoringGrp = "MDL#Environment|CFG#AdditionnalStates|CFG#MonitoringParamGrid|ATB#LastSelectedMoniteringParamGroup";

        /// <summary>
        /// Reference to Monitoring Parameter refreshed attribute.
        /// </summary>
        IAttribute _monitoringParamRefreshedAtb;

        /// <summary>
        /// Reference to Last selected Monitoring Parameter group attribute.
        /// </summary>
        IAttribute _lastSelectedMonitoringGrpAtb;

        /// <summary>
        /// Reference to Active Tab attribute.
        /// </summary>
        IAttribute _activeTab;
        /// <summary>
        /// Column names of the table built by LoadConfiguration; the Value constant names the
        /// "CurrentValue" column, which holds the text from GetDisplayedValue.
        /// </summary>
        const string Code = "Code";
        const string Value = "CurrentValue";
        const string Minvalue = "MinValue";
        const string Maxvalue = "MaxValue";
        /// <summary>
        /// Compared with the active-tab attribute's string; only when they match does a tab change
        /// push a rebuilt table.
        /// </summary>
        const string DisplayTab = "MonitoringTabPage";

        /// <summary>
        /// Used only by activeTab_ValueChanged, where a missing brick or kernel causes the
        /// presenter to unsubscribe.
        /// </summary>
        IDeviceBrick _deviceBrick = null;

        /// <summary>
        /// The only set infoId that also stores the value as a panel property; every other set
        /// infoId is acknowledged without action.
        /// </summary>
        const string DataSourceDataSet = "DATA_SOURCE_DATASET";
        const string GetMonitoringParamList = "GetMonitoringParamList";

        /// <summary>
        /// Reference a list of parameters under Monitoring groups
        /// Key - String (e.g: 4 Motor_Protections)
        /// Value - Dictionary with the Key - Display code (e.g:- MON0020) and Value - IParameter 
        /// </summary>
        Dictionary<string, Dictionary<string, IParameter>> MonitoringParamGrpDict;

        /// <summary>
        /// Stays null if the parameter model element is missing or is not an
        /// AtlasParameterManagerBrick; either case makes InitializePresenter report failure.
        /// </summary>
        AtlasParameterManagerBrick _devicePm;

        /// <summary>
        /// Initialize the presenter.
        /// </summary>
        /// <param name="id">presenter id.</param>
        /// <returns>True if success</returns>
        public override bool InitializePresenter(string id)
        {
            // Becomes false only when the parameter model brick cannot be resolved; a missing HMI
            // extra-data brick leaves initialization successful.
            bool treatmentSucceeded = true;
            try
            {
                if (kernel != null)
                {
                    panelId = id;
                    string domainId = kernel.DomainId;
                    // Element ids are built by prefixing the kernel's domain id to a fixed path.
                    _deviceBrick = kernel.ElementsProvider?.GetElement<DeviceBrick>(domainId + "#DEV#Drive#DeviceModule.DD.Device");

                    // The "as" cast yields null when the element exists but has another type,
                    // which is handled the same way as a missing element.
                    _devicePm = kernel.ElementsProvider?.GetElement<ParametersManagerBrick>(string.Concat(domainId, "#DEV#Drive#DeviceModule.CD.ParameterModel")) 
                        as AtlasParameterManagerBrick;
                    if (_devicePm == null)
                    {
                        treatmentSucceeded = false;
                    }
                    else
                    {
                        // Fetched once here; LoadConfiguration reads this stored reference and
                        // never re-queries the brick.
                        MonitoringParamGrpDict = _devicePm.GetMonitoringParameterDictionary();
                    }
                    ParametersManagerBrick hmiData = kernel.ElementsProvider?.GetElement<ParametersManagerBrick>(domainId + "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel");

                    if (hmiData != null)
                    {
                        //Active Tab
                        _activeTab = hmiData.parameterManagerPort.GetAttribute(ActiveTabPath);
                        if (_activeTab != null)
                        {
                            // Removed again in ReleaseEventSubscriptions.
                            _activeTab.ValueChanged += activeTab_ValueChanged;
                        }

                        //Monitoring Param Refreshed
                        _monitoringParamRefreshedAtb = hmiData.parameterManagerPort.GetAttribute(MonitoringParamRefreshed);
                        if (_monitoringParamRefreshedAtb != null)
                        {
                            _monitoringParamRefreshedAtb.ValueChanged += MonitoringParamRefreshedAtbValueChanged;
                        }

                        //Last Selected Monitoring Parameter Group
                        _lastSelectedMonitoringGrpAtb = hmiData.parameterManagerPort.GetAttribute(LastSelectedMonitoringGrp);
                    }

                }
            }
            catch (Exception e)
            {
            }
            // The non-short-circuit & ensures base initialization runs even after a failure or a
            // swallowed exception. panelId is assigned only when kernel is non-null.
            return treatmentSucceeded & base.InitializePresenter(panelId);
        }
        /// <summary>
        /// treat a specificComHMIMessage request / set / read.
        /// </summary>
        /// <param name="request">any UiRequestMessage</param>
        /// <returns>a valid UiResponseMessage</returns>
        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            // Remains null for request types and get infoIds that are not handled below, and null
            // is what the caller receives.
            UiResponseMessage response = null;
            try
            {
                GetInfoRqst getRequest = request as GetInfoRqst;
                if (getRequest != null)
                {
                    if (getRequest.InfoId != null && getRequest.InfoId.Equals(GetMonitoringParamList, StringComparison.OrdinalIgnoreCase))
                    {
                        response = GetInfoIdValue(getRequest.InfoId);
                    }
                    else if (getRequest.InfoId != null && (getRequest.InfoId.Equals("IsPS3FDT", StringComparison.OrdinalIgnoreCase)))
                    {
                        // Delegated to the base implementation rather than to this class's
                        // override.
                        response = base.GetInfoIdValue(getRequest.InfoId);
                    }
                }
                SetInfoRqst setRequest = request as SetInfoRqst;
                if (setRequest != null)
                {
                    // Every set request is treated as a group selection, whatever its infoId.
                    response = SetInfoIdValue(setRequest.InfoId, setRequest.Value);
                    // A null value makes ToString throw after the response was created. The
                    // exception is caught, so the caller gets Success false and the last-selected
                    // attribute is left unchanged.
                    _currentSelectedNode = setRequest.Value.ToString();
                    _lastSelectedMonitoringGrpAtb?.ChangeFrom(this, _currentSelectedNode);
                }
            }
            catch (Exception e)
            {
            }
            return response;
        }
        /// <summary>
        /// Release the presenter.
        /// </summary>
        /// <returns>True if success</returns>
        public override bool ReleasePresenter()
        {
            try
            {
                // Exceptions are swallowed so that base release always runs.
                ReleaseEventSubscriptions();
            }
            catch (Exception e)
            {
            }
            return base.ReleasePresenter();
        }

        /// <summary>
        /// query a infoId to the Bp.
        /// </summary>
        /// <param name="infoId">Id of the information.</param>
        /// <returns>a valid UiResponseMessage with the value</returns>
        protected override UiResponseMessage GetInfoIdValue(string infoId)
        {
            // For any infoId other than GetMonitoringParamList, the response carries the id with
            // no value.
            GetInfoRsp response = new GetInfoRsp(panelId) { InfoId = infoId };
            try
            {
                if (infoId.Equals(GetMonitoringParamList, StringComparison.OrdinalIgnoreCase))
                {
                    response.Value = LoadConfiguration();
                }
            }
            catch (Exception ex)
            {
            }
            return response;
        }

        /// <summary>
        /// Handle MonitoringParamRefreshed Attribute change.
        /// </summary>
        /// <param name="sender"> sender for the call</param>
        /// <param name="attribute"> Attribute changed</param>
        private void MonitoringParamRefreshedAtbValueChanged(object sender, IAttribute attribute)
        {
            // Pushes the table rebuilt for the current group whatever the attribute's new value
            // is.
            UiEventMessage eventMessage = new EventInfo(panelId)
            {
                InfoId = GetMonitoringParamList,
                Value = LoadConfiguration()
            };
            NotifyHMIEventOccured(new UiEventMessage[] { eventMessage });
        }

        /// <summary>
        /// Handle ActiveTab Attribute change.
        /// </summary>
        /// <param name="sender"> sender for the call</param>
        /// <param name="attribute">Attribute changed</param>
        private void activeTab_ValueChanged(object sender, IAttribute attribute)
        {
            // Unsubscribes when the device brick or its kernel is gone, but still goes on to push
            // a table on this call if the tab matches.
            if (_deviceBrick?.Kernel == null)
            {
                ReleaseEventSubscriptions();
            }
            // string.Equals here is ordinal and case-sensitive, unlike the request infoId checks.
            if (_activeTab != null && string.Equals(_activeTab.AsString() ,DisplayTab))
            {
                UiEventMessage eventMessage = new EventInfo(panelId)
                {
                    InfoId = GetMonitoringParamList,
                    Value = LoadConfiguration()
                };
                NotifyHMIEventOccured(new UiEventMessage[] { eventMessage });
            }
        }
        /// <summary>
        /// Detaches both handlers; called from ReleasePresenter and from the tab handler.
        /// </summary>
        private void ReleaseEventSubscriptions()
        {
            if (_activeTab != null)
            {
                _activeTab.ValueChanged -= activeTab_ValueChanged;
            }
            if (_monitoringParamRefreshedAtb != null)
            {
                _monitoringParamRefreshedAtb.ValueChanged -= MonitoringParamRefreshedAtbValueChanged;
            }
        }
        /// <summary>
        /// asks to the business presenter to set a given key line with a given infoId:
        /// </summary>
        /// <param name="infoId">the managed infoId</param>
        /// <param name="newValue">the value to set</param>
        /// <returns>a valid UiResponseMessage</returns>
        private UiResponseMessage SetInfoIdValue(string infoId, object newValue)
        {
            // Success starts false and stays false only when newValue is null.
            SetInfoRsp response = new SetInfoRsp(panelId) { InfoId = infoId, Success = false };
            if (newValue != null)
            {
                // This is an ordinal, case-sensitive comparison, unlike the OrdinalIgnoreCase
                // checks used for get requests.
                if (infoId == DataSourceDataSet)
                {
                    SetPropertyValue(panelId, DataSourceDataSet, newValue);
                    _currentSelectedNode = newValue.ToString();
                    response.Success = true;
                }
                else
                {
                    response.Success = true;
                }
            }
            return response;
        }

        /// <summary>
        /// Reads the parameters and load in to DataTable format.
        /// </summary>
        /// <returns></returns>
        private DataTable LoadConfiguration()
        {
            DataTable copyOfDt = null;

            // The using block disposes the working table, so a copy is returned to the caller.
            using (DataTable dt = new DataTable())
            {
                //Create Headers
                dt.Columns.Add(Code, typeof(string));
                dt.Columns.Add("LongLabel", typeof(string));
                dt.Columns.Add(Value, typeof(string));
                dt.Columns.Add(Minvalue, typeof(string));
                dt.Columns.Add(Maxvalue, typeof(string));

                //Load from dictionary
                if (MonitoringParamGrpDict != null && MonitoringParamGrpDict.ContainsKey(_currentSelectedNode))
                {
                    // With no selection yet (an empty key) or an unknown group, only the header
                    // columns are returned.
                    foreach (IParameter item in MonitoringParamGrpDict[_currentSelectedNode].Values)
                    {
                        IExtendedAttribute hidden = item.GetAttribute("Hidden");
                        // Parameters whose "Hidden" attribute is true are left out of the grid.
                        if (hidden != null && hidden.AsBoolean())
                        {
                            continue;
                        }
                        // The Code column is filled from the "Mnemo" attribute, not from the
                        // dictionary key.
                        string display = item.GetAttributeValue("Mnemo") ?? string.Empty;

                        var longLabel = item.GetAttribute("LongLabel");
                        string longLabelAtb = string.Empty;

                        if (longLabel != null)
                        {
                            longLabelAtb = longLabel.AsString();
                        }

                        // Enum values become their display string; other values become number plus
                        // unit.
                        string value = GetDisplayedValue(item);
                        string minValue = item.GetAttributeValue("DisplayedMinValue") ?? string.Empty;
                        string maxValue = item.GetAttributeValue("DisplayedMaxValue") ?? string.Empty;
                        // The argument order must match the column order added above.
                        dt.Rows.Add(display, longLabelAtb, value, minValue, maxValue);

                    }
                }

                copyOfDt = dt.Copy();
            }
            // Every rebuild, whether from a request or an event, resets the refresh flag to false.
            _monitoringParamRefreshedAtb?.ChangeFrom(this, false);

            return copyOfDt;
        }
       
        /// <summary>
        /// Method to get the displayed value.
        /// </summary>
        /// <param name="iParam">IParameter</param>
        /// <returns>Displayed value.</returns>
        private string GetDisplayedValue(IParameter iParam)
        {
            string strValue = string.Empty;
            // A null parameter or a parameter without a "Value" attribute yields an empty string.
            var valueAtb = iParam?.GetAttribute("Value");
            if (valueAtb is IEnumerableAttribute)
            {
                // The enum display text comes from the ParametersManagerServices internal service;
                // only the first returned element is used.
                var retval = kernel.ServicesManager.ExecuteInternalService("ParametersManagerServices", new object[] { PMServicesType.GetEnumDisplayedValueString, valueAtb });
                if (retval != null && retval.Length > 0)
                {
                    // A non-string first element makes strValue null.
                    strValue = retval[0] as string;
                }
            }
            else if (valueAtb != null)
            {
                strValue = iParam.GetAttributeValue("DisplayedValue");
                if (strValue != null)
                {
                    // Keeps the first space-separated token and appends UnitLabel. For example,
                    // "12.5 A" with UnitLabel "A" gives "12.5 A". A null UnitLabel leaves a
                    // trailing space, "12.5 ".
                    var splitValue = strValue.Split(' ');
                    if (splitValue.Length > 0)
                    {
                        strValue = splitValue[0] + " " + iParam.GetAttributeValue("UnitLabel");
                    }
                }
                else
                {
                    // Without a DisplayedValue, the raw "Value" text is used and no unit is
                    // appended.
                    strValue = iParam.GetAttributeValue("Value");
                }
            }
            return strValue;
        }
    }
}
