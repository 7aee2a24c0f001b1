/*
 * Shows a fixed set of drive diagnostic rows, such as the last error, warning groups, run times
 * and starts, as label/value controls. CreateHMIPresenter must run before BuildLayout, because
 * InitializePanel uses the presenter to fetch the first values. BuildLayout maps summary keys to
 * row controls and fills the rows from one synchronous "GetDiagnosticsSummary" request. After
 * that, changes arrive through the presenter's event handling and go through UpdateUiControls into
 * SetControlValue. DestroyLayout clears the map so that a later build starts fresh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using GUILibraryInterfaces.BaseClassContainer;
using GUILibraryInterfaces.UIPresenter;
using GUILibrary.Utility;
using HMIDeviceLibrary.SketchView;
using KernelInterfaces.Techno;
using UIMessagesLibrary.UISpecificMessages;

namespace ATS48PlusDrivePanels.Diagnostic
{
    public class DiagnosticsSummary : SketchViewBase
    {
        DiagnosticSummaryPresenter _hmiPresenter;
        /// <summary>
        /// Maps each summary key to its row control. It is filled in InitializePanel and emptied in
        /// DestroyLayout. SetControlValue ignores keys that are not in this map.
        /// </summary>
        readonly Dictionary<string, object> _controls;
        /// <summary>
        /// Stops a second BuildLayout from running InitializePanel again. Without it, the repeated
        /// Dictionary.Add calls would throw on duplicate keys.
        /// </summary>
        bool _layoutBuilt = false;

        private IContainer components = null;

        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private SummaryLabelValueControl ucLastAlarm;
        private SummaryLabelValueControl ucAlarmGroup1;
        private SummaryLabelValueControl ucAlarmGroup2;
        private SummaryLabelValueControl ucAlarmGroup3;
        private SummaryLabelValueControl ucAlarmGroup4;
        private SummaryLabelValueControl ucAlarmGroup5;
        private SummaryLabelValueControl ucLastFault;
        private Microsoft.VisualBasic.PowerPacks.ShapeContainer shapeContainer1;
        private Microsoft.VisualBasic.PowerPacks.RectangleShape rectangleShape1;
        private SummaryLabelValueControl ucDriveState;
        private SummaryLabelValueControl ucDriveRunTime;
        private SummaryLabelValueControl ucMotorRunTime;
        private SummaryLabelValueControl ucNumberOfMotorStarts;
        private SummaryLabelValueControl ucActiveEleOpPowerEstimation;
        private System.Windows.Forms.Panel panel9;
        private System.Windows.Forms.Label label1;

        public DiagnosticsSummary()
        {
            InitializeComponent();
            _controls = new Dictionary<string, object>();
        }

        #region [Private Methods]

        /// <summary>
        /// Allow Build Layout
        /// </summary>
        public override void BuildLayout(string context)
        {
            if (_layoutBuilt) { return; }
            _layoutBuilt = true;
            InitializePanel();
            base.BuildLayout(context);
        }

        /// <summary>
        /// Destroys the layout.
        /// </summary>
        public override void DestroyLayout()
        {
            // Emptying the map and resetting the flag lets the next BuildLayout add the keys again
            // without a duplicate-key error.
            _controls.Clear();
            _layoutBuilt = false;
            base.DestroyLayout();
        }

        /// <summary>
        /// Creates the HMI presenter.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        public override HMIPresenter CreateHMIPresenter(string id)
        {
            // The presenter is created only once. Later calls, even with a different id, return
            // the first presenter.
            if (SketchViewPresenter == null)
            {
                SketchViewPresenter = new DiagnosticSummaryPresenter(id, this);
                _hmiPresenter = SketchViewPresenter as DiagnosticSummaryPresenter;
            }
            return SketchViewPresenter;
        }

        /// <summary>
        /// Gets the HMI presenter.
        /// </summary>
        /// <param name="id">Screen Unique ID</param>
        /// <returns>Returns HMI presenter object.</returns>
        public override HMIPresenter GetHMIPresenter(string id)
        {
            // The id is not used here. The result stays null until CreateHMIPresenter has run.
            return SketchViewPresenter;
        }

        /// <summary>
        /// Initializes the panel.
        /// </summary>
        private void InitializePanel()
        {
            // These keys must match the keys in the summary dictionaries sent to this panel. For
            // example, a "DriveRunningTime" entry updates ucDriveRunTime.
            _controls.Add("LastFault", ucLastFault);
            _controls.Add("LastAlarm", ucLastAlarm);
            _controls.Add("AlarmGroup1", ucAlarmGroup1);
            _controls.Add("AlarmGroup2", ucAlarmGroup2);
            _controls.Add("AlarmGroup3", ucAlarmGroup3);
            _controls.Add("AlarmGroup4", ucAlarmGroup4);
            _controls.Add("AlarmGroup5", ucAlarmGroup5);
            _controls.Add("DriveState", ucDriveState);
            _controls.Add("DriveRunningTime", ucDriveRunTime);
            _controls.Add("NumberOfMotorStarts", ucNumberOfMotorStarts);
            _controls.Add("MotorRunTime", ucMotorRunTime);
            _controls.Add("ActiveElectricalOpPowerEstmation", ucActiveEleOpPowerEstimation);

            // If _hmiPresenter is still null here, this throws a NullReferenceException. A null
            // reply, or one that is not a string dictionary, leaves every row at its empty
            // starting value.
            if (_hmiPresenter.SendGetInfoRequest("GetDiagnosticsSummary") is Dictionary<String, String> widgetDictionary)
            {
                foreach (var widget in widgetDictionary)
                {
                    SetControlValue(widget.Key, widget.Value);
                }
            }
        }

        /// <summary>
        /// Sets the control value.
        /// </summary>
        /// <param name="uiControlId">The UI control identifier.</param>
        /// <param name="uiControlValue">The UI control value.</param>
        private void SetControlValue(string uiControlId, string uiControlValue)
        {
            // Updates can come from a thread other than the UI thread. BeginInvoke queues the same
            // call on the UI thread and returns without waiting. The queued call then finds
            // InvokeRequired false and sets the value.
            if (InvokeRequired)
            {
                BeginInvoke(new System.Windows.Forms.MethodInvoker(() => { SetControlValue(uiControlId, uiControlValue); }));
                return;
            }
            // Empty ids and unknown keys, such as "Foo", are dropped without any error.
            if (!string.IsNullOrEmpty(uiControlId) && _controls.ContainsKey(uiControlId))
            {
                if (_controls[uiControlId] is SummaryLabelValueControl uiControl)
                    uiControl.LabelValue = uiControlValue;
            }
        }

        /// <summary>
        /// Updates the UI controls.
        /// </summary>
        /// <param name="diagnosticSummary">The diagnostic summary.</param>
        public void UpdateUiControls(Dictionary<string, string> diagnosticSummary)
        {
            // A null dictionary makes the comparison null > 0, which is false, so nothing runs.
            if (diagnosticSummary?.Count > 0)
            {
                for (var i = 0; i < diagnosticSummary.Count; i++)
                {
                    // Each entry is fetched by its position in the dictionary's enumeration order.
                    // The entries are then applied one by one through SetControlValue.
                    var pair = diagnosticSummary.ElementAt(i);
                    SetControlValue(pair.Key, pair.Value);
                }
            }
        }
        #endregion

        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // Only the designer's components container is released above. The child controls added
            // to Controls are disposed by the base Control.Dispose.
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(DiagnosticsSummary));
            flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            ucLastAlarm = new SummaryLabelValueControl();
            ucAlarmGroup1 = new SummaryLabelValueControl();
            ucAlarmGroup2 = new SummaryLabelValueControl();
            ucAlarmGroup3 = new SummaryLabelValueControl();
            ucAlarmGroup4 = new SummaryLabelValueControl();
            ucAlarmGroup5 = new SummaryLabelValueControl();
            ucLastFault = new SummaryLabelValueControl();
            shapeContainer1 = new Microsoft.VisualBasic.PowerPacks.ShapeContainer();
            rectangleShape1 = new Microsoft.VisualBasic.PowerPacks.RectangleShape();
            ucDriveState = new SummaryLabelValueControl();
            ucDriveRunTime = new SummaryLabelValueControl();
            ucMotorRunTime = new SummaryLabelValueControl();
            ucNumberOfMotorStarts = new SummaryLabelValueControl();
            ucActiveEleOpPowerEstimation = new SummaryLabelValueControl();
            panel9 = new System.Windows.Forms.Panel();
            label1 = new System.Windows.Forms.Label();
            flowLayoutPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // flowLayoutPanel1
            // 
            flowLayoutPanel1.Controls.Add(ucLastFault);
            flowLayoutPanel1.Controls.Add(ucLastAlarm);
            flowLayoutPanel1.Controls.Add(ucAlarmGroup1);
            flowLayoutPanel1.Controls.Add(ucAlarmGroup2);
            flowLayoutPanel1.Controls.Add(ucAlarmGroup3);
            flowLayoutPanel1.Controls.Add(ucAlarmGroup4);
            flowLayoutPanel1.Controls.Add(ucAlarmGroup5);
            flowLayoutPanel1.Controls.Add(ucDriveState);
            flowLayoutPanel1.Controls.Add(ucDriveRunTime);
            flowLayoutPanel1.Controls.Add(ucMotorRunTime);
            flowLayoutPanel1.Controls.Add(ucNumberOfMotorStarts);
            flowLayoutPanel1.Controls.Add(ucActiveEleOpPowerEstimation);
            resources.ApplyResources(flowLayoutPanel1, "flowLayoutPanel1");
            flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // ucLastAlarm
            // 
            ucLastAlarm.BackColor = Color.WhiteSmoke;
            resources.ApplyResources(ucLastAlarm, "ucLastAlarm");
            ucLastAlarm.ForeColor = SystemColors.ControlText;
            ucLastAlarm.LabelNameColor = Color.FromArgb(79, 166, 0);
            ucLastAlarm.LabelText = "Last Warning";
            ucLastAlarm.LabelValue = "";
            ucLastAlarm.Name = "ucLastAlarm";
            // 
            // ucAlarmGroup1
            // 
            ucAlarmGroup1.BackColor = Color.WhiteSmoke;
            resources.ApplyResources(ucAlarmGroup1, "ucAlarmGroup1");
            ucAlarmGroup1.ForeColor = SystemColors.ControlText;
            ucAlarmGroup1.LabelNameColor = Color.FromArgb(79, 166, 0);
            ucAlarmGroup1.LabelText = "       -  Warning Group 1";
            ucAlarmGroup1.LabelValue = "";
            ucAlarmGroup1.Name = "ucAlarmGroup1";
            // 
            // ucAlarmGroup2
            // 
            ucAlarmGroup2.BackColor = Color.WhiteSmoke;
            resources.ApplyResources(ucAlarmGroup2, "ucAlarmGroup2");
            ucAlarmGroup2.ForeColor = SystemColors.ControlText;
            ucAlarmGroup2.LabelNameColor = Color.FromArgb(79, 166, 0);
            ucAlarmGroup2.LabelText = "       -  Warning Group 2";
            ucAlarmGroup2.LabelValue = "";
            ucAlarmGroup2.Name = "ucAlarmGroup2";
            // 
            // ucAlarmGroup3
            // 
            ucAlarmGroup3.BackColor = Color.WhiteSmoke;
            resources.ApplyResources(ucAlarmGroup3, "ucAlarmGroup3");
            ucAlarmGroup3.ForeColor = SystemColors.ControlText;
            ucAlarmGroup3.LabelNameColor = Color.FromArgb(79, 166, 0);
            ucAlarmGroup3.LabelText = "       -  Warning Group 3";
            ucAlarmGroup3.LabelValue = "";
            ucAlarmGroup3.Name = "ucAlarmGroup3";
            // 
            // ucAlarmGroup4
            // 
            ucAlarmGroup4.BackColor = Color.WhiteSmoke;
            resources.ApplyResources(ucAlarmGroup4, "ucAlarmGroup4");
            ucAlarmGroup4.ForeColor = SystemColors.ControlText;
            ucAlarmGroup4.LabelNameColor = Color.FromArgb(79, 166, 0);
            ucAlarmGroup4.LabelText = "       -  Warning Group 4";
            ucAlarmGroup4.LabelValue = "";
            ucAlarmGroup4.Name = "ucAlarmGroup4";
            // 
            // ucAlarmGroup5
            // 
            ucAlarmGroup5.BackColor = Color.WhiteSmoke;
            resources.ApplyResources(ucAlarmGroup5, "ucAlarmGroup5");
            ucAlarmGroup5.ForeColor = SystemColors.ControlText;
            ucAlarmGroup5.LabelNameColor = Color.FromArgb(79, 166, 0);
            ucAlarmGroup5.LabelText = "       -  Warning Group 5";
            ucAlarmGroup5.LabelValue = "";
            ucAlarmGroup5.Name = "ucAlarmGroup5";
            // 
            // ucLastFault
            // 
            ucLastFault.BackColor = Color.WhiteSmoke;
            resources.ApplyResources(ucLastFault, "ucLastFault");
            ucLastFault.ForeColor = SystemColors.ControlText;
            ucLastFault.LabelNameColor = Color.FromArgb(79, 166, 0);
            ucLastFault.LabelText = "Last error";
            ucLastFault.LabelValue = "";
            ucLastFault.Name = "ucLastFault";
            // 
            // shapeContainer1
            // 
            resources.ApplyResources(shapeContainer1, "shapeContainer1");
            shapeContainer1.Name = "shapeContainer1";
            shapeContainer1.Shapes.AddRange(new Microsoft.VisualBasic.PowerPacks.Shape[] { rectangleShape1 });
            shapeContainer1.TabStop = false;
            // 
            // rectangleShape1
            // 
            resources.ApplyResources(rectangleShape1, "rectangleShape1");
            rectangleShape1.Name = "rectangleShape1";
            // 
            // ucDriveState
            // 
            ucDriveState.BackColor = Color.WhiteSmoke;
            resources.ApplyResources(ucDriveState, "ucDriveState");
            ucDriveState.ForeColor = SystemColors.ControlText;
            ucDriveState.LabelNameColor = Color.FromArgb(79, 166, 0);
            ucDriveState.LabelText = "Device state (HMIS)";
            ucDriveState.LabelValue = "";
            ucDriveState.Name = "ucDriveState";
            // 
            // ucDriveRunTime
            // 
            ucDriveRunTime.BackColor = Color.WhiteSmoke;
            resources.ApplyResources(ucDriveRunTime, "ucDriveRunTime");
            ucDriveRunTime.ForeColor = SystemColors.ControlText;
            ucDriveRunTime.LabelNameColor = Color.FromArgb(79, 166, 0);
            ucDriveRunTime.LabelText = "Device running time (PTH)";
            ucDriveRunTime.LabelValue = "";
            ucDriveRunTime.Name = "ucDriveRunTime";
            // 
            // ucMotorRunTime
            // 
            ucMotorRunTime.BackColor = Color.WhiteSmoke;
            resources.ApplyResources(ucMotorRunTime, "ucMotorRunTime");
            ucMotorRunTime.ForeColor = SystemColors.ControlText;
            ucMotorRunTime.LabelNameColor = Color.FromArgb(79, 166, 0);
            ucMotorRunTime.LabelText = "Motor running time (RTH)";
            ucMotorRunTime.LabelValue = "";
            ucMotorRunTime.Name = "ucMotorRunTime";
            // 
            // ucNumberOfMotorStarts
            // 
            ucNumberOfMotorStarts.BackColor = Color.WhiteSmoke;
            resources.ApplyResources(ucNumberOfMotorStarts, "ucNumberOfMotorStarts");
            ucNumberOfMotorStarts.ForeColor = SystemColors.ControlText;
            ucNumberOfMotorStarts.LabelNameColor = Color.FromArgb(79, 166, 0);
            ucNumberOfMotorStarts.LabelText = "Number of motor starts (NSM)";
            ucNumberOfMotorStarts.LabelValue = "";
            ucNumberOfMotorStarts.Name = "ucNumberOfMotorStarts";
            // 
            // ucActiveEleOpPowerEstimation
            // 
            resources.ApplyResources(ucActiveEleOpPowerEstimation, "ucActiveEleOpPowerEstimation");
            ucActiveEleOpPowerEstimation.BackColor = Color.WhiteSmoke;
            ucActiveEleOpPowerEstimation.ForeColor = SystemColors.ControlText;
            ucActiveEleOpPowerEstimation.LabelNameColor = Color.FromArgb(79, 166, 0);
            ucActiveEleOpPowerEstimation.LabelText = "Active electrical output power estimation (EPRW)";
            ucActiveEleOpPowerEstimation.LabelValue = "";
            ucActiveEleOpPowerEstimation.Name = "ucActiveEleOpPowerEstimation";
            // 
            // panel9
            // 
            panel9.BackColor = Color.FromArgb(0, 149, 48);
            resources.ApplyResources(panel9, "panel9");
            panel9.Name = "panel9";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.ForeColor = Color.FromArgb(0, 149, 48);
            label1.Name = "label1";
            // 
            // DiagnosticsSummary
            // 
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            Controls.Add(label1);
            Controls.Add(panel9);
            Controls.Add(flowLayoutPanel1);
            Controls.Add(shapeContainer1);
            Name = "DiagnosticsSummary";
            PSBackColor.AttributeName = "";
            PSBackColor.AttributeType = "";
            PSBackColor.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.None;
            PSVisible.AttributeName = "";
            PSVisible.AttributeType = "";
            PSVisible.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.None;
            PSWidgetIdentifer.AttributeName = "";
            PSWidgetIdentifer.AttributeType = "";
            PSWidgetIdentifer.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.None;
            flowLayoutPanel1.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
