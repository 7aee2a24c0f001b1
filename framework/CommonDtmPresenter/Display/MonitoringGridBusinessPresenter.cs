using System;
using System.Collections.Generic;
using System.Data;
using GUIDeviceLibrary.SketchView;
using KernelInterfaces.Techno;
using ParametersManager.Architecture;
using ParametersManager.Services;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Parameters;
using UIMessagesLibrary.UISpecificMessages;

namespace CommonDtmPresenter.Display
{
    /// <summary>
    /// The business side of the monitoring grid shared by the drives: each drive gives its
    /// monitoring parameters by group (GetMonitoringParametersDictionary); the panel selects a group
    /// (any SetInfo, the group as value; it is kept in the environment's last selected group) and
    /// reads its visible parameters as a table (GetInfo "GetMonitoringParamList": code, long label,
    /// current, default, min and max value), pushed again when the monitoring tab becomes active or
    /// the environment says the parameters were refreshed.
    /// </summary>
    public abstract class MonitoringGridBusinessPresenter : SketchViewBaseBusinessPresenter
    {
        private const string GetMonitoringParamList = "GetMonitoringParamList";
        private const string DataSourceDataSet = "DATA_SOURCE_DATASET";
        private const string MonitoringTab = "MonitoringTabPage";
        private const string EnvironmentModelPath = "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
        private const string ActiveTabPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ActiveTab";
        private const string RefreshedPath = "MDL#Environment|CFG#AdditionnalStates|CFG#MonitoringParamGrid|ATB#MoniteredParamRefereshed";
        private const string LastSelectedGroupPath = "MDL#Environment|CFG#AdditionnalStates|CFG#MonitoringParamGrid|ATB#LastSelectedMoniteringParamGroup";

        private Dictionary<string, Dictionary<string, IParameter>> groups;
        private IAttribute activeTab;
        private IAttribute refreshed;
        private IAttribute lastSelectedGroup;
        private string selectedGroup = string.Empty;

        /// <summary>The drive's monitoring parameters: by group, then by display code.</summary>
        protected abstract Dictionary<string, Dictionary<string, IParameter>> GetMonitoringParametersDictionary();

        /// <summary>False when the drive gives no monitoring parameters.</summary>
        public override bool InitializePresenter(string id)
        {
            panelId = id;
            groups = GetMonitoringParametersDictionary();
            IParametersManagerPort environment = kernel?.ElementsProvider?.GetElement<ParametersManagerBrick>(kernel.DomainId + EnvironmentModelPath)?.parameterManagerPort;
            activeTab = environment?.GetAttribute(ActiveTabPath);
            refreshed = environment?.GetAttribute(RefreshedPath);
            lastSelectedGroup = environment?.GetAttribute(LastSelectedGroupPath);
            if (activeTab != null)
                activeTab.ValueChanged += ActiveTabChanged;
            if (refreshed != null)
                refreshed.ValueChanged += ParametersRefreshed;
            return (groups != null) & base.InitializePresenter(id);
        }

        public override bool ReleasePresenter()
        {
            if (activeTab != null)
                activeTab.ValueChanged -= ActiveTabChanged;
            if (refreshed != null)
                refreshed.ValueChanged -= ParametersRefreshed;
            return base.ReleasePresenter();
        }

        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            if (request is GetInfoRqst getInfo)
                return getInfo.InfoId == GetMonitoringParamList || getInfo.InfoId == "IsPS3FDT" ? GetInfoIdValue(getInfo.InfoId) : null;
            if (!(request is SetInfoRqst setInfo))
                return null;
            var response = new SetInfoRsp(panelId) { InfoId = setInfo.InfoId, Success = setInfo.Value != null };
            if (setInfo.Value == null)
                return response;
            if (setInfo.InfoId == DataSourceDataSet)
                SetPropertyValue(panelId, DataSourceDataSet, setInfo.Value);
            selectedGroup = setInfo.Value.ToString();
            lastSelectedGroup?.ChangeFrom(this, selectedGroup);
            return response;
        }

        protected override UiResponseMessage GetInfoIdValue(string infoId)
        {
            if (infoId == GetMonitoringParamList)
                return new GetInfoRsp(panelId) { InfoId = infoId, Value = LoadConfiguration() };
            return base.GetInfoIdValue(infoId);
        }

        private void ActiveTabChanged(object sender, IAttribute attribute)
        {
            if (activeTab.AsString() == MonitoringTab)
                PushTable();
        }

        private void ParametersRefreshed(object sender, IAttribute attribute)
        {
            PushTable();
        }

        private void PushTable()
        {
            NotifyHMIEventOccured(new EventInfo(panelId) { InfoId = GetMonitoringParamList, Value = LoadConfiguration() });
        }

        /// <summary>The selected group's visible parameters; the refreshed flag is then reset.</summary>
        private DataTable LoadConfiguration()
        {
            var table = new DataTable();
            foreach (string column in new[] { "Code", "LongLabel", "CurrentValue", "DefaultValue", "MinValue", "MaxValue" })
                table.Columns.Add(column, typeof(string));
            if (groups != null && groups.TryGetValue(selectedGroup, out Dictionary<string, IParameter> group))
            {
                foreach (IParameter parameter in group.Values)
                {
                    if (parameter.GetAttribute("Hidden")?.AsBoolean() ?? false)
                        continue;
                    table.Rows.Add(parameter.GetAttributeValue("Mnemo") ?? string.Empty, parameter.GetAttribute("LongLabel")?.AsString() ?? string.Empty,
                        CurrentValue(parameter), parameter.GetAttributeValue("DisplayedFactoryValue") ?? string.Empty,
                        parameter.GetAttributeValue("DisplayedMinValue") ?? string.Empty, parameter.GetAttributeValue("DisplayedMaxValue") ?? string.Empty);
                }
            }
            refreshed?.ChangeFrom(this, false);
            return table;
        }

        /// <summary>
        /// An enumeration's displayed text; else the displayed value's number with the unit, or the
        /// raw value when nothing is displayed.
        /// </summary>
        private string CurrentValue(IParameter parameter)
        {
            IAttribute value = parameter.GetAttribute("Value");
            if (value is IEnumerableAttribute)
                return kernel.ServicesManager.ExecuteInternalService("ParametersManagerServices", PMServicesType.GetDisplayedValue, value)?[0] as string;
            if (value == null)
                return string.Empty;
            string displayed = parameter.GetAttributeValue("DisplayedValue");
            return displayed == null ? parameter.GetAttributeValue("Value") : displayed.Split(' ')[0] + " " + parameter.GetAttributeValue("UnitLabel");
        }
    }
}
