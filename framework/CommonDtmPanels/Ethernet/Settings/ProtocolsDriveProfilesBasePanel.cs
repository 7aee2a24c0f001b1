using System;
using System.Collections;
using System.Globalization;
using System.Windows.Forms;
using GUILibraryInterfaces.UIPresenter;
using HMIDeviceLibrary.SketchView;

namespace CommonDtmPanels.Ethernet.Settings
{
    /// <summary>
    /// The protocols and drive profiles page: the communication hold-up time (edited within the
    /// range SetRangeForHoldUpTime gives), the fallback mode, and the drive's Ethernet profile,
    /// chosen among those the business presenter offers ("EthernetProfiles"); a choice is asked
    /// of the business presenter as an action named after the profile.
    /// </summary>
    public class ProtocolsDriveProfilesBasePanel : SketchViewBase
    {
        protected Label label1 = new Label { AutoSize = true, Text = "Protocols and drive profiles" };
        protected ProtocolsDriveProfilesHMIPresenter _protocolDriveProfileHMIPresenter;
        private readonly NumericUpDown holdupTime = new NumericUpDown { DecimalPlaces = 1, Maximum = decimal.MaxValue };
        private readonly Label fallbackMode = new Label { AutoSize = true };
        private readonly ComboBox profiles = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        private bool loading;

        public ProtocolsDriveProfilesBasePanel()
        {
            var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoSize = true };
            layout.Controls.Add(label1);
            layout.SetColumnSpan(label1, 2);
            layout.Controls.AddRange(new Control[]
            {
                new Label { AutoSize = true, Text = "Hold-up time" }, holdupTime,
                new Label { AutoSize = true, Text = "Fallback mode" }, fallbackMode,
                new Label { AutoSize = true, Text = "Profile" }, profiles
            });
            Controls.Add(layout);
            holdupTime.ValueChanged += (sender, e) => Set("HoldupTime", holdupTime.Value.ToString(CultureInfo.InvariantCulture));
            profiles.SelectedIndexChanged += ProfileChosen;
        }

        public override HMIPresenter CreateHMIPresenter(string id)
        {
            panelId = id;
            if (_protocolDriveProfileHMIPresenter == null)
                SketchViewPresenter = _protocolDriveProfileHMIPresenter = new ProtocolsDriveProfilesHMIPresenter(id, this);
            return _protocolDriveProfileHMIPresenter;
        }

        public override HMIPresenter GetHMIPresenter(string id)
        {
            return _protocolDriveProfileHMIPresenter;
        }

        public override void BuildLayout(string context)
        {
            base.BuildLayout(context);
            loading = true;
            fallbackMode.Text = _protocolDriveProfileHMIPresenter.SendGetInfoRequest("FallbackMode") as string;
            profiles.Items.Clear();
            if (_protocolDriveProfileHMIPresenter.SendGetInfoRequest("EthernetProfiles") is IEnumerable offered)
            {
                foreach (object profile in offered)
                    profiles.Items.Add(profile);
            }
            profiles.SelectedItem = _protocolDriveProfileHMIPresenter.SendGetInfoRequest("EthernetProfile") as string;
            loading = false;
        }

        /// <summary>Bounds the hold-up time to the drive's range; its value is then the drive's.</summary>
        protected void SetRangeForHoldUpTime(decimal minimum, decimal maximum)
        {
            loading = true;
            holdupTime.Minimum = minimum;
            holdupTime.Maximum = Math.Max(minimum, maximum);
            decimal value;
            if (decimal.TryParse((_protocolDriveProfileHMIPresenter?.SendGetInfoRequest("HoldupTime") as string)?.Split(' ')[0], NumberStyles.Number, CultureInfo.InvariantCulture, out value))
                holdupTime.Value = Math.Min(holdupTime.Maximum, Math.Max(holdupTime.Minimum, value));
            loading = false;
        }

        private void Set(string infoId, object value)
        {
            if (!loading)
                _protocolDriveProfileHMIPresenter?.SetInfo(infoId, value);
        }

        private void ProfileChosen(object sender, EventArgs e)
        {
            if (loading || profiles.SelectedItem == null)
                return;
            if (!(_protocolDriveProfileHMIPresenter.PerformAction(profiles.SelectedItem.ToString(), null) is bool taken && taken))
            {
                loading = true;
                profiles.SelectedItem = _protocolDriveProfileHMIPresenter.SendGetInfoRequest("EthernetProfile") as string;
                loading = false;
            }
        }
    }
}
