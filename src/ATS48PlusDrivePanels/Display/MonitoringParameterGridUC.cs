/*
 * Shows a read-only table of monitoring parameters and keeps it filled through the paired
 * MonitoringParamGridPresenter. CreateHMIPresenter must run before RefreshGridData() or
 * SetPropertyValue, since both use the presenter it stores. A DATA_SOURCE_DATASET property value
 * becomes the presenter's selected node; the presenter sends it as a set-info request and then
 * calls RefreshGridData(), which fetches the "GetMonitoringParamList" table and assigns it to
 * DataSource. Tables that arrive in external event messages reach the grid through
 * RefreshGridData(DataTable) instead.
 */
namespace ATS48PlusDrivePanels.Display
{
    using HMIDeviceLibrary.SketchView;
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Class for Monitoring Parameter Grid.    
    /// </summary>
    public class MonitoringParameterGridUC : SketchViewBase
    {
        /// <summary>
        /// Presenter of the grid
        /// </summary>
        private MonitoringParamGridPresenter _hmiPresenter;

        /// <summary>
        /// Data table shown in the grid
        /// </summary>
        private DataTable _dataTable;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;

        private DataGridView dataGridView1;
        private DataGridViewTextBoxColumn Code;
        private DataGridViewTextBoxColumn LongLabel;
        private DataGridViewTextBoxColumn CurrentValue;
        private DataGridViewTextBoxColumn DefaultValue;
        private DataGridViewTextBoxColumn MinValue;
        private DataGridViewTextBoxColumn MaxValue;

        /// <summary>
        /// Currently selected node
        /// </summary>
        private string _selectedNode = string.Empty;

        /// <summary>
        /// Monitoring Parameter Grid UC
        /// </summary>
        public MonitoringParameterGridUC()
        {
            this.InitializeComponent();
            // With auto generation off, only the six designer columns appear, each bound by its
            // DataPropertyName, so extra columns in the table stay hidden.
            this.dataGridView1.AutoGenerateColumns = false;
            // The column is looked up by Name, and the null check keeps the constructor from
            // failing if none matches; this also colours the header cell, which the designer style
            // leaves at the grid default.
            var columns = this.dataGridView1.Columns["CurrentValue"];
            if (columns != null)
            {
                columns.HeaderCell.Style.ForeColor = Color.FromArgb(79, 166, 0);
                columns.HeaderCell.Style.Font = new Font("Arial", 9.0f, FontStyle.Bold);
                columns.CellTemplate.Style.ForeColor = Color.FromArgb(79, 166, 0);
                columns.CellTemplate.Style.Font = new Font("Arial", 9.0f, FontStyle.Bold);
            }
        }

        /// <summary>
        /// Gets or sets the DataSource object
        /// </summary>
        public DataTable DataSource
        {
            get
            {
                return this._dataTable;
            }

            set
            {
                // From a non-UI thread the assignment is queued with BeginInvoke and the setter
                // returns at once, dropping a null value. On the UI thread the field takes even
                // null, but the grid then keeps its previous binding.
                if (this.InvokeRequired)
                {
                    if (value != null)
                    {
                        this.BeginInvoke(
                            (MethodInvoker)delegate
                            {
                                this._dataTable = value;
                                if (this._dataTable != null)
                                {
                                    this.dataGridView1.DataSource = this._dataTable;
                                }
                            });
                    }
                }
                else
                {
                    this._dataTable = value;
                    if (this._dataTable != null)
                    {
                        this.dataGridView1.DataSource = this._dataTable;
                    }
                }
            }
        }

        /// <summary>
        /// Create HMI Presenter for mornitoring Parameter grid
        /// </summary>
        /// <param name="id">Panel id</param>
        /// <returns>HMI Presenter object</returns>
        public override GUILibraryInterfaces.UIPresenter.HMIPresenter CreateHMIPresenter(string id)
        {
            // The presenter is built once and reused on later calls; _hmiPresenter is set only
            // here, so both refresh paths depend on this having run.
            if (this.SketchViewPresenter == null)
            {
                this.SketchViewPresenter = new MonitoringParamGridPresenter(id, this);
                this._hmiPresenter = this.SketchViewPresenter as MonitoringParamGridPresenter;
            }

            return this.SketchViewPresenter;
        }

        /// <summary>
        /// Get HMI presenter object
        /// </summary>
        /// <param name="id">Panel Id</param>
        /// <returns>hmi presenter object.</returns>
        public override GUILibraryInterfaces.UIPresenter.HMIPresenter GetHMIPresenter(string id)
        {
            // Does not create a presenter, so it returns null until CreateHMIPresenter has run;
            // the id is not used.
            return this.SketchViewPresenter;
        }

        /// <summary>
        /// Refresh grid data
        /// </summary>
        public void RefreshGridData()
        {
            // GetMonitoringDataTable returns null when there is no response or the value is not a
            // DataTable; on the UI thread that clears _dataTable while the grid still shows the
            // old rows.
            this.DataSource = this._hmiPresenter.GetMonitoringDataTable();
        }

        /// <summary>
        /// Refresh grid data
        /// </summary>
        /// <param name="dataSource">Source</param>
        public void RefreshGridData(DataTable dataSource)
        {
            // A null table is ignored and the current rows stay on screen.
            if (dataSource != null)
            {
                this.DataSource = dataSource;
            }
        }

        /// <summary>
        /// Sets the PropertyValues
        /// </summary>
        /// <param name="propertyName">String value for Property Name</param>
        /// <param name="propertyValue">Object instance for the Property Value</param>
        public override void SetPropertyValue(string propertyName, object propertyValue)
        {
            try
            {
                // A null value makes ToString throw, and the empty catch then skips the base call
                // as well.
                if (propertyName == "DATA_SOURCE_DATASET")
                {
                    this._selectedNode = propertyValue.ToString();
                    // An empty node name is stored but not passed on, so no request or refresh
                    // takes place.
                    if (this._selectedNode != string.Empty)
                    {
                        this._hmiPresenter.CurrentSelectedNode = this._selectedNode;
                    }
                }

                base.SetPropertyValue(propertyName, propertyValue);
            }
            catch (Exception)
            {
            }
        }

        /**
         * Handled the selection changed event of the data grid view
         * 
         * @param sender Object instance for the call back
         * @param e Event args e
         */
        private void dataGridView1_SelectionChanged(object sender, EventArgs e)
        {
            // Clearing the selection on every change keeps any row from staying highlighted, so
            // the grid works as a display only.
            this.dataGridView1.ClearSelection();
        }

        /**
         * Dispose resources used in the view.
         * 
         * @param disposing A boolean value
         */
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle alternatingRowsCellStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle columnHeadersCellStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle defaultCellStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle rowHeadersCellStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle rowsCellStyle = new DataGridViewCellStyle();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MonitoringParameterGridUC));
            DataGridViewCellStyle currentValueCellStyle = new DataGridViewCellStyle();
            this.dataGridView1 = new DataGridView();
            this.Code = new DataGridViewTextBoxColumn();
            this.LongLabel = new DataGridViewTextBoxColumn();
            this.CurrentValue = new DataGridViewTextBoxColumn();
            this.DefaultValue = new DataGridViewTextBoxColumn();
            this.MinValue = new DataGridViewTextBoxColumn();
            this.MaxValue = new DataGridViewTextBoxColumn();
            ((ISupportInitialize)this.dataGridView1).BeginInit();
            this.SuspendLayout();

            // dataGridView1
            this.dataGridView1.AccessibleRole = AccessibleRole.None;
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeColumns = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            alternatingRowsCellStyle.BackColor = Color.Gainsboro;
            alternatingRowsCellStyle.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            alternatingRowsCellStyle.ForeColor = SystemColors.ControlText;
            alternatingRowsCellStyle.SelectionBackColor = Color.Gainsboro;
            alternatingRowsCellStyle.SelectionForeColor = SystemColors.ControlText;
            this.dataGridView1.AlternatingRowsDefaultCellStyle = alternatingRowsCellStyle;
            this.dataGridView1.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            this.dataGridView1.BackgroundColor = Color.White;
            this.dataGridView1.BorderStyle = BorderStyle.Fixed3D;
            this.dataGridView1.ClipboardCopyMode = DataGridViewClipboardCopyMode.Disable;
            columnHeadersCellStyle.BackColor = Color.White;
            columnHeadersCellStyle.Font = new Font("Arial", 9F);
            columnHeadersCellStyle.ForeColor = Color.FromArgb(98, 100, 105);
            columnHeadersCellStyle.SelectionBackColor = Color.White;
            columnHeadersCellStyle.SelectionForeColor = Color.Black;
            columnHeadersCellStyle.WrapMode = DataGridViewTriState.False;
            this.dataGridView1.ColumnHeadersDefaultCellStyle = columnHeadersCellStyle;
            this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new DataGridViewColumn[]
            {
                this.Code,
                this.LongLabel,
                this.CurrentValue,
                this.DefaultValue,
                this.MinValue,
                this.MaxValue
            });
            defaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            defaultCellStyle.BackColor = Color.White;
            defaultCellStyle.Font = new Font("Arial", 9F);
            defaultCellStyle.ForeColor = Color.Black;
            defaultCellStyle.SelectionBackColor = Color.White;
            defaultCellStyle.SelectionForeColor = Color.Black;
            defaultCellStyle.WrapMode = DataGridViewTriState.False;
            this.dataGridView1.DefaultCellStyle = defaultCellStyle;
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.EditMode = DataGridViewEditMode.EditProgrammatically;
            this.dataGridView1.EnableHeadersVisualStyles = false;
            this.dataGridView1.GridColor = Color.White;
            this.dataGridView1.MultiSelect = false;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            rowHeadersCellStyle.BackColor = Color.White;
            rowHeadersCellStyle.Font = new Font("Arial", 9F);
            rowHeadersCellStyle.ForeColor = Color.DarkGreen;
            rowHeadersCellStyle.SelectionBackColor = Color.White;
            rowHeadersCellStyle.SelectionForeColor = Color.Black;
            this.dataGridView1.RowHeadersDefaultCellStyle = rowHeadersCellStyle;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            rowsCellStyle.SelectionBackColor = Color.White;
            rowsCellStyle.SelectionForeColor = Color.Black;
            this.dataGridView1.RowsDefaultCellStyle = rowsCellStyle;
            this.dataGridView1.RowTemplate.Height = 25;
            this.dataGridView1.RowTemplate.ReadOnly = true;
            this.dataGridView1.RowTemplate.Resizable = DataGridViewTriState.False;
            this.dataGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView1.ShowCellErrors = false;
            this.dataGridView1.ShowCellToolTips = false;
            this.dataGridView1.ShowEditingIcon = false;
            this.dataGridView1.ShowRowErrors = false;
            this.dataGridView1.SelectionChanged += new EventHandler(this.dataGridView1_SelectionChanged);

            // Code
            this.Code.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            this.Code.DataPropertyName = "Code";
            this.Code.Frozen = true;
            resources.ApplyResources(this.Code, "Code");
            this.Code.Name = "Code";
            this.Code.ReadOnly = true;

            // LongLabel
            this.LongLabel.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.LongLabel.DataPropertyName = "LongLabel";
            resources.ApplyResources(this.LongLabel, "LongLabel");
            this.LongLabel.Name = "LongLabel";
            this.LongLabel.ReadOnly = true;

            // CurrentValue
            this.CurrentValue.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            this.CurrentValue.DataPropertyName = "CurrentValue";
            currentValueCellStyle.Font = new Font("Arial", 9F, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            currentValueCellStyle.ForeColor = Color.FromArgb(79, 166, 0);
            currentValueCellStyle.SelectionBackColor = Color.White;
            currentValueCellStyle.SelectionForeColor = Color.FromArgb(79, 166, 0);
            this.CurrentValue.DefaultCellStyle = currentValueCellStyle;
            resources.ApplyResources(this.CurrentValue, "CurrentValue");
            this.CurrentValue.Name = "CurrentValue";
            this.CurrentValue.ReadOnly = true;

            // DefaultValue
            this.DefaultValue.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            this.DefaultValue.DataPropertyName = "DefaultValue";
            resources.ApplyResources(this.DefaultValue, "DefaultValue");
            this.DefaultValue.Name = "DefaultValue";
            this.DefaultValue.ReadOnly = true;

            // MinValue
            this.MinValue.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            this.MinValue.DataPropertyName = "MinValue";
            resources.ApplyResources(this.MinValue, "MinValue");
            this.MinValue.Name = "MinValue";
            this.MinValue.ReadOnly = true;

            // MaxValue
            this.MaxValue.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            this.MaxValue.DataPropertyName = "MaxValue";
            resources.ApplyResources(this.MaxValue, "MaxValue");
            this.MaxValue.Name = "MaxValue";
            this.MaxValue.ReadOnly = true;

            // MonitoringParameterGridUC
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.Controls.Add(this.dataGridView1);
            this.Name = "MonitoringParameterGridUC";
            this.PSBackColor.AttributeName = "";
            this.PSBackColor.AttributeType = "";
            this.PSBackColor.Operation = default(GUILibraryInterfaces.Common.PropertyModel.OperationValue);
            this.PSVisible.AttributeName = "";
            this.PSVisible.AttributeType = "";
            this.PSVisible.Operation = default(GUILibraryInterfaces.Common.PropertyModel.OperationValue);
            this.PSWidgetIdentifer.AttributeName = "";
            this.PSWidgetIdentifer.AttributeType = "";
            this.PSWidgetIdentifer.Operation = default(GUILibraryInterfaces.Common.PropertyModel.OperationValue);
            ((ISupportInitialize)this.dataGridView1).EndInit();
            this.ResumeLayout(false);
        }
    }
}
