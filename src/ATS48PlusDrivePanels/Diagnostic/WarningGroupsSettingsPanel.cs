/*
 * Dialog for editing warning-group alarm settings in a grid of toggle cells. CreateHMIPresenter
 * has to run before BuildLayout, which embeds the "AlarmSettingsPanel" grid, wires cell clicks and
 * reads "MotorRunning" to lock the grid while the motor runs. The presenter later repeats that
 * lock through ActivateWarningGroupSettingsPanelGrid. Each bool cell click flips the value and
 * sends an AlarmGrpSetting through "UpdateGridTable", and OK validation sends "UpdateParamModel".
 * Most methods swallow exceptions, so a failure leaves the dialog partly set up instead of
 * throwing.
 */
using GUILibraryInterfaces.BaseClassContainer;
using GUILibraryInterfaces.Common.PropertyModel;
using GUILibraryInterfaces.DialogBox;
using GUILibraryInterfaces.UIPresenter;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using ATS48PlusDriveCommon;
using CommonFmkHmiLib.FlatGridPanel;
using ATS48PlusDrivePanels.Properties;
using Microsoft.VisualBasic.PowerPacks;

namespace ATS48PlusDrivePanels.Diagnostic
{
    /// <summary>
    /// This class is user to show Warning Group dialog .
    /// </summary>
    public class WarningGroupsSettingsPanel : PSDialogBoxStandard
    {
        #region Private Fields
        /// <summary>
        /// Null until CreateHMIPresenter runs, or if construction there throws; the ?. calls below
        /// then do nothing.
        /// </summary>
        private WarningGroupsSettingsHmiPresenter _hmiPresenter;
        private FlatGridPanel _alarmListGrid;
        private IContainer components;
        private Panel panelGrid;
        private Panel panelTop;
        private Label label1;
        private ShapeContainer shapeContainer1;
        private RectangleShape rectangleShape5;
        private PictureBox pictureBox1;
        #endregion

        #region Constructor        
        public WarningGroupsSettingsPanel()
        {
            InitializeComponent();
        }
        #endregion

        #region Override Methods
        public override void BuildLayout(string context)
        {
            try
            {
                // A null result, when the panel is absent or not a FlatGridPanel, skips embedding
                // and goes straight to the base layout.
                this._alarmListGrid = base.GetPanel("AlarmSettingsPanel") as FlatGridPanel;

                if (_alarmListGrid != null)
                {
                    _alarmListGrid.BuildLayout(context);
                    panelGrid.Controls.Clear();
                    _alarmListGrid.Dock = DockStyle.Fill;
                    panelGrid.Controls.Add(_alarmListGrid);
                    _alarmListGrid.CellContentClicked += AlarmGroupChanged;
                    _alarmListGrid.SelectFirstRow();
                }

                base.BuildLayout(context);
                this.CommandBar.buttonHelp.Click += new EventHandler(this.buttonHelp_Click);
                this.CommandBar.buttonOK.Text = Resource.ALARM_OKBUTTON_VALUE;
                this.CommandBar.buttonCancel.Text = Resource.ALARM_CLOSEBUTTON_VALUE;
                // Throws when the presenter is null or the info is not a bool, and the catch
                // swallows it, so the grid keeps its current enabled state.
                bool motorRuning = (bool)_hmiPresenter.GetInfo("MotorRunning");
                ActivateWarningGroupSettingsPanelGrid(motorRuning);
            }
            catch (Exception)
            {

            }
        }

        public override HMIPresenter CreateHMIPresenter(string id)
        {
            try
            {
                // Set before the presenter is built, because the presenter's constructor reads
                // this panel's PanelId.
                panelId = id;
                _hmiPresenter = new WarningGroupsSettingsHmiPresenter(this);
            }
            catch (Exception)
            {
                _hmiPresenter = null;
            }

            return _hmiPresenter;
        }

        public override HMIPresenter GetHMIPresenter(string id)
        {
            return _hmiPresenter;
        }
        #endregion

        #region Public Methods
        public void ActivateWarningGroupSettingsPanelGrid(bool newValue)
        {
            try
            {
                // Invoke blocks the calling thread until the UI thread has run the call.
                if (InvokeRequired)
                {
                    Invoke(new MethodInvoker(delegate
                    {
                        ActivateWarningGroupSettingsPanelGrid(newValue);
                    }));
                    return;
                }

                if (panelGrid != null)
                {
                    // The value is inverted: MotorRunning true disables the grid, and false
                    // enables it.
                    this.panelGrid.Enabled = !newValue;
                }
            }
            catch (Exception)
            {

            }
        }
        #endregion

        #region Protected Methods        
        protected override bool ValidateDialog()
        {
            bool isvalidated = false;

            try
            {
                // Runs before base validation, so it is called even when validation then fails.
                _hmiPresenter?.UpdateModifiedDataType();

                if (base.ValidateDialog())
                {
                    // After a successful validation the buttons and grid stay disabled; only the
                    // cursor is restored before returning true. A false base result or any
                    // exception returns false.
                    this.Cursor = Cursors.WaitCursor;
                    this.CommandBar.buttonCancel.Enabled = false;
                    this.CommandBar.buttonOK.Enabled = false;
                    panelGrid.Enabled = false;
                    _hmiPresenter?.SetInfo("UpdateParamModel", null);
                    this.Cursor = Cursors.Default;
                    isvalidated = true;
                }
            }
            catch (Exception)
            {
            }

            return isvalidated;
        }
        #endregion

        #region Events
        private void buttonHelp_Click(object sender, EventArgs e)
        {
            _hmiPresenter?.ShowHelp(this.Tag?.ToString());
        }

        private void AlarmGroupChanged(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView dataGridView = null;
            if (sender != null)
            {
                dataGridView = sender as DataGridView;
            }
            // Negative indexes come from header clicks and are ignored.
            if (dataGridView != null && e.ColumnIndex >= 0 && e.RowIndex >= 0)
            {
                // Column 0 holds the group name, which is sent as RowFilter after a cast to
                // string.
                var groupName = dataGridView.Rows[e.RowIndex].Cells[0].Value;
                // Only bool cells toggle; for a cell holding true, the current cell is set to
                // false and an AlarmGrpSetting with ValofCell false and the clicked row and column
                // is sent.
                if (dataGridView[e.ColumnIndex, e.RowIndex].Value is bool)
                {
                    var cellvalue = dataGridView[e.ColumnIndex, e.RowIndex].Value;
                    if (dataGridView?.CurrentCell != null)
                    {
                        dataGridView.CurrentCell.Value = !(bool)cellvalue;
                    }
                    var alarmSettingChanged = new AlarmGrpSetting()
                    {
                        Rowno = e.RowIndex,
                        Columnno = e.ColumnIndex,
                        ValofCell = !(bool)cellvalue,
                        RowFilter = (string)groupName,
                    };
                    _hmiPresenter?.SetInfo("UpdateGridTable", alarmSettingChanged);
                }
            }
        }
        #endregion

        #region IDispose
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Sizes, docking and texts come from the resource file through ApplyResources; the
        /// SetChildIndex calls leave panelGrid at index 0 and panelTop at index 1.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(WarningGroupsSettingsPanel));
            this.panelGrid = new Panel();
            this.panelTop = new Panel();
            this.pictureBox1 = new PictureBox();
            this.label1 = new Label();
            this.shapeContainer1 = new ShapeContainer();
            this.rectangleShape5 = new RectangleShape();
            this.panelTop.SuspendLayout();
            ((ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // panelGrid
            // 
            resources.ApplyResources(this.panelGrid, "panelGrid");
            this.panelGrid.Name = "panelGrid";
            // 
            // panelTop
            // 
            this.panelTop.Controls.Add(this.pictureBox1);
            this.panelTop.Controls.Add(this.label1);
            this.panelTop.Controls.Add(this.shapeContainer1);
            resources.ApplyResources(this.panelTop, "panelTop");
            this.panelTop.Name = "panelTop";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = Resource.Settings;
            this.pictureBox1.InitialImage = Resource.Settings;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // shapeContainer1
            // 
            resources.ApplyResources(this.shapeContainer1, "shapeContainer1");
            this.shapeContainer1.Name = "shapeContainer1";
            this.shapeContainer1.Shapes.AddRange(new Shape[] { this.rectangleShape5 });
            this.shapeContainer1.TabStop = false;
            // 
            // rectangleShape5
            // 
            this.rectangleShape5.BackColor = Color.White;
            resources.ApplyResources(this.rectangleShape5, "rectangleShape5");
            this.rectangleShape5.Name = "rectangleShape5";
            // 
            // WarningGroupsSettingsPanel
            // 
            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.BackColor = Color.White;
            this.Controls.Add(this.panelGrid);
            this.Controls.Add(this.panelTop);
            this.Name = "WarningGroupsSettingsPanel";
            this.PSBackColor.AttributeName = "";
            this.PSBackColor.AttributeType = "";
            this.PSBackColor.Operation = default(OperationValue);
            this.PSVisible.AttributeName = "";
            this.PSVisible.AttributeType = "";
            this.PSVisible.Operation = default(OperationValue);
            this.PSWidgetIdentifer.AttributeName = "";
            this.PSWidgetIdentifer.AttributeType = "";
            this.PSWidgetIdentifer.Operation = default(OperationValue);
            resources.ApplyResources(this, "$this");
            this.Controls.SetChildIndex(this.panelTop, 0);
            this.Controls.SetChildIndex(this.panelGrid, 0);
            this.panelTop.ResumeLayout(false);
            this.panelTop.PerformLayout();
            ((ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
