using System;
using System.Windows.Forms;
using DeviceView.ControlPanel.BaseZone;
using DeviceView.ControlPanel.Properties;
using GUILibraryInterfaces.UIPresenter;

namespace DeviceView.ControlPanel.ATVZones
{
    /// <summary>
    /// Zone where the user runs and stops the motor, the panel of 075's ATVRunZoneBusinessPresenter:
    /// the Run and Stop buttons, enabled as the presenter tells, the one matching the running
    /// state shown pressed. The zone starts disabled and is enabled while the drive is connected.
    /// </summary>
    public class ATVRunZone : ZoneBase
    {
        private const string COMMAND_RUN = "COMMAND_RUN";
        private const string COMMAND_STOP = "COMMAND_STOP";
        private const string IS_IN_FAULT = "IS_IN_FAULT";

        private readonly Button btnRun = new Button { Name = "btnRun", Text = Resources.Label_Run, Left = 10, Top = 10, Width = 110, Height = 30 };
        private readonly Button btnStop = new Button { Name = "btnStop", Text = Resources.Label_Stop, Left = 130, Top = 10, Width = 110, Height = 30 };

        public ATVRunZone()
        {
            Name = "ATVRunZone";
            Height = 50;
            btnRun.Click += (sender, e) => zoneBasePresenter.SendSetInfoRequest(COMMAND_RUN, true);
            btnStop.Click += (sender, e) => zoneBasePresenter.SendSetInfoRequest(COMMAND_STOP, true);
            Controls.Add(btnRun);
            Controls.Add(btnStop);
            EnabledZone(false);
        }

        public override HMIPresenter CreateHMIPresenter(string id)
        {
            return zoneBasePresenter ?? (zoneBasePresenter = new ATVZonePresenter(id, this, OnEventInfo));
        }

        /// <summary>Shows the motor stopped; Run is offered while the drive is in no fault (the presenter's IS_IN_FAULT answers true then).</summary>
        public override void Initialize()
        {
            SetRunning(false);
            SetEnable(btnRun, new[] { true, zoneBasePresenter.SendGetInfoRequest(IS_IN_FAULT) ?? false });
            btnStop.Enabled = false;
        }

        /// <summary>The events of 075's ATVRunZoneBusinessPresenter.</summary>
        private void OnEventInfo(string infoId, object value)
        {
            switch (infoId)
            {
                case "INITIALIZE":
                    SetRunning(false);
                    break;
                case "ZONE_BUTTON_PRESSED_STATE":
                    SetRunning((bool)value);
                    break;
                case "RUN_ENABLE":
                    SetEnable(btnRun, (object[])value);
                    break;
                case "STOP_ENABLE":
                    SetEnable(btnStop, (object[])value);
                    break;
                case "ENABLED_ZONE":
                    EnabledZone((bool)value);
                    break;
                case "ALLOWED_ZONE":
                    AllowedZone((bool)value);
                    break;
            }
        }

        private void SetRunning(bool running)
        {
            ButtonClickedState(btnRun, running);
            ButtonClickedState(btnStop, !running);
        }

        /// <summary>The values are [enabled, not in fault]: the button is enabled when both hold.</summary>
        private static void SetEnable(Button button, object[] values)
        {
            button.Enabled = Convert.ToBoolean(values[0]) && Convert.ToBoolean(values[1]);
        }
    }
}
