using System;
using System.Collections.Generic;
using System.Linq;
using CommonFmkBusinessLib.ExtPSGridGrouping.Model;
using CommonParameterTemplates;
using GUILibraryInterfaces.DataObjects.Common;
using GUILibraryInterfaces.DataObjects.ExtPSGridGrouplingModel;
using GUILibraryInterfaces.DataObjects.HierarchicalGridPanel;
using GUILibraryInterfaces.UIPresenter;
using KernelInterfaces.Techno;
using ParametersManager.Architecture;
using ParametersManager.Services;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using UIMessagesLibrary.UISpecificMessages;

namespace CommonFmkBusinessLib.HierarchicalGrid
{
    /// <summary>
    /// The business side of a hierarchical grid panel (CommonFmkHmiLib's GridPanel). The grid's
    /// data source is a group of a device's parameter model: the client owner names the device
    /// (its module DEV#owner), the data source id the group. Each group with parameters (the
    /// source and its subgroups) is a node, each parameter a row whose id is the parameter's
    /// path, with the cells Code, Label, CurrentValue (edited through the parameter's Value),
    /// DefaultValue, MinValue, MaxValue and Unit. An edit asks GetSafetyDialogResult first, locks
    /// the parameter (its "editing" attribute) while it lasts and writes the value through the
    /// parameters manager services; the Value changes come back to the cells, except while
    /// IsBulkUpdate holds them back.
    /// </summary>
    public class GridPanelBusinessPresenter : FunctionalBusinessPresenter
    {
        protected const string CodeColumn = "Code";
        protected const string LabelColumn = "Label";
        protected const string CurrentValueColumn = "CurrentValue";
        protected const string DefaultValueColumn = "DefaultValue";
        protected const string MinValueColumn = "MinValue";
        protected const string MaxValueColumn = "MaxValue";
        protected const string UnitColumn = "Unit";

        private const string ParametersManagerServicesId = "ParametersManagerServices";
        private const string DeviceModelId = "DeviceParameters";

        /// <summary>The rows shown, by row id (the parameter path).</summary>
        protected readonly IDictionary<string, RowInfo> rowsInformation = new Dictionary<string, RowInfo>();

        private readonly Dictionary<string, IParameter> rowParameters = new Dictionary<string, IParameter>();
        private readonly Dictionary<string, List<CellElement>> rowCells = new Dictionary<string, List<CellElement>>();
        private readonly HashSet<CellElement> heldBackCells = new HashSet<CellElement>();
        private readonly object sync = new object();
        private string clientOwnerId = "Drive";
        private IModel dataSourceModel;
        private bool isBulkUpdate;

        /// <summary>The parameter model of the device the grid shows (its "DeviceParameters"); null when the device is not loaded.</summary>
        protected IModel dataSourcePM => dataSourceModel ?? (dataSourceModel = GetDeviceModel(clientOwnerId));

        /// <summary>
        /// While true, Value changes are kept in the cells without being sent to the panel; when it
        /// turns false, the cells changed meanwhile are sent.
        /// </summary>
        public bool IsBulkUpdate
        {
            get { return isBulkUpdate; }
            set
            {
                List<CellElement> changed;
                lock (sync)
                {
                    isBulkUpdate = value;
                    if (value)
                        return;
                    changed = heldBackCells.ToList();
                    heldBackCells.Clear();
                }
                foreach (CellElement cell in changed)
                    NotifyCellValue(cell);
            }
        }

        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            if (request is GetInfoRqst getInfo && getInfo.InfoId == "GetGridPanelData")
            {
                object[] arguments = getInfo.arguments ?? new object[0];
                return new GetInfoRsp(panelId)
                {
                    InfoId = getInfo.InfoId,
                    Value = GetGridPanelData(arguments.ElementAtOrDefault(0) as string, arguments.ElementAtOrDefault(1) as string,
                        arguments.ElementAtOrDefault(2) is bool rebuild && rebuild)
                };
            }
            if (request is GetInfoRqst safety && safety.InfoId == "GetSafetyDialogResult")
            {
                IParameter parameter = GetRowParameter(safety.arguments?.FirstOrDefault() as string);
                return new GetInfoRsp(panelId) { InfoId = safety.InfoId, Value = parameter != null && GetSafetyDialogResult(parameter.Id) };
            }
            if (request is SetInfoRqst setInfo && setInfo.InfoId == "EditingAttribute")
            {
                var editing = setInfo.Value as object[];
                IAttribute editingAttribute = GetRowParameter(editing?.ElementAtOrDefault(0) as string)?.GetAttribute("editing");
                bool success = editingAttribute != null && editing.ElementAtOrDefault(1) is bool isEditing && editingAttribute.ChangeFrom(this, isEditing);
                return new SetInfoRsp(panelId) { InfoId = setInfo.InfoId, Success = success };
            }
            if (request is SetInfoRqst cellValue && cellValue.InfoId == "CellValue")
                return new SetInfoRsp(panelId) { InfoId = cellValue.InfoId, Success = SetCellValue(cellValue.Value as CellValueChangedEventArgs) };
            return base.TreatCurrentRequest(request);
        }

        /// <summary>Whether the edit of the parameter (its id) may go ahead; the grid asks before each edit.</summary>
        public virtual bool GetSafetyDialogResult(string paramCode)
        {
            return true;
        }

        /// <summary>Called for each row built, once the row is in rowsInformation: a subclass follows more of the parameter.</summary>
        public virtual void ApplyExtededCellSettingsForTheRow(List<CellElement> cellElements, IParameter parameter, string rowId)
        {
        }

        /// <summary>Called for each row dropped: its cells stop following the parameter and the row is forgotten.</summary>
        public virtual void RemoveExtendedCellSettingsForTheRow(RowInfo info)
        {
            lock (sync)
            {
                List<CellElement> cells;
                if (rowCells.TryGetValue(info.ParameterPath, out cells))
                {
                    cells.ForEach(cell => cell.RemoveEditAttributeValueChnageSubscription());
                    heldBackCells.ExceptWith(cells);
                }
                rowCells.Remove(info.ParameterPath);
                rowParameters.Remove(info.ParameterPath);
                rowsInformation.Remove(info.ParameterPath);
            }
        }

        /// <summary>Makes the value cells of the parameters (by id) read-only or editable again.</summary>
        public void SetParameterReadOnly(List<string> parameterIds, bool readOnly)
        {
            var ids = new HashSet<string>(parameterIds ?? new List<string>());
            List<string> rowIds;
            lock (sync)
                rowIds = rowParameters.Where(row => ids.Contains(row.Value.Id)).Select(row => row.Key).ToList();
            NotifyHMIEventOccured(new UiEventMessage[] { new HMIEventMessage(panelId, "PARAMETERS_READ_ONLY", new object[] { rowIds, readOnly }) }, false);
        }

        /// <summary>Sends events to the panel (also for the row handlers of subclasses).</summary>
        public new void NotifyHMIEventOccured(UiEventMessage[] eventMessages, bool synchronous)
        {
            base.NotifyHMIEventOccured(eventMessages, synchronous);
        }

        public override bool ReleasePresenter()
        {
            foreach (RowInfo row in rowsInformation.Values.ToList())
                RemoveExtendedCellSettingsForTheRow(row);
            return base.ReleasePresenter();
        }

        /// <summary>The nodes and rows of the data source; null when the device or the group is unknown.</summary>
        protected Dictionary<NodeInfo, RowsInfo> GetGridPanelData(string ownerId, string dataSourceId, bool rebuild)
        {
            if (!string.IsNullOrEmpty(ownerId) && ownerId != clientOwnerId)
            {
                clientOwnerId = ownerId;
                dataSourceModel = null;
            }
            IGroup source = dataSourceId == null ? null : dataSourcePM?.GetGroup(dataSourceId);
            if (source == null)
                return null;
            if (rebuild)
            {
                foreach (RowInfo row in rowsInformation.Values.ToList())
                    RemoveExtendedCellSettingsForTheRow(row);
            }
            var data = new Dictionary<NodeInfo, RowsInfo>();
            AddNodes(source, data);
            return data;
        }

        private void AddNodes(IGroup group, Dictionary<NodeInfo, RowsInfo> data)
        {
            var rows = new RowsInfo();
            foreach (IParameter parameter in group.GetParameters())
                rows.Add(BuildRow(parameter));
            if (rows.Count > 0)
                data[new NodeInfo(group.Id, group.GetAttribute("Label")?.AsString() ?? group.Id)] = rows;
            foreach (IGroup subgroup in group.GetSubgroups())
                AddNodes(subgroup, data);
        }

        private RowInfo BuildRow(IParameter parameter)
        {
            string rowId = parameter.Path;
            var deviceParameter = parameter as DeviceParameter;
            IAttribute valueAttribute = parameter.GetAttribute("Value");
            string value = deviceParameter?.DisplayedValue ?? valueAttribute?.AsDisplayedValue();
            var row = new RowInfo { ParameterPath = rowId };
            var cells = new List<CellElement>
            {
                Cell(rowId, CodeColumn, deviceParameter?.Mnemo ?? parameter.Id, null),
                Cell(rowId, LabelColumn, deviceParameter?.LongLabel ?? AttributeText(parameter, "LongLabel"), null),
                Cell(rowId, CurrentValueColumn, value, valueAttribute),
                Cell(rowId, DefaultValueColumn, deviceParameter?.DisplayedFactoryValue ?? AttributeText(parameter, "FactoryValue"), null),
                Cell(rowId, MinValueColumn, deviceParameter?.DisplayedMinValue, null),
                Cell(rowId, MaxValueColumn, deviceParameter?.DisplayedMaxValue, null),
                Cell(rowId, UnitColumn, deviceParameter?.UnitLabel, null)
            };
            cells.ForEach(cell => row.CellElements.Add(cell.CellInfo));
            lock (sync)
            {
                rowsInformation[rowId] = row;
                rowParameters[rowId] = parameter;
                rowCells[rowId] = cells;
            }
            ApplyExtededCellSettingsForTheRow(cells, parameter, rowId);
            return row;
        }

        private CellElement Cell(string rowId, string columnId, string text, IAttribute editAttribute)
        {
            var info = new CellElementInfo { ColumnId = columnId, DisplayedValue = text ?? string.Empty, EditModeValue = text ?? string.Empty, ReadOnly = editAttribute == null };
            return new CellElement(columnId, rowId, info, editAttribute, EditAttributeValueChanged);
        }

        private static string AttributeText(IParameter parameter, string attributeId)
        {
            return parameter.HasAttribute(attributeId) ? parameter.GetAttributeValue(attributeId) : null;
        }

        private void EditAttributeValueChanged(CellElement cell)
        {
            cell.CellInfo.DisplayedValue = cell.CellInfo.EditModeValue = cell.EditAttribute.AsDisplayedValue();
            lock (sync)
            {
                if (isBulkUpdate)
                {
                    heldBackCells.Add(cell);
                    return;
                }
            }
            NotifyCellValue(cell);
        }

        private void NotifyCellValue(CellElement cell)
        {
            var args = new CellValueChangedEventArgs(cell.RowId, cell.ColId, cell.CellInfo.EditModeValue, cell.CellInfo.DisplayedValue, true);
            NotifyHMIEventOccured(new UiEventMessage[] { new HMIEventMessage(panelId, "VALUE_CHANGED", args) }, false);
        }

        /// <summary>Writes a value the user entered in a row's value cell; false when the row or the value is refused.</summary>
        private bool SetCellValue(CellValueChangedEventArgs cellValue)
        {
            IAttribute valueAttribute = GetRowParameter(cellValue?.RowId)?.GetAttribute("Value");
            if (valueAttribute == null || cellValue.ColumnId != CurrentValueColumn)
                return false;
            try
            {
                object[] result = kernel.ServicesManager.ExecuteInternalService(ParametersManagerServicesId,
                    PMServicesType.WriteEditModeValueToAttribute, valueAttribute, Convert.ToString(cellValue.Value, System.Globalization.CultureInfo.InvariantCulture), this);
                return result != null && result.Length > 0 && result[0] is bool written && written;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private IParameter GetRowParameter(string rowId)
        {
            IParameter parameter;
            lock (sync)
                return rowId != null && rowParameters.TryGetValue(rowId, out parameter) ? parameter : null;
        }

        private IModel GetDeviceModel(string ownerId)
        {
            return kernel?.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + "#DEV#" + ownerId + "#DeviceModule.CD.ParameterModel")?.GetModel(DeviceModelId);
        }
    }
}
