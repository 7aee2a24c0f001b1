using HMIDeviceLibrary.SketchView;
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace AtsBasicDrivePanels.Display
{
    /// <summary>
    /// Represents user control.
    /// It virtualize the sketch with a list of attributes.
    /// </summary>
    public partial class MonitoringParameterGridUC : SketchViewBase
    {
        private MonitoringParamGridPresenter _hmiPresenter;
        private DataTable _dataTable;
        private SortOrder columnSortOrder;
        private DataGridViewColumn sortedColumn;
        private string _selectedNode = string.Empty;

        /// <summary>
        /// Constructor of the simple user control
        /// </summary>
        public MonitoringParameterGridUC()
        {
            try
            {
                InitializeComponent();
                // Only the designer columns are shown, matched to table columns by
                // DataPropertyName. Any other columns in the model's table stay hidden.
                MonitoringParameterGridView.AutoGenerateColumns = false;
                // The column is looked up by name, so a missing column leaves the default style in
                // place instead of throwing.
                DataGridViewColumn currentValue = MonitoringParameterGridView.Columns[CurrentValue.Name];
                if (currentValue != null)
                {
                    currentValue.HeaderCell.Style.ForeColor = System.Drawing.Color.FromArgb(79, 166, 0);
                    currentValue.HeaderCell.Style.Font = new Font("Arial", 9, FontStyle.Bold);
                    // The cell template is styled as well as the header, so every row in this
                    // column shows the same green bold text.
                    currentValue.CellTemplate.Style.ForeColor = System.Drawing.Color.FromArgb(79, 166, 0);
                    currentValue.CellTemplate.Style.Font = new Font("Arial", 9, FontStyle.Bold);
                }
            }
            catch (System.Exception)
            {
            }
        }

        #region IBasePanelControl implementation

        /// <summary>
        /// Create panel's presenter
        /// </summary>
        /// <returns>A HMIPresenter object</returns>
        public override GUILibraryInterfaces.UIPresenter.HMIPresenter CreateHMIPresenter(string id)
        {
            // The presenter is created once and reused, whatever id later calls pass.
            if (SketchViewPresenter == null)
            {
                SketchViewPresenter = new MonitoringParamGridPresenter(id, this);
                // _hmiPresenter stays null until this runs, so RefreshGridData() and setting the
                // selected node need this call first.
                _hmiPresenter = SketchViewPresenter as MonitoringParamGridPresenter;
            }

            return SketchViewPresenter;
        }

        /// <summary>
        /// Get HMIPresenter of the panel
        /// </summary>
        /// <returns>A HMIPresenter object</returns>
        public override GUILibraryInterfaces.UIPresenter.HMIPresenter GetHMIPresenter(string id)
        {
            return SketchViewPresenter;
        }
        #endregion IBasePanelControl implementation

        #region Private Methods

        /// <summary>
        /// Refresh the info source
        /// </summary>
        public void RefreshGridData()
        {
            // Pulls the table synchronously from the model. If the model returns null, the grid
            // keeps its current rows.
            DataSource = _hmiPresenter.GetMonitoringDataTable();
        }

        /// <summary>
        /// Refresh the info source
        /// </summary>
        /// <param name="dataSource">The new data source</param>
        public void RefreshGridData(DataTable dataSource)
        {
            if (dataSource != null)
            {
                // A null table is skipped so the grid keeps its last rows. The sort is still
                // reapplied.
                DataSource = dataSource;
            }
            // Rebinding drops the grid's sort, so the column the user last clicked is sorted again
            // after each update.
            SortGridByColumn();
        }

        /// <summary>
        /// Sets the info value.
        /// </summary>
        /// <param name="propertyName">The infoId.</param>
        /// <param name="propertyValue">The value to set.</param>
        public override void SetPropertyValue(string propertyName, object propertyValue)
        {
            try
            {
                if (propertyName.Equals("DATA_SOURCE_DATASET", StringComparison.OrdinalIgnoreCase))
                {
                    // A null value throws here. The exception is swallowed and the base still gets
                    // the property in the finally block.
                    _selectedNode = propertyValue.ToString();
                    // An empty node is stored locally but never sent to the presenter, so no model
                    // request or refresh runs.
                    if (_selectedNode != string.Empty)
                    {
                        _hmiPresenter.CurrentSelectedNode = _selectedNode;
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                base.SetPropertyValue(propertyName, propertyValue);
            }
        }

        /// <summary>
        /// Gets and sets the data source list.
        /// </summary>
        public DataTable DataSource
        {
            get
            {
                return _dataTable;
            }

            set
            {
                // Updates can come from threads other than the UI thread. Off the UI thread the
                // assignment is queued with BeginInvoke, so this returns before the grid is
                // rebound. Null values are dropped there.
                if (InvokeRequired)
                {
                    if (value != null)
                    {
                        BeginInvoke(new MethodInvoker(
                        () =>
                        {
                            _dataTable = value;
                            if (_dataTable != null)
                            {
                                MonitoringParameterGridView.DataSource = _dataTable;
                            }
                        }));
                    }
                }
                else
                {
                    // On the UI thread a null value is stored, but the grid keeps its previous
                    // data source.
                    _dataTable = value;
                    if (_dataTable != null)
                    {
                        MonitoringParameterGridView.DataSource = _dataTable;
                    }
                }
            }
        }

        /// <summary>
        /// Assign Clear selection to DataGrid.
        /// This will prevent to Select any row in used data grid.
        /// Event Raised when selection A cell or row changed programatically.
        /// </summary>
        /// <param name="sender">Object of sender</param>
        /// <param name="e">event args</param>
        private void MonitoringParameterGridView_SelectionChanged(object sender, EventArgs e)
        {
            // The grid is display-only, so any selection, including one set in code, is cleared at
            // once.
            MonitoringParameterGridView.ClearSelection();
        }

        /// <summary>
        /// register the new sorted column to grid view after clicking it
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The e.</param>
        private void MonitoringParameterGridView_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            sortedColumn = MonitoringParameterGridView.Columns[e.ColumnIndex];
            // Keeps the column and direction so SortGridByColumn can restore them after the next
            // data update.
            columnSortOrder = MonitoringParameterGridView.SortOrder;
        }

        /// <summary>
        /// Sort grid using the sorted column
        /// </summary>
        private void SortGridByColumn()
        {
            // Nothing is done until the user has clicked a header and the grid reports a real
            // direction.
            if ((null != sortedColumn) && (SortOrder.None != columnSortOrder))
            {
                ListSortDirection sortOrder = (SortOrder.Ascending == columnSortOrder) ? ListSortDirection.Ascending : ListSortDirection.Descending;
                MonitoringParameterGridView.Sort(sortedColumn, sortOrder);
            }
        }
        #endregion Private Methods
    }
}
