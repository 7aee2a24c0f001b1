using System;
using System.Windows.Forms;
using DeviceView.ControlPanel.BaseZone;
using GUILibraryInterfaces.UIPresenter;

namespace DeviceView.ControlPanel.ATVZones
{
    /// <summary>
    /// Zone showing the drive's current state, the panel of 075's ATVStateZoneBusinessPresenter:
    /// one label, set from each UPDATE_STATUS event.
    /// </summary>
    public class ATVStateZone : ZoneBase
    {
        private const string UPDATE_STATUS = "UPDATE_STATUS";

        private readonly Label lblStatus = new Label { Name = "lblStatus", Left = 10, Top = 10, Width = 230, Height = 20 };

        public ATVStateZone()
        {
            Name = "ATVStateZone";
            Height = 40;
            Controls.Add(lblStatus);
        }

        public override HMIPresenter CreateHMIPresenter(string id)
        {
            return zoneBasePresenter ?? (zoneBasePresenter = new ATVZonePresenter(id, this, OnEventInfo));
        }

        /// <summary>Asks the presenter for the status; it shows what it answers, if anything.</summary>
        public override void Initialize()
        {
            SetStatus(zoneBasePresenter.SendGetInfoRequest(UPDATE_STATUS));
        }

        /// <summary>UPDATE_STATUS carries { status label }.</summary>
        private void OnEventInfo(string infoId, object value)
        {
            if (infoId == UPDATE_STATUS)
                SetStatus(((object[])value)[0]);
        }

        private void SetStatus(object status)
        {
            if (status != null)
                lblStatus.Text = Convert.ToString(status);
        }
    }
}
