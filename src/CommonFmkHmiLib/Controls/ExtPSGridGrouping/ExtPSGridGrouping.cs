using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CommonFmkHmiLib.Controls.ExtPSGridGrouping.UIModel;
using CommonFmkHmiLib.HierarchicalGridPanel;
using GUILibraryInterfaces.Common.PropertyModel;
using GUILibraryInterfaces.DataObjects.Common;
using GUILibraryInterfaces.DataObjects.ExtPSGridGrouplingModel;
using GUILibraryInterfaces.DataObjects.HierarchicalGridPanel;
using Syncfusion.Windows.Forms;

namespace CommonFmkHmiLib.Controls.ExtPSGridGrouping
{
    /// <summary>
    /// The hierarchical parameter grid of the grid panels, as plain Windows Forms: each group
    /// (NodeInfo) is a caption row that expands or collapses its rows (RowsInfo), one row per
    /// parameter (its path is the row id) and one column per cell column id. The data comes from
    /// the panel's GridPanelHMIPresenter; edits are offered to the state transition handlers
    /// and then given to the presenter, and the presenter's changes come back per cell.
    /// </summary>
    public class ExtPSGridGrouping : UserControl, ISupportInitialize
    {
        private readonly DataGridView grid = new DataGridView();
        private readonly List<KeyValuePair<NodeInfo, RowsInfo>> groups = new List<KeyValuePair<NodeInfo, RowsInfo>>();
        private readonly HashSet<string> collapsedGroups = new HashSet<string>();
        private readonly HashSet<string> hiddenRows = new HashSet<string>();
        private readonly HashSet<string> hiddenColumns = new HashSet<string>();
        private readonly HashSet<string> lockedRows = new HashSet<string>();
        private readonly Dictionary<string, string> columnHeaders = new Dictionary<string, string>();
        private Dictionary<string, string> columnFilters = new Dictionary<string, string>();
        private EventHandler<StateTransitionEventArgs> beforeStateTransition;
        private EventHandler<StateTransitionEventArgs> afterStateTransition;
        private GridPanelHMIPresenter hmiPresenter;
        private bool editingSuspended;
        private Color barMainColor = SystemColors.ControlDark;
        private Color barDarkColor = SystemColors.ControlDarkDark;

        /// <summary>Whether the user may modify the cells; the panel sets it before a build.</summary>
        public bool _allowModification = true;

        public ExtPSGridGrouping()
        {
            grid.Dock = DockStyle.Fill;
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.RowHeadersVisible = false;
            grid.SelectionMode = DataGridViewSelectionMode.CellSelect;
            grid.CellClick += OnCellClick;
            grid.CellEnter += OnCellEnter;
            grid.CellBeginEdit += OnCellBeginEdit;
            grid.CellEndEdit += OnCellEndEdit;
            Controls.Add(grid);
            PSText = new PropertyLink();
        }

        #region Designer settings

        public object GridSetting { get; set; }

        public GridVisualStyles GridVisualStyles { get; set; }

        public object HierarchyLevels { get; set; }

        public bool InvalidateAllWhenListChanged { get; set; }

        public object NodeInformation { get; set; }

        public Type PropertyObjectType { get; set; }

        public PropertyLink PSText { get; }

        public Color ReadOnlyCellBackColor { get; set; } = Color.LightGray;

        public Color ReadOnlyColumnBackColor { get; set; } = Color.LightGray;

        public object SelectedDisplayedDataSet { get; set; }

        public bool UseDefaultsForFasterDrawing { get; set; }

        public string VersionInfo { get; set; }

        public void BeginInit()
        {
            grid.SuspendLayout();
        }

        public void EndInit()
        {
            grid.ResumeLayout();
        }

        #endregion

        /// <summary>Whether the grid was built from data once.</summary>
        public bool GridBuilt { get; private set; }

        /// <summary>Groups can be expanded and collapsed when there is at least one.</summary>
        public bool CanExpandAndCollapse => groups.Count > 0;

        /// <summary>A search is possible only on a flat grid: one group at most.</summary>
        public bool CanSearch => groups.Count <= 1;

        #region Data

        public void SetHmiPresenter(GridPanelHMIPresenter presenter)
        {
            hmiPresenter = presenter;
        }

        /// <summary>Asks the presenter for the data of the source; the grid is built when it arrives.</summary>
        public void GetInitialGridPanelData(string clientOwnerId, string dataSourceId, bool rebuild)
        {
            hmiPresenter?.RequestGridData(clientOwnerId, dataSourceId, rebuild);
        }

        /// <summary>Builds the grid from the data the presenter gives for the source now.</summary>
        public void BuildGridByDataSourceId(string dataSourceId)
        {
            Dictionary<NodeInfo, RowsInfo> data = hmiPresenter?.GetGridData(null, dataSourceId, true);
            if (data != null)
                BuildGrid(data);
        }

        /// <summary>Builds the grid again from the source after its content changed.</summary>
        public void BuildGridOnModification(string dataSourceId)
        {
            BuildGridByDataSourceId(dataSourceId);
        }

        /// <summary>Shows the groups and their rows, in place of what was shown.</summary>
        public void BuildGrid(Dictionary<NodeInfo, RowsInfo> data)
        {
            groups.Clear();
            groups.AddRange(data);
            Display();
            GridBuilt = true;
        }

        /// <summary>The original groups are replaced by the new ones.</summary>
        public void BuildGridOnGrpModified(Dictionary<NodeInfo, RowsInfo> newNodeInfo, Dictionary<NodeInfo, RowsInfo> originalNodeInfo)
        {
            if (originalNodeInfo != null)
                groups.RemoveAll(group => originalNodeInfo.ContainsKey(group.Key));
            MergeGroups(newNodeInfo);
        }

        /// <summary>The updated groups replace those of the same id; new ones are added at the end.</summary>
        public void BuildGridOnUpdate(Dictionary<NodeInfo, RowsInfo> updatedNodeInfo, string clientOwnerId, string dataSourceId)
        {
            MergeGroups(updatedNodeInfo);
        }

        public void BuildGridOnGrpRemoved(Dictionary<NodeInfo, RowsInfo> removedNodeInfo)
        {
            if (removedNodeInfo != null)
                groups.RemoveAll(group => removedNodeInfo.ContainsKey(group.Key));
            Display();
        }

        private void MergeGroups(Dictionary<NodeInfo, RowsInfo> nodeInfo)
        {
            if (nodeInfo != null)
            {
                foreach (KeyValuePair<NodeInfo, RowsInfo> group in nodeInfo)
                {
                    int index = groups.FindIndex(existing => existing.Key.Equals(group.Key));
                    if (index >= 0)
                        groups[index] = group;
                    else
                        groups.Add(group);
                }
            }
            Display();
        }

        private void Display()
        {
            grid.Rows.Clear();
            grid.Columns.Clear();
            foreach (string columnId in groups.SelectMany(group => group.Value).SelectMany(row => row.CellElements).Select(cell => cell.ColumnId).Distinct())
            {
                int index = grid.Columns.Add(columnId, columnHeaders.TryGetValue(columnId, out string header) ? header : columnId);
                grid.Columns[index].Visible = !hiddenColumns.Contains(columnId);
                grid.Columns[index].SortMode = DataGridViewColumnSortMode.NotSortable;
            }
            foreach (KeyValuePair<NodeInfo, RowsInfo> group in groups)
            {
                if (groups.Count > 1 || !string.IsNullOrEmpty(group.Key.Label))
                {
                    var caption = new DataGridViewRow { Tag = group.Key, ReadOnly = true };
                    caption.CreateCells(grid);
                    if (caption.Cells.Count > 0)
                        caption.Cells[0].Value = (collapsedGroups.Contains(group.Key.Id) ? "+ " : "- ") + group.Key.Label;
                    grid.Rows.Add(caption);
                }
                foreach (RowInfo rowInfo in group.Value)
                {
                    var row = new DataGridViewRow { Tag = rowInfo };
                    row.CreateCells(grid);
                    grid.Rows.Add(row);
                    foreach (CellElementInfo cell in rowInfo.CellElements)
                        ShowCell(row, cell);
                }
            }
            ApplyRowsVisibility();
            ApplyBarColors();
            ApplyReadOnly();
        }

        #endregion

        #region Cells

        public void SetCellValue(CellValueChangedEventArgs args)
        {
            UpdateCell(args, cell =>
            {
                cell.DisplayedValue = args.DisplayedValue?.ToString();
                cell.EditModeValue = args.Value?.ToString();
            });
        }

        /// <summary>A new default, minimum or maximum value of a parameter.</summary>
        public void SetDefaultAndRangeCells(CellValueChangedEventArgs args)
        {
            SetCellValue(args);
        }

        /// <summary>Value carries the read-only flag of the cell.</summary>
        public void SetCellReadOnlyState(CellValueChangedEventArgs args, bool allowModification)
        {
            _allowModification = allowModification;
            UpdateCell(args, cell => cell.ReadOnly = args.Value is bool readOnly && readOnly);
        }

        /// <summary>Locks (or unlocks) the rows of the parameters.</summary>
        public void SetParameterReadOnly(List<string> parameterIdList, bool readOnly, bool allowModification)
        {
            _allowModification = allowModification;
            foreach (string parameterId in parameterIdList ?? new List<string>())
            {
                if (readOnly)
                    lockedRows.Add(parameterId);
                else
                    lockedRows.Remove(parameterId);
            }
            ApplyReadOnly();
        }

        public void SetAllowModificationValueInIndividualCells(bool allowModification)
        {
            _allowModification = allowModification;
            ApplyReadOnly();
        }

        public void SuspendEditing()
        {
            editingSuspended = true;
            grid.EndEdit();
            ApplyReadOnly();
        }

        public void ResumeEditing()
        {
            editingSuspended = false;
            ApplyReadOnly();
        }

        private void UpdateCell(CellValueChangedEventArgs args, Action<CellElementInfo> change)
        {
            DataGridViewRow row = FindRow(args?.RowId);
            CellElementInfo cell = (row?.Tag as RowInfo)?.CellElements.Find(element => element.ColumnId == args.ColumnId);
            if (cell == null)
                return;
            change(cell);
            ShowCell(row, cell);
            ApplyReadOnly();
            if (args.Refresh && grid.Columns.Contains(cell.ColumnId))
                grid.InvalidateCell(grid.Columns[cell.ColumnId].Index, row.Index);
        }

        private void ShowCell(DataGridViewRow row, CellElementInfo cell)
        {
            if (grid.Columns.Contains(cell.ColumnId))
                row.Cells[grid.Columns[cell.ColumnId].Index].Value = cell.DisplayedValue;
        }

        private void ApplyReadOnly()
        {
            var editableColumns = new HashSet<int>();
            foreach (DataGridViewRow row in grid.Rows)
            {
                if (!(row.Tag is RowInfo rowInfo))
                    continue;
                foreach (CellElementInfo element in rowInfo.CellElements)
                {
                    if (!grid.Columns.Contains(element.ColumnId))
                        continue;
                    DataGridViewCell cell = row.Cells[grid.Columns[element.ColumnId].Index];
                    cell.ReadOnly = element.ReadOnly || !_allowModification || editingSuspended || lockedRows.Contains(rowInfo.ParameterPath);
                    cell.Style.BackColor = cell.ReadOnly ? ReadOnlyCellBackColor : Color.Empty;
                    if (!cell.ReadOnly)
                        editableColumns.Add(cell.ColumnIndex);
                }
            }
            foreach (DataGridViewColumn column in grid.Columns)
                column.DefaultCellStyle.BackColor = editableColumns.Contains(column.Index) ? Color.Empty : ReadOnlyColumnBackColor;
        }

        #endregion

        #region Rows, columns and groups

        public void HideRow(RowDescriptor row)
        {
            hiddenRows.Add(row.RowId);
            ApplyRowsVisibility();
        }

        public void ShowRow(RowDescriptor row)
        {
            hiddenRows.Remove(row.RowId);
            ApplyRowsVisibility();
        }

        public void ShowColumn(string columnId)
        {
            hiddenColumns.Remove(columnId);
            if (grid.Columns.Contains(columnId))
                grid.Columns[columnId].Visible = true;
        }

        public void HideColumn(string columnId)
        {
            hiddenColumns.Add(columnId);
            if (grid.Columns.Contains(columnId))
                grid.Columns[columnId].Visible = false;
        }

        public void SetColumnHeader(string columnId, string header)
        {
            if (columnId == null)
                return;
            columnHeaders[columnId] = header;
            if (grid.Columns.Contains(columnId))
                grid.Columns[columnId].HeaderText = header;
        }

        /// <summary>Shows only the rows whose cell of each filtered column shows the filter's value (in any case, so "True" matches a Boolean's "true"); null clears the filters.</summary>
        public void SetColumnFilters(Dictionary<string, string> filters)
        {
            columnFilters = filters ?? new Dictionary<string, string>();
            ApplyRowsVisibility();
        }

        public void ExpandAllGroups()
        {
            collapsedGroups.Clear();
            Display();
        }

        public void CollapseAllGroups()
        {
            foreach (KeyValuePair<NodeInfo, RowsInfo> group in groups)
                collapsedGroups.Add(group.Key.Id);
            Display();
        }

        /// <summary>The ids of the shown columns, in the order they are shown.</summary>
        public ColumnDescriptorCollection GetColumnOrder()
        {
            var order = new ColumnDescriptorCollection();
            order.AddRange(grid.Columns.Cast<DataGridViewColumn>().Where(column => column.Visible).OrderBy(column => column.DisplayIndex).Select(column => column.Name));
            return order;
        }

        public CellDescriptorCollection GetSelectedCells()
        {
            var cells = new CellDescriptorCollection();
            foreach (DataGridViewCell cell in grid.SelectedCells)
            {
                if (cell.OwningRow.Tag is RowInfo rowInfo)
                    cells.Add(new CellDescriptor(rowInfo.ParameterPath, grid.Columns[cell.ColumnIndex].Name));
            }
            return cells;
        }

        /// <summary>The main colour paints the group captions, the dark one the column headers.</summary>
        public void SetBarsColors(GridVisualStyles style, Office2007ColorScheme scheme, Color mainColor, Color darkColor)
        {
            GridVisualStyles = style;
            barMainColor = mainColor;
            barDarkColor = darkColor;
            ApplyBarColors();
        }

        /// <summary>
        /// Selects the next shown parameter row whose cell of the column (any column when none is
        /// given) contains the text, ignoring case; false when none does.
        /// </summary>
        public bool Search(string dataValue, string columnName, eSearchWay way)
        {
            if (string.IsNullOrEmpty(dataValue))
                return false;
            int count = grid.Rows.Count;
            int current = grid.CurrentCell?.RowIndex ?? -1;
            int step = way == eSearchWay.SearchBackward ? -1 : 1;
            int start = way == eSearchWay.FromTop ? 0 : way == eSearchWay.SearchBackward ? (current < 0 ? count - 1 : current - 1) : current + 1;
            for (int index = start; index >= 0 && index < count; index += step)
            {
                DataGridViewRow row = grid.Rows[index];
                if (!row.Visible || !(row.Tag is RowInfo))
                    continue;
                foreach (DataGridViewCell cell in row.Cells)
                {
                    DataGridViewColumn column = grid.Columns[cell.ColumnIndex];
                    if (!column.Visible || (!string.IsNullOrEmpty(columnName) && column.Name != columnName))
                        continue;
                    if (cell.Value is string text && text.IndexOf(dataValue, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        grid.CurrentCell = cell;
                        return true;
                    }
                }
            }
            return false;
        }

        private DataGridViewRow FindRow(string rowId)
        {
            return grid.Rows.Cast<DataGridViewRow>().FirstOrDefault(row => (row.Tag as RowInfo)?.ParameterPath == rowId);
        }

        private void ApplyRowsVisibility()
        {
            NodeInfo group = null;
            foreach (DataGridViewRow row in grid.Rows)
            {
                if (row.Tag is NodeInfo node)
                {
                    group = node;
                    continue;
                }
                var rowInfo = (RowInfo)row.Tag;
                bool visible = !hiddenRows.Contains(rowInfo.ParameterPath) && (group == null || !collapsedGroups.Contains(group.Id));
                foreach (KeyValuePair<string, string> filter in columnFilters)
                {
                    if (!string.IsNullOrEmpty(filter.Value) && !string.Equals(rowInfo.CellElements.Find(cell => cell.ColumnId == filter.Key)?.DisplayedValue, filter.Value, StringComparison.OrdinalIgnoreCase))
                        visible = false;
                }
                if (!visible && grid.CurrentCell?.RowIndex == row.Index)
                    grid.CurrentCell = null;
                row.Visible = visible;
            }
        }

        private void ApplyBarColors()
        {
            grid.EnableHeadersVisualStyles = false;
            grid.ColumnHeadersDefaultCellStyle.BackColor = barDarkColor;
            grid.ColumnHeadersDefaultCellStyle.ForeColor = Color.White;
            foreach (DataGridViewRow row in grid.Rows)
            {
                if (row.Tag is NodeInfo)
                {
                    row.DefaultCellStyle.BackColor = barMainColor;
                    row.DefaultCellStyle.ForeColor = Color.White;
                }
            }
        }

        #endregion

        #region State transitions

        public void RegisterFunctionOnBeforeStateTransition(EventHandler<StateTransitionEventArgs> handler)
        {
            beforeStateTransition += handler;
        }

        public void RegisterFunctionOnAfterStateTransition(EventHandler<StateTransitionEventArgs> handler)
        {
            afterStateTransition += handler;
        }

        public void UnregisterFunctionOnBeforeStateTransition(EventHandler<StateTransitionEventArgs> handler)
        {
            beforeStateTransition -= handler;
        }

        public void UnregisterFunctionOnAfterStateTransition(EventHandler<StateTransitionEventArgs> handler)
        {
            afterStateTransition -= handler;
        }

        private void OnCellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || !(grid.Rows[e.RowIndex].Tag is NodeInfo node))
                return;
            if (!collapsedGroups.Remove(node.Id))
                collapsedGroups.Add(node.Id);
            grid.Rows[e.RowIndex].Cells[0].Value = (collapsedGroups.Contains(node.Id) ? "+ " : "- ") + node.Label;
            ApplyRowsVisibility();
        }

        private void OnCellEnter(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0 && grid.Rows[e.RowIndex].Tag is RowInfo rowInfo)
            {
                var args = new StateTransitionEventArgs(eCellStates.NormalActive, true, rowInfo.ParameterPath);
                beforeStateTransition?.Invoke(this, args);
                afterStateTransition?.Invoke(this, args);
            }
        }

        private void OnCellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            if (!(grid.Rows[e.RowIndex].Tag is RowInfo rowInfo))
            {
                e.Cancel = true;
                return;
            }
            var args = new StateTransitionEventArgs(eCellStates.Edition, true, rowInfo.ParameterPath);
            beforeStateTransition?.Invoke(this, args);
            e.Cancel = args.Cancel;
            if (!e.Cancel)
            {
                CellElementInfo element = rowInfo.CellElements.Find(cell => cell.ColumnId == grid.Columns[e.ColumnIndex].Name);
                grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = element?.EditModeValue ?? element?.DisplayedValue;
                afterStateTransition?.Invoke(this, args);
            }
        }

        /// <summary>The edited value goes to the presenter; the cell shows the value again until the presenter's change comes back.</summary>
        private void OnCellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            var rowInfo = (RowInfo)grid.Rows[e.RowIndex].Tag;
            string columnId = grid.Columns[e.ColumnIndex].Name;
            CellElementInfo element = rowInfo.CellElements.Find(cell => cell.ColumnId == columnId);
            string edited = grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value?.ToString();
            if (element != null)
            {
                grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = element.DisplayedValue;
                if (edited != element.EditModeValue)
                    hmiPresenter?.SetCellValue(new CellValueChangedEventArgs(rowInfo.ParameterPath, columnId, edited, edited, true));
            }
            var args = new StateTransitionEventArgs(eCellStates.Edition, false, rowInfo.ParameterPath);
            beforeStateTransition?.Invoke(this, args);
            afterStateTransition?.Invoke(this, args);
        }

        #endregion
    }
}
