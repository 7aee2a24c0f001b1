using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using GUILibraryInterfaces.DataObjects.FlatGridModel;
using GUILibraryInterfaces.UIPresenter;

namespace CommonFmkHmiLib.FlatGridPanel
{
    /// <summary>
    /// Functional panel showing the rows of its business presenter in a plain grid: the layout
    /// asks for the grid's settings and rows (GetFlatGridSettingsRequest), the presenter's
    /// "Reload" event replaces the rows.
    /// </summary>
    public class FlatGridPanel : GUILibraryInterfaces.FunctionalPanel.FunctionalPanel
    {
        private readonly DataGridView grid;
        private FlatGridPanelHMIPresenter flatGridHmiPresenter;
        private IList<ColumnSetting> columnsSettings;

        /// <summary>Raised when the content of a cell is clicked; the sender is the grid.</summary>
        public event DataGridViewCellEventHandler CellContentClicked;

        public FlatGridPanel()
        {
            grid = new DataGridView
            {
                Name = "flatGrid",
                Dock = DockStyle.Fill,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                BackgroundColor = System.Drawing.Color.White,
                RowHeadersVisible = false,
                AutoGenerateColumns = false
            };
            grid.CellContentClick += (sender, e) => CellContentClicked?.Invoke(grid, e);
            Controls.Add(grid);
            Name = "FlatGridPanel";
        }

        public override HMIPresenter CreateHMIPresenter(string id)
        {
            panelId = id;
            hmiPresenter = flatGridHmiPresenter ?? (flatGridHmiPresenter = new FlatGridPanelHMIPresenter(id, this));
            return hmiPresenter;
        }

        /// <summary>Builds the grid from the settings and rows its business presenter gives.</summary>
        public override void BuildLayout(string context)
        {
            base.BuildLayout(context);
            FlatGridSetting settings = flatGridHmiPresenter?.GetGridSettings();
            if (settings == null)
                return;
            if (settings.GeneralSetting != null)
            {
                grid.MultiSelect = settings.GeneralSetting.MultiSelection;
                grid.RowHeadersVisible = settings.GeneralSetting.RowHeadersVisible;
                grid.ReadOnly = settings.GeneralSetting.ReadOnly;
            }
            columnsSettings = settings.ColumnsSettings;
            SetGridData(settings.GridData);
        }

        /// <summary>Shows these rows in place of the current ones, a column for each of their columns (check boxes for bool ones).</summary>
        public void SetGridData(DataTable gridData)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => SetGridData(gridData)));
                return;
            }
            grid.DataSource = null;
            grid.Columns.Clear();
            if (gridData != null)
            {
                // The columns stand in the order of their settings' ColIndex; those without settings follow.
                foreach (DataColumn dataColumn in gridData.Columns.Cast<DataColumn>().OrderBy(ColumnIndex))
                {
                    DataGridViewColumn column = dataColumn.DataType == typeof(bool) ? new DataGridViewCheckBoxColumn() : new DataGridViewTextBoxColumn();
                    column.Name = column.HeaderText = column.DataPropertyName = dataColumn.ColumnName;
                    grid.Columns.Add(column);
                }
            }
            grid.DataSource = gridData;
            ApplyColumnSettings();
        }

        /// <summary>Selects the first row, when there is one.</summary>
        public void SelectFirstRow()
        {
            if (grid.Rows.Count == 0)
                return;
            grid.ClearSelection();
            grid.Rows[0].Selected = true;
        }

        private void ApplyColumnSettings()
        {
            if (columnsSettings == null)
                return;
            foreach (ColumnSetting columnSetting in columnsSettings)
            {
                DataGridViewColumn column = columnSetting?.Label == null ? null : grid.Columns[columnSetting.Label];
                if (column == null)
                    continue;
                column.Visible = columnSetting.Visible;
                column.ReadOnly = columnSetting.ReadOnly;
            }
        }

        private int ColumnIndex(DataColumn dataColumn)
        {
            ColumnSetting columnSetting = columnsSettings?.FirstOrDefault(c => c?.Label == dataColumn.ColumnName);
            return columnSetting?.ColIndex ?? int.MaxValue;
        }
    }
}
