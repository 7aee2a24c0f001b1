/*
 * Supplies a monitoring panel with a grid of the drive's monitoring parameters for the currently
 * selected group. Initialization fetches the group dictionary from the device's parameter manager
 * and subscribes to the active-tab and refresh-flag attributes of the extra-data model. A SetInfo
 * request selects the group by its value and stores it as the last selected group. A
 * GetMonitoringParamList request, a switch to the monitoring tab or a change of the refresh flag
 * rebuilds the grid. Each rebuild creates a six-column DataTable of code, long label, current,
 * default, minimum and maximum values, skips hidden parameters, and then resets the refresh flag
 * to false.
 */
using System;
using System.Collections.Generic;
using System.Data;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using GUIDeviceLibrary.SketchView;
using Ats48PlusParameterManager;
using KernelInterfaces.Techno;
using ParametersManager.Architecture;
using ParametersManager.Services;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;
using UIMessagesLibrary.UISpecificMessages;
using GetInfoRsp = UIMessagesLibrary.UISpecificMessages.GetInfoRsp;
using SetInfoRsp = UIMessagesLibrary.UISpecificMessages.SetInfoRsp;
using ParametersManager.Valorizations.Attributes.Enum;

namespace ATS48PlusDrivePanelPresenters.Display
{
    public class MonitoringGridBusinessPresenter : SketchViewBaseBusinessPresenter
    {
        #region Private const

        /// <summary>
        /// Attribute paths in the extra-data model for the active tab, a flag asking for a grid
        /// refresh, and the last selected monitoring group.
        /// </summary>
        private const string ActiveTabPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ActiveTab";
        private const string MonitoringParamRefreshed = "MDL#Environment|CFG#AdditionnalStates|CFG#MonitoringParamGrid|ATB#MoniteredParamRefereshed";
        private const string LastSelectedMonitoringGrp = "MDL#Environment|CFG#AdditionnalStates|CFG#MonitoringParamGrid|ATB#LastSelectedMoniteringParamGroup";

        private IAttribute _monitoringParamRefreshedAtb;
        private IAttribute _lastSelectedMonitoringGrpAtb;
        private IAttribute _activeTab;
        /// <summary>
        /// Key of the group shown in the grid. It starts empty, only SetInfo requests change it,
        /// and LoadConfiguration reads it on every rebuild.
        /// </summary>
        private string _currentSelectedNode = string.Empty;

        #endregion

        #region Private const

        private const string Code = "Code";
        private const string Value = "CurrentValue";
        private const string DefaultValue = "DefaultValue";
        private const string Minvalue = "MinValue";
        private const string Maxvalue = "MaxValue";
        private const string DisplayTab = "MonitoringTabPage";

        private IDeviceBrick _deviceBrick;
        private const string DataSourceDataSet = "DATA_SOURCE_DATASET";
        private AtlasParameterManagerBrick _devicePm = null;
        /// <summary>
        /// Maps a group key to that group's parameters; LoadConfiguration uses only the Values of
        /// the inner dictionary.
        /// </summary>
        private Dictionary<string, Dictionary<string, IParameter>> MonitoringParamGrpDict;
        #endregion

        #region Override Methods

        public override bool InitializePresenter(string id)
        {
            bool result = true;
            try
            {
                // panelId is set first because the base initialization at the end, and every
                // response built later, use it.
                panelId = id;

                _deviceBrick = kernel?.ElementsProvider?.GetElement<DeviceBrick>(kernel?.DomainId + "#DEV#Drive#DeviceModule.DD.Device");
                _devicePm = kernel?.ElementsProvider?.GetElement<ParametersManagerBrick>(kernel?.DomainId +
                            "#DEV#Drive#DeviceModule.CD.ParameterModel") as AtlasParameterManagerBrick;

                if (_devicePm == null)
                {
                    result = false;
                }
                else
                {
                    // LoadConfiguration returns a table with no rows while this dictionary is
                    // unset, so its rows come only when this branch ran.
                    MonitoringParamGrpDict = _devicePm.GetMonitoringParameterDictionary();
                }

                // If the extra-data model is missing, all three attributes stay null. The grid
                // still answers requests, but events never refresh it and the last selection is
                // not stored.
                ParametersManagerBrick extraDataPm =
                   kernel?.ElementsProvider?.GetElement<ParametersManagerBrick>(kernel?.DomainId +
                                                                                "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel");
                if (extraDataPm != null)
                {
                    _activeTab = extraDataPm.parameterManagerPort.GetAttribute(ActiveTabPath);
                    if (_activeTab != null)
                    {
                        _activeTab.ValueChanged += activeTab_ValueChanged;
                    }

                    _monitoringParamRefreshedAtb =
                        extraDataPm.parameterManagerPort.GetAttribute(MonitoringParamRefreshed);
                    if (_monitoringParamRefreshedAtb != null)
                    {
                        _monitoringParamRefreshedAtb.ValueChanged += MonitoringParamRefreshedAtbValueChanged;
                    }

                    _lastSelectedMonitoringGrpAtb =
                        extraDataPm.parameterManagerPort.GetAttribute(LastSelectedMonitoringGrp);
                }
            }
            catch (Exception)
            {
            }
            // The non-short-circuit & runs base initialization even when the parameter model was
            // missing or an exception was swallowed above. The result is false if either step
            // fails.
            return result & base.InitializePresenter(panelId);
        }

        public override KernelInterfaces.Techno.UiResponseMessage TreatCurrentRequest(KernelInterfaces.Techno.UiRequestMessage request)
        {
            KernelInterfaces.Techno.UiResponseMessage response = null;
            try
            {
                if (request!=null)
                {
                    if (request is GetInfoRqst getInfoRqst)
                    {
                        // Only two info ids are answered: the grid list goes to this class's
                        // GetInfoIdValue and IsPS3FDT goes straight to the base version. Any other
                        // GetInfo request returns null.
                        if (getInfoRqst.InfoId != null && getInfoRqst.InfoId == "GetMonitoringParamList")
                        {
                            response = GetInfoIdValue(getInfoRqst.InfoId);
                        }
                        else if (getInfoRqst.InfoId != null && getInfoRqst.InfoId == "IsPS3FDT")
                        {
                            response = base.GetInfoIdValue(getInfoRqst.InfoId);
                        }
                    }
                }

                if (request!=null)
                {
                    // Every SetInfo request, whatever its InfoId, makes its value the selected
                    // group and stores it in the last-selected attribute. A null value yields a
                    // failed response and then throws on ToString; the exception is caught, so the
                    // selection stays unchanged.
                    if (request is SetInfoRqst setInfoRqst)
                    {
                        response = SetInfoIdValue(setInfoRqst.InfoId, setInfoRqst.Value);
                        _currentSelectedNode = setInfoRqst.Value.ToString();
                        _lastSelectedMonitoringGrpAtb?.ChangeFrom(this, _currentSelectedNode);
                        
                    }
                }

               
            }
            catch (Exception)
            {
            }
            return response;
        }

        public override bool ReleasePresenter()
        {
            ReleaseEventSubscriptions();
            return base.ReleasePresenter();
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Any id other than GetMonitoringParamList gets a response with a null Value.
        /// </summary>
        protected override UiResponseMessage GetInfoIdValue(string infoId)
        {
            GetInfoRsp response = new GetInfoRsp(panelId) { InfoId = infoId };
            try
            {
                if (infoId == "GetMonitoringParamList")
                {
                    response.Value = LoadConfiguration();
                }
                
            }
            catch (Exception)
            {
            }
            return response;
        }

        #endregion


        #region Private Methods

      
        /// <summary>
        /// Any change of the refresh flag pushes a freshly built grid to the HMI, whatever value it
        /// changed to.
        /// </summary>
        private void MonitoringParamRefreshedAtbValueChanged(object sender, IAttribute attribute)
        {
            EventInfo infoMessage =
                new EventInfo(panelId)
                {
                    InfoId = "GetMonitoringParamList",
                    Value = LoadConfiguration()
                };
            NotifyHMIEventOccured(infoMessage);
        }

        private void activeTab_ValueChanged(object sender, IAttribute attribute)
        {
            // When the device brick no longer has a kernel, both subscriptions are dropped, but
            // this call still goes on to check the tab.
            if (_deviceBrick?.Kernel == null)
            {
                ReleaseEventSubscriptions();
            }
            // The grid is rebuilt and pushed only when the newly active tab is MonitoringTabPage.
            if (_activeTab != null && string.Equals(_activeTab.AsString() , DisplayTab))
            {
                EventInfo infoMessage =
                    new EventInfo(panelId)
                    {
                        InfoId = "GetMonitoringParamList",
                        Value = LoadConfiguration()
                    };
                NotifyHMIEventOccured(infoMessage);
            }
        }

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
        /// Any non-null value succeeds; only the DATA_SOURCE_DATASET id also stores the value as a
        /// panel property.
        /// </summary>
        private UiResponseMessage SetInfoIdValue(string infoId, object newValue)
        {
            SetInfoRsp response = new SetInfoRsp(panelId) { InfoId = infoId, Success = false };
            if (newValue != null)
            {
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

        private DataTable LoadConfiguration()
        {
            // Column order must match the order of values in Rows.Add below, since rows are filled
            // by position.
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add(Code, typeof(string));
            dataTable.Columns.Add("LongLabel", typeof(string));
            dataTable.Columns.Add(Value, typeof(string));
            dataTable.Columns.Add(DefaultValue, typeof(string));
            dataTable.Columns.Add(Minvalue, typeof(string));
            dataTable.Columns.Add(Maxvalue, typeof(string));

            if (MonitoringParamGrpDict != null && MonitoringParamGrpDict.ContainsKey(_currentSelectedNode))
            {
                foreach (var dict in MonitoringParamGrpDict[
                    _currentSelectedNode].Values)
                {

                    // A parameter without a Hidden attribute counts as visible.
                    if (!(dict.GetAttribute("Hidden")?.AsBoolean() ?? false))
                    {
                        string mnemo = dict.GetAttributeValue("Mnemo") ?? string.Empty;
                        IAttribute labelAttribute = dict.GetAttribute("LongLabel");
                        string label = string.Empty;
                        if (labelAttribute != null)
                        {
                            label = labelAttribute.AsString();
                        }
                        string value = GetDisplayedValue(dict);
                        // Missing default, minimum or maximum attributes become empty strings in
                        // the row rather than nulls.
                        string defaultValue = dict.GetAttributeValue("DisplayedFactoryValue") ?? string.Empty;
                        string minValue = dict.GetAttributeValue("DisplayedMinValue") ?? string.Empty;
                        string maxValue = dict.GetAttributeValue("DisplayedMaxValue") ?? string.Empty;

                        dataTable.Rows.Add(mnemo, label,
                            value,
                            defaultValue,
                            minValue,
                            maxValue);
                    }
                }
            }
            // Clears the refresh flag after each build, including builds that the flag itself
            // started.
            _monitoringParamRefreshedAtb?.ChangeFrom(this, false);
            return dataTable;
        }

        /// <summary>
        /// Formats a parameter's value for display. Enumerable attributes go through the parameters
        /// manager's GetDisplayedValue service, which supplies the first element of its result.
        /// Other values keep the first space-separated token of DisplayedValue and append
        /// UnitLabel, so 12.5 A with UnitLabel A gives 12.5 A. A missing DisplayedValue falls back
        /// to the raw Value text.
        /// </summary>
        private string GetDisplayedValue(IParameter iParam)
        {
            string value = string.Empty;
            IAttribute valueAttribute = iParam?.GetAttribute("Value");
            if (valueAttribute != null)
            {
                if (valueAttribute is IEnumerableAttribute)
                {
                    value =
                        ((object[])kernel.ServicesManager.ExecuteInternalService("ParametersManagerServices",
                            PMServicesType.GetDisplayedValue,
                            valueAttribute))?[0] as string;
                }
                else
                {
                    value = iParam.GetAttributeValue("DisplayedValue");
                    if (value != null)
                    {
                        // Split always returns at least one element, so the first token exists
                        // whenever DisplayedValue is not null. Only that token is kept before the
                        // unit label is added again.
                        string[] values = value.Split(' ');
                        if (values.Length > 0)
                        {
                            value = values[0] + " " + iParam.GetAttributeValue("UnitLabel");
                        }
                    }
                    else
                    {
                        value = iParam.GetAttributeValue("Value");
                    }
                }
            }
            return value;
        }
        #endregion
    }
}
