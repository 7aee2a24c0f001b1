/*
 * Shows the drive's current alarms as a list of notification controls, one per alarm Id, with a
 * "NoAlarms" placeholder label when there are none. When the panel initializes, it asks its
 * presenter for an "Initialize" flag and then the "Notification" alarm list. After that, the
 * presenter forwards "NewAlarm" and "AlarmRemoved" events to AddNewControl and RemoveAlarmControl,
 * which move onto the UI thread. _alarmList holds the Ids currently shown and _isNoAlarmsShown
 * tracks the placeholder, so both must change in step with the controls added or removed.
 * CreateHMIPresenter must run before InitializePanel, because ConstructPanelData casts the stored
 * presenter and calls it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DiagnosticCommon;
using DiagnosticPanel.Panels;
using GUILibraryInterfaces.BaseClassContainer;
using GUILibraryInterfaces.UIPresenter;
using HMIDeviceLibrary.SketchView;
using KernelInterfaces.Techno;
using UIMessagesLibrary.UISpecificMessages;

namespace ATS48PlusDrivePanels.Diagnostic
{
    public partial class CurrentStatusAlarmPanel : BaseNotificationPanel
    {
        /// <summary>
        /// Delegate types used to re-post AddNewControl and RemoveAlarmControl onto the UI thread
        /// through BeginInvoke.
        /// </summary>
        private delegate void AddNewAlarmDelegate(AlarmInfo newAlarmInfo);
        private delegate void RemoveAlarmDelegate(string alarmId);

        private readonly AddNewAlarmDelegate _addNewAlarmDelegate;
        private readonly RemoveAlarmDelegate _removeAlarmDelegate;

        /// <summary>
        /// True while the "NoAlarms" placeholder is among the panel's controls; it keeps the
        /// placeholder from being added twice or removed when absent.
        /// </summary>
        private bool _isNoAlarmsShown;

        /// <summary>
        /// Ids of the alarm controls currently shown. It stays null until the first alarm or list
        /// arrives, and it is used to drop duplicates and to detect when the last alarm goes.
        /// </summary>
        private List<string> _alarmList;

        public CurrentStatusAlarmPanel()
        {
            InitializeComponent();

            _addNewAlarmDelegate = AddNewControl;
            _removeAlarmDelegate = RemoveAlarmControl;
        }

        public override void DestroyLayout()
        {
            base.DestroyLayout();
            // Only the Id list is cleared here; _isNoAlarmsShown is reset by InitializePanel
            // instead.
            _alarmList?.Clear();
        }


        /// <summary>
        /// Creates the presenter only once. A null or empty id with no presenter yet returns null,
        /// and later calls return the existing presenter whatever id they pass.
        /// </summary>
        public override HMIPresenter CreateHMIPresenter(string id)
        {
            if((SketchViewPresenter == null)&&(!String.IsNullOrEmpty(id)))
            {
                SketchViewPresenter = new CurrentStatusAlarmPresenter(id, this);
            }
            return SketchViewPresenter;
        }

        /// <summary>
        /// Returns the presenter made by CreateHMIPresenter and ignores id.
        /// </summary>
        public override HMIPresenter GetHMIPresenter(string id)
        {
            return SketchViewPresenter;
        }

        protected override void InitializePanel()
        {
            base.InitializePanel();

            Header = Properties.Resource.CURRENT_ALARM;
            Header2 = Properties.Resource.PARAMETER_DETAILS;
            TimeLabel = String.Empty;
            SupportsParameterList = false;

            // The flag is cleared before ConstructPanelData so the "NoAlarms" label can be added
            // afresh when the loaded list is empty.
            _isNoAlarmsShown = false;
            ConstructPanelData();
        }

        /// <summary>
        /// Adds one alarm control and may be called from any thread. BeginInvoke queues the call
        /// for the UI thread and returns at once, so the caller does not wait for the control to
        /// appear.
        /// </summary>
        public void AddNewControl(AlarmInfo newAlarmInfo)
        {
            if (InvokeRequired)
            {
                BeginInvoke(_addNewAlarmDelegate, newAlarmInfo);
                return;
            }

            if (_alarmList == null)
            {
                _alarmList = new List<string>();
            }

            if (newAlarmInfo != null)
            {
                var notificationControl = new CurrentAlarmControl();
                notificationControl.UpdateControl(newAlarmInfo.Id, newAlarmInfo.Code,
                    newAlarmInfo.LongLabel, newAlarmInfo.Date, String.Empty);
                // When no alarm is listed yet, the placeholder is removed first. For example, with
                // the list empty and the placeholder shown, a new alarm "A" removes "NoAlarms",
                // then records "A" and adds its control.
                if (_alarmList.Count == 0)
                {
                    RemoveNoAlarmNotification();
                }

                // An Id already shown is ignored, so repeated NewAlarm events for one alarm do not
                // create a second control.
                if (!_alarmList.Contains(newAlarmInfo.Id))
                {
                    _alarmList.Add(newAlarmInfo.Id);
                    AddControl(notificationControl);
                }
            }
        }

        /// <summary>
        /// Removes the control with the given Id. Once the Id list becomes empty, it shows the
        /// placeholder and hides the parameter list. A null or empty Id does nothing.
        /// </summary>
        public void RemoveAlarmControl(string alarmId)
        {
            if (InvokeRequired)
            {
                BeginInvoke(_removeAlarmDelegate, alarmId);
                return;
            }

            if (!string.IsNullOrEmpty(alarmId))
            {
                RemoveControl(alarmId);
                if (_alarmList?.Count > 0)
                {
                    if (_alarmList.Contains(alarmId))
                    {
                        _alarmList.Remove(alarmId);
                    }
                }

                // A null list, meaning no alarm was ever added, skips this step, so a removal
                // before any alarm arrives does not show the placeholder.
                if (_alarmList?.Count == 0)
                {
                    AddNoAlarmsNotification();
                    ParameterListVisible = false;
                }
            }
        }

        #region Private methods

        /// <summary>
        /// Loads the alarms present when the panel opens. If "Initialize" does not return true,
        /// nothing is added, not even the placeholder; a null or empty "Notification" list shows
        /// the placeholder instead.
        /// </summary>
        private void ConstructPanelData()
        {
            var initializeSuccess =
                ((CurrentStatusAlarmPresenter)SketchViewPresenter).SendGetInfoRequest("Initialize") as bool?;
            if ((initializeSuccess != null) && (initializeSuccess.Value == true))
            {
                var alarmsList =
                    ((CurrentStatusAlarmPresenter)SketchViewPresenter).SendGetInfoRequest("Notification") as
                        IList<AlarmInfo>;
                if (alarmsList != null && alarmsList.Count > 0)
                {
                    if (_alarmList == null)
                    {
                        _alarmList = new List<string>();
                    }

                    foreach (var alarmInfo in alarmsList)
                    {
                        // Null entries and Ids already shown are skipped.
                        if ((alarmInfo != null) && (!_alarmList.Contains(alarmInfo.Id)))
                        {
                            var alarmNotificationControl = new CurrentAlarmControl();
                            alarmNotificationControl.UpdateControl(alarmInfo.Id, alarmInfo.Code,
                                alarmInfo.LongLabel, alarmInfo.Date, String.Empty);
                            _alarmList.Add(alarmInfo.Id);
                            AddControl(alarmNotificationControl);
                        }
                    }
                }
                else
                {
                    AddNoAlarmsNotification();
                }
            }
        }

        /// <summary>
        /// The placeholder is a label control with Id "NoAlarms", so RemoveControl can find it by
        /// that Id just like an alarm control.
        /// </summary>
        private void AddNoAlarmsNotification()
        {
            if (!_isNoAlarmsShown)
            {
                var noAlarmsControl = new LabelUserControl
                {
                    Id = "NoAlarms",
                    LabelText = Properties.Resource.NO_ALARMS_DISPLAY_VALUE,
                    LabelFont = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold,System.Drawing.GraphicsUnit.Point, ((byte)(0))),
                    LabelForeColor = System.Drawing.Color.FromArgb(
                        ((int)(((byte)(159)))),
                        ((int)(((byte)(160)))),
                        ((int)(((byte)(164)))))
                };

                AddControl(noAlarmsControl);
                _isNoAlarmsShown = true;
            }
        }

        private void RemoveNoAlarmNotification()
        {
            if (_isNoAlarmsShown)
            {
                // The flag is cleared only after this call. RemoveAlarmControl sees an empty Id
                // list and calls AddNoAlarmsNotification, which does nothing while the flag is
                // still true; clearing the flag first would put the placeholder straight back.
                RemoveAlarmControl("NoAlarms");
                _isNoAlarmsShown = false;
            }
        }

        #endregion
    }

    #region Presenter

    /// <summary>
    /// Routes external events to the panel: "NewAlarm" carrying an AlarmInfo adds a control, and
    /// "AlarmRemoved" carrying a string Id removes one.
    /// </summary>
    public class CurrentStatusAlarmPresenter : BaseNotificationPanelPresenter
    {
        private readonly CurrentStatusAlarmPanel _alarmNotificationPanel;

        public CurrentStatusAlarmPresenter(string panelId, PanelContainer panelContainer)
            : base(panelId, panelContainer)
        {
            // Null when the container is not a CurrentStatusAlarmPanel.
            _alarmNotificationPanel = panelContainer as CurrentStatusAlarmPanel;
        }

        public override void SetMessagesFromExternal(UiEventMessage[] eventMessages)
        {
            if (eventMessages != null && eventMessages.Length > 0)
            {
                // The base class handles the messages first. Here only EventInfo messages with the
                // two known InfoIds are acted on, and a Value of the wrong type for its event is
                // skipped.
                base.SetMessagesFromExternal(eventMessages);

                for (UInt16 i = 0; i < eventMessages.Length; i++)
                {
                    var eventMessage = eventMessages[i] as EventInfo;
                    if (eventMessage != null)
                    {
                        switch (eventMessage.InfoId)
                        {
                            case "NewAlarm":
                            {
                                if (eventMessage.Value is AlarmInfo)
                                {
                                    _alarmNotificationPanel.AddNewControl(eventMessage.Value as AlarmInfo);
                                }
                                break;
                            }
                            case "AlarmRemoved":
                            {
                                if (eventMessage.Value is string)
                                {
                                    _alarmNotificationPanel.RemoveAlarmControl(eventMessage.Value as string);
                                }
                                break;
                            }
                        }
                    }
                }
            }
        }
    }
    
    #endregion
}
