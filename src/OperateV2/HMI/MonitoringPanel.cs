/*
 * Panel that shows monitored parameters as MonitoringParameterControl rows and keeps them in step
 * with MonitoringPanelHmiPresenter. InitializeDisplayPanel fetches the full list of parameter
 * infos, builds one control per info and replaces the panel contents. AddParameter and
 * UpdateParameterControl then apply single changes that arrive as presenter events. Each control
 * is registered in ParameterControls under its Code and wired to OnControlRemoved and
 * OnParameterUnitChanged, which send removals and unit choices back through the presenter;
 * UnRegisterControlEvents detaches those handlers before the base class removes a control. Values
 * shown after a unit change are formatted by the backend.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using GUILibraryInterfaces.BaseClassContainer;
using GUILibraryInterfaces.Common;
using GUILibraryInterfaces.UIPresenter;
using Operate.Common;
using Operate.HMIControls;

namespace OperateV2.HMI
{
    public class MonitoringPanel : BaseChildOperatePanel
    {
        public MonitoringPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Rebuilds the whole list. It does nothing before the window handle exists, since
        /// BeginInvoke needs a handle.
        /// </summary>
        public void UpdateDisplayControl()
        {
            if (IsHandleCreated)
            {
                if (InvokeRequired)
                {
                    BeginInvoke(new MethodInvoker(() =>
                        {
                            UpdateDisplayControl();
                        }));
                }
                else
                {
                    InitializeDisplayPanel();
                }
            }
        }

        /// <summary>
        /// The full list is built after the base has filled the titles. This step also creates the
        /// ParameterControls map that the other members use.
        /// </summary>
        public override void BuildLayout(String context)
        {
            base.BuildLayout(context);
            InitializeDisplayPanel();
        }

        public override HMIPresenter CreateHMIPresenter(string id)
        {
            // Installs the monitoring presenter, which every presenter cast in this class depends
            // on.
            return hmiPresenter ?? (hmiPresenter = new MonitoringPanelHmiPresenter(id, this));
        }

        public override void AddParameter(ParamControlInfo parameterControlInfo)
        {
            try
            {
                if (InvokeRequired)
                {
                    BeginInvoke(new MethodInvoker(() =>
                        {
                            AddParameter(parameterControlInfo);
                        }));
                    return;
                }

                // The base version does nothing. This builds and registers the control, then
                // appends it to the bottom of the list.
                base.AddParameter(parameterControlInfo);
                var control = GetMonitoringParameterControl(parameterControlInfo as MonitoringParamControlInfo);
                if (control != null)
                    AddParameterControl(control);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Can be called from any thread. Codes without a registered control are ignored.
        /// </summary>
        public override void UpdateParameterControl(ParamControlInfo controlInfo)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() =>
                    {
                        UpdateParameterControl(controlInfo);
                    }));
                return;
            }
            base.UpdateParameterControl(controlInfo);

            if (!ParameterControls.ContainsKey(controlInfo.Code))
                return;
            var monitoringParamControl = ParameterControls[controlInfo.Code] as MonitoringParameterControl;
            if (monitoringParamControl == null)
                return;

            //Update the underline control with latest information.
            if (!string.Equals(monitoringParamControl.SelectedUnit, monitoringParamControl.Unit) && monitoringParamControl.UnitChangeSupported)
            {
                // We need to calculate base engineering unit of information in this case
                var monitoringControl = controlInfo as MonitoringParamControlInfo;
                // The row shows a unit other than its base unit, and the incoming value is in the
                // base unit. So the info is stamped with the row's selected unit and its Value is
                // replaced by the backend's formatted text. Example: Unit bar and SelectedUnit psi
                // give the psi display text.
                if (monitoringControl != null)
                {
                    // At this point, Control.Value is corresponding to base engineering unit
                    monitoringControl.SelectedUnit = monitoringParamControl.SelectedUnit;
                    // Here we are updating value for parameter
                    monitoringControl.Value = ((MonitoringPanelHmiPresenter)hmiPresenter).GetFormattedDisplayValueOnUnitChanged(monitoringControl);
                }
            }
            else
            {
                // Otherwise the row takes both units from the info.
                var monitoringControl = controlInfo as MonitoringParamControlInfo;
                if (monitoringControl != null)
                {
                    monitoringParamControl.SelectedUnit = monitoringControl.SelectedUnit;
                    monitoringParamControl.Unit = monitoringControl.Unit;
                }
            }
            // Set last in both branches, so the reformatted value is the one shown.
            monitoringParamControl.Value = controlInfo.Value;
        }
        /// <summary>
        /// Also enables or disables each row's remove button to match.
        /// </summary>
        public override void SetAllowModificationValue(bool allowModification)
        {
            try
            {
                base.SetAllowModificationValue(allowModification);
                foreach (var control in ParameterControls.Values)
                {
                    var monitoringControl = control as MonitoringParameterControl;
                    if (monitoringControl != null)
                        monitoringControl.RemoveButtonEnabled = allowModification;
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void InitializeDisplayPanel()
        {
            // Fetched synchronously. A null reply leaves the new map empty and the current panel
            // contents in place.
            var paramControlInfoList = ((MonitoringPanelHmiPresenter)hmiPresenter).GetListOfParameterControlInfo();
            // A fresh map replaces any earlier one, so a rebuild drops old entries even before the
            // new controls are shown.
            ParameterControls = new Dictionary<string, Control>();
            if (paramControlInfoList != null)
            {
                var monitoringControlsToAdd = GetMonitoringControlsToAdd(paramControlInfoList as List<MonitoringParamControlInfo>);
                PopulateControls(monitoringControlsToAdd);
            }
        }

        private Control[] GetMonitoringControlsToAdd(IList<MonitoringParamControlInfo> listOfParamControlInfo)
        {
            // Null entries are skipped, so the array can be shorter than the list.
            var controlsToBeAdded = new List<Control>(listOfParamControlInfo.Count);
            foreach (var controlInfo in listOfParamControlInfo)
            {
                if (controlInfo != null)
                    controlsToBeAdded.Add(GetMonitoringParameterControl(controlInfo));
            }
            return controlsToBeAdded.ToArray();
        }

        private Control GetMonitoringParameterControl(MonitoringParamControlInfo controlInfo)
        {
            // RemoveButtonEnabled follows the current AllowModification. Example tooltip for
            // factory 5, min 0 and max 10: " FactoryValue: 5", a newline, then " Range: 0 - 10".
            // Hidden parameters are still created, just not visible.
            var control = new MonitoringParameterControl
                {
                    Name = controlInfo.Id,
                    Code = controlInfo.Code,
                    LongLabel = controlInfo.LongLabel,
                    RemoveButtonEnabled = AllowModification,
                    Value = controlInfo.Value,
                    Unit = controlInfo.Unit,
                    SelectedUnit = controlInfo.SelectedUnit,
                    UnitChangeSupported = controlInfo.UnitChangeSupported,
                    ToolTipText = " FactoryValue: " + controlInfo.FactoryValue + "\n Range: " + controlInfo.MinValue + " - " + controlInfo.MaxValue,
                    Visible = !controlInfo.IsParameterHidden
                };
            // Init runs only after all the properties above are set.
            control.Init();
            control.ControlRemoved += OnControlRemoved;
            control.UnitChanged += OnParameterUnitChanged;

            // The first control for a Code is the one tracked. A later duplicate is still returned
            // and shown, but is not in the map.
            if (!ParameterControls.ContainsKey(control.Code))
                ParameterControls.Add(control.Code, control);
            return control;
        }

        /// <summary>
        /// Runs after the user picks a new unit on a row.
        /// </summary>
        private void OnParameterUnitChanged(object sender, EventArgs e)
        {
            var paramControl = sender as MonitoringParameterControl;
            if (paramControl != null)
            {
                var inputParam = new MonitoringParamControlInfo { SelectedUnit = paramControl.SelectedUnit };
                inputParam.Code = paramControl.Code;
                // The shown value is sent as text, with null becoming empty, together with both
                // units.
                inputParam.Value = paramControl.Value == null ? string.Empty : paramControl.Value.ToString();
                inputParam.Unit = paramControl.Unit;

                // The value is reformatted first and the choice is then persisted, both as
                // synchronous backend requests.
                paramControl.Value = ((MonitoringPanelHmiPresenter)hmiPresenter).GetFormattedDisplayValueOnUnitChanged(inputParam);

                ((MonitoringPanelHmiPresenter)hmiPresenter).PersistParameterUnit(inputParam);
            }
        }

        /// <summary>
        /// Only asks the presenter to drop the parameter from the group. The row itself is removed
        /// by RemoveParamControl when a RemoveParameter event is dispatched.
        /// </summary>
        private void OnControlRemoved(object sender, EventArgs e)
        {
            var monitoringControl = sender as MonitoringParameterControl;
            if (monitoringControl != null)
                ((MonitoringPanelHmiPresenter)hmiPresenter).RemoveParameterFromGroup(monitoringControl.Code);
        }

        /// <summary>
        /// Detaches the two handlers wired in GetMonitoringParameterControl. RemoveParamControl
        /// calls this before disposing the row.
        /// </summary>
        internal override void UnRegisterControlEvents(Control parameterControl)
        {
            try
            {
                base.UnRegisterControlEvents(parameterControl);
                var monitoringControl = parameterControl as MonitoringParameterControl;
                if (monitoringControl != null)
                {
                    monitoringControl.ControlRemoved -= OnControlRemoved;
                    monitoringControl.UnitChanged -= OnParameterUnitChanged;
                }
            }
            catch (Exception ex)
            {
            }
        }

        #region WINDOWS FORM DESIGNER SEGMENT

        protected override void Dispose(Boolean disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Only creates the component container. All visible parts come from the base class
        /// designer code.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
        }

        private IContainer components;

        #endregion

    }
}
