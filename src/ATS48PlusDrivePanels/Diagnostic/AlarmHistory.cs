/*
 * Shows a drive's alarm history as one notification control per distinct alarm id, or a grey "no
 * alarms" label when there are none. During panel initialization it asks the AlarmHistoryPresenter
 * to initialize, shows the empty label, and starts a 50 ms timer. The timer's first tick turns on
 * the progress indicator and wait cursor and requests the history upload. The presenter then calls
 * AddNewControl, from the upload's async response or from an alarm event, which rebuilds the list
 * and ends the progress state.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GUILibraryInterfaces.Common.PropertyModel;
using GUILibraryInterfaces.UIPresenter;
using DiagnosticPanel.Panels;
using DiagnosticCommon;

namespace ATS48PlusDrivePanels.Diagnostic
{
    // class which displays the alarm history
    public class AlarmHistory : BaseNotificationPanel
    {
        /// <summary>
        /// True while the no-alarms label is in the panel; AddNoAlarmsNotification checks it so the
        /// label is not added twice.
        /// </summary>
        private bool _isNoAlarmsShown;
        /// <summary>
        /// Ids already turned into controls during the current AddNewControl call; it is cleared at
        /// the start of each rebuild and used to drop repeated ids.
        /// </summary>
        private List<string> _alarmList;
        private Timer _timer;
        private IContainer components;

        public AlarmHistory()
        {
            InitializeComponent();
            // Double buffering, with all painting done in WM_PAINT, reduces flicker while the list
            // of controls is rebuilt.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
        }

        public override HMIPresenter CreateHMIPresenter(string id)
        {
            AlarmHistoryPresenter alarmHistoryPresenter = new AlarmHistoryPresenter(id, this);
            // Stored so that GetHMIPresenter and the AlarmHistoryPresenter casts in OnTimerTick
            // and ConstructPanelData reach this same instance.
            SketchViewPresenter = alarmHistoryPresenter;
            return alarmHistoryPresenter;
        }

        public override HMIPresenter GetHMIPresenter(string id)
        {
            return SketchViewPresenter;
        }

        protected override void InitializePanel()
        {
            base.InitializePanel();
            this.Header = Properties.Resource.ALARM_HISTORY;
            this.Header2 = Properties.Resource.PARAMETER_DETAILS;
            this.TimeLabel = Properties.Resource.TimeLabelWarningHistory;
            this.NotificationAreaPadding = new Padding(5, 5, 5, 5);
            this.NotificationAreaPadding = new Padding(5, 5, 5, 5);
            this.SupportsParameterList = false;           

            _isNoAlarmsShown = false;

            ConstructPanelData();

            // One-shot timer: the upload request is sent from the first tick on the UI thread
            // rather than inside InitializePanel, and Unload stops the timer if it has not fired
            // yet.
            _timer = new Timer();
            _timer.Interval = 50;
            _timer.Tick += new EventHandler(OnTimerTick);
            _timer.Enabled = true;
        }

        public override void Unload()
        {
            if (_timer != null)
            {
                _timer.Enabled = false;
            }
            base.Unload();
        }

        public void AddNewControl(List<AlarmInfo> newAlarmInfo)
        {
            // Callers may be on another thread; BeginInvoke re-runs this method on the UI thread
            // and returns without waiting.
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(delegate
                {
                    AddNewControl(newAlarmInfo);
                }));
                return;
            }

            Cursor = Cursors.Default;

            // The old controls, including any no-alarms label, are removed before either branch
            // adds new ones.
            ClearControls();

            SuspendLayout();

            List<INotificationControl> controls = new List<INotificationControl>();

            if (newAlarmInfo != null && newAlarmInfo.Count > 0)
            {
                if (_alarmList == null)
                {
                    _alarmList = new List<string>();
                }

                _alarmList.Clear();

                foreach (AlarmInfo alarmInfo in newAlarmInfo)
                {
                    // Null entries and repeated ids are skipped; for ids A, B, A only two controls
                    // are created, for A and B, in input order.
                    if (alarmInfo != null && !_alarmList.Contains(alarmInfo.Id))
                    {
                        CurrentAlarmControl alarmControl = new CurrentAlarmControl();
                        alarmControl.UpdateControl(alarmInfo.Id, alarmInfo.Code, alarmInfo.LongLabel, alarmInfo.Date, alarmInfo.TimeStamp);

                        controls.Add(alarmControl);
                        _alarmList.Add(alarmInfo.Id);
                    }
                }

                AddControls(controls);
            }
            else
            {
                // The flag is reset because ClearControls has just removed the label, so it must
                // be added again; a null or empty list ends up here.
                _isNoAlarmsShown = false;
                AddNoAlarmsNotification();
            }            

            ResumeLayout();

            // Ends the progress state started in OnTimerTick.
            ShowProgress(false);
        }

        private void OnTimerTick(object sender, EventArgs e)
        {
            // The guard lets the body run once; disabling the timer before the request keeps a
            // later tick from sending a second upload.
            if (_timer.Enabled)
            {
                ShowProgress(true);
                Cursor = Cursors.WaitCursor;
                _timer.Enabled = false;
                ((AlarmHistoryPresenter)SketchViewPresenter).UpdateAlarmHistory();
            }
        }

        private void ConstructPanelData()
        {
            ((AlarmHistoryPresenter)SketchViewPresenter).Initialize();
            AddNoAlarmsNotification();
        }

        private void AddNoAlarmsNotification()
        {
            if (!_isNoAlarmsShown)
            {
                LabelUserControl noAlarmsLabel = new LabelUserControl();
                noAlarmsLabel.Id = "NoAlarms";
                noAlarmsLabel.LabelText = Properties.Resource.NO_ALARMS_DISPLAY_VALUE;
                Font labelFont = new Font("Arial", 14.0f, FontStyle.Bold, GraphicsUnit.Point, 0);
                noAlarmsLabel.LabelFont = labelFont;
                noAlarmsLabel.LabelForeColor = Color.FromArgb(159, 160, 164);

                AddControl(noAlarmsLabel);

                _isNoAlarmsShown = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // AlarmHistory
            // 
            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.Name = "AlarmHistory";
            this.PSBackColor.AttributeName = "";
            this.PSBackColor.AttributeType = "";
            this.PSBackColor.Operation = default(OperationValue);
            this.PSVisible.AttributeName = "";
            this.PSVisible.AttributeType = "";
            this.PSVisible.Operation = default(OperationValue);
            this.PSWidgetIdentifer.AttributeName = "";
            this.PSWidgetIdentifer.AttributeType = "";
            this.PSWidgetIdentifer.Operation = default(OperationValue);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
