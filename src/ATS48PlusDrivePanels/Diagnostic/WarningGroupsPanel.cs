/*
 * Shows the alarm groups panel: an embedded framework grid listing alarms, six group controls
 * highlighted from a name-to-flag dictionary, and a settings button. BuildLayout sets the group
 * labels, embeds the grid, then asks the presenter for "GetAlarmGroupInformation" to set the
 * highlights. Later "AlarmGroupInfoChange" events from WarningGroupsHmiPresenter call
 * UpdateAlarmGroupNameUserControls again. The settings button follows AllowModification and, when
 * clicked, asks the presenter to show the group settings dialog. CreateHMIPresenter must have run
 * before BuildLayout, or the highlights are not loaded.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CommonFmkHmiLib.FlatGridPanel;
using GUILibraryInterfaces.BaseClassContainer;
using GUILibraryInterfaces.UIPresenter;
using HMIDeviceLibrary.SketchView;
using KernelInterfaces.Techno;
using ATS48PlusDrivePanels.Properties;
using Label = System.Windows.Forms.Label;

namespace ATS48PlusDrivePanels.Diagnostic
{
    public partial class WarningGroupsPanel : SketchViewBase
    {
        /// <summary>
        /// Set as this panel's panelId in the constructor.
        /// </summary>
        private const string CurrentAlarmBasePanel = "DiagnosticAlarmsGroupPanel";
        /// <summary>
        /// Name passed to GetPanel to fetch the alarm grid that is embedded in panel1.
        /// </summary>
        private const string CurrentAlarmGridPanel = "AlarmPanel";
        private FlatGridPanel _alarmListGrid;
        /// <summary>
        /// Typed copy of SketchViewPresenter, set in CreateHMIPresenter and returned by
        /// GetHMIPresenter.
        /// </summary>
        private WarningGroupsHmiPresenter _hmiPresenter;

        public WarningGroupsPanel()
        {
            panelId = CurrentAlarmBasePanel;
            InitializeComponent();
        }

        #region Public methods

        public override HMIPresenter GetHMIPresenter(string id)
        {
            return _hmiPresenter;
        }

        /// <summary>
        /// Creates the presenter once and keeps a typed reference to it. If construction throws,
        /// null is returned and _hmiPresenter keeps its previous value.
        /// </summary>
        public override HMIPresenter CreateHMIPresenter(string id)
        {
            try
            {
                if (SketchViewPresenter == null)
                {
                    SketchViewPresenter = new WarningGroupsHmiPresenter(id, this);
                }
                _hmiPresenter = SketchViewPresenter as WarningGroupsHmiPresenter;
            }
            catch (Exception ex)
            {
                SketchViewPresenter = null;
            }
            return SketchViewPresenter;
        }

        /// <summary>
        /// This method builds the layout of this panel.
        /// The panel will get the FlatGrid framework panel "AlarmPanel" and embed it in its own container panel.
        /// After that it will update the alarm group name controls.
        /// </summary>
        public override void BuildLayout(string context)
        {
            try
            {
                // Initialize text for all the user controls
                InitializeAlarmGroupNameUserControls();

                // embed the alarm list grid
                _alarmListGrid = GetPanel(CurrentAlarmGridPanel) as FlatGridPanel;
                // When GetPanel finds no FlatGridPanel under that name, panel1 keeps its current
                // content and the rest of the layout still runs.
                if (_alarmListGrid != null)
                {
                    // The grid builds its own layout before it is placed, and panel1 is emptied
                    // first so that a repeated BuildLayout holds only one grid.
                    _alarmListGrid.BuildLayout(context);
                    
                    // first clear controls in the panel
                    panel1.Controls.Clear();
                    _alarmListGrid.Dock = DockStyle.Fill;
                    _alarmListGrid.BorderStyle = BorderStyle.None;;
                    panel1.Controls.Add(_alarmListGrid);
                    
                    _alarmListGrid.SelectFirstRow();
                }
                base.BuildLayout(context);

                //Highlight the group name user controls according to the alarm group information
                var groupInfo= _hmiPresenter?.SendGetInfoRequest("GetAlarmGroupInformation") as Dictionary<string, bool>;
                // A null presenter, or a reply of another type, gives null here, which leaves the
                // highlights unchanged.
                UpdateAlarmGroupNameUserControls(groupInfo);

                // The button is only disabled here, never re-enabled; SetAllowModificationValue
                // later sets it either way.
                if (!AllowModification)
                {
                    settingsButton.Enabled = false;
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Invoke runs the call on the UI thread and waits for it. The button then takes the
        /// AllowModification value the base class has just set.
        /// </summary>
        public override void SetAllowModificationValue(bool allowModification)
        {
            try
            {
                if (InvokeRequired)
                {
                    Invoke(new MethodInvoker(() => SetAllowModificationValue(allowModification)));
                }
                else
                {
                    base.SetAllowModificationValue(allowModification);
                    settingsButton.Enabled = AllowModification;
                }
            }
            catch (Exception ex)
            {
            }
        }

        #endregion
        #region Private methods

        /// <summary>
        /// Highlights each group control from its flag, running synchronously on the UI thread, and
        /// a null or empty dictionary changes nothing. The keys "NoGroup" and "Group1" to "Group5"
        /// are read in that order; a missing key throws, the catch ends the update, and the
        /// controls after that key keep their previous state.
        /// </summary>
        public void UpdateAlarmGroupNameUserControls(Dictionary<string, bool> alarmGroupInfo)
        {
            try
            {
                if (InvokeRequired)
                {
                    Invoke(new MethodInvoker(() => UpdateAlarmGroupNameUserControls(alarmGroupInfo)));
                }
                else
                {
                    if (alarmGroupInfo?.Count > 0)
                    {
                        HighlightAlarmNameControlBasedOnCount(alarmGroupInfo["NoGroup"], _warningGroupNameControlNoGroup);
                        HighlightAlarmNameControlBasedOnCount(alarmGroupInfo["Group1"], _warningGroupNameControl1);
                        HighlightAlarmNameControlBasedOnCount(alarmGroupInfo["Group2"], _warningGroupNameControl2);
                        HighlightAlarmNameControlBasedOnCount(alarmGroupInfo["Group3"], _warningGroupNameControl3);
                        HighlightAlarmNameControlBasedOnCount(alarmGroupInfo["Group4"], _warningGroupNameControl4);
                        HighlightAlarmNameControlBasedOnCount(alarmGroupInfo["Group5"], _warningGroupNameControl5);
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Labels come from the resource strings, since the designer leaves them empty.
        /// </summary>
        private void InitializeAlarmGroupNameUserControls()
        {
            _warningGroupNameControl1.LabelText = Resource.ALARM_GROUP_1;
            _warningGroupNameControl2.LabelText = Resource.ALARM_GROUP_2;
            _warningGroupNameControl3.LabelText = Resource.ALARM_GROUP_3;
            _warningGroupNameControl4.LabelText = Resource.ALARM_GROUP_4;
            _warningGroupNameControl5.LabelText = Resource.ALARM_GROUP_5;
            _warningGroupNameControlNoGroup.LabelText = Resource.ALARMS_NOT_ASSIGNED_IN_GROUPS;
        }
        
        /// <summary>
        /// Passes the flag straight to the control, true meaning highlighted.
        /// </summary>
        private void HighlightAlarmNameControlBasedOnCount(bool highLight, WarningGroupNameControl control)
        {
            control.HighlightControl(highLight);
        }

        #endregion

        /// <summary>
        /// Asks the presenter for "ShowAlarmGroupSettingsDialog"; the button is disabled while
        /// modification is not allowed.
        /// </summary>
        private void settingsButton_Click(object sender, EventArgs e)
        {
            _hmiPresenter.GetInfo("ShowAlarmGroupSettingsDialog");
        }
    }
}
