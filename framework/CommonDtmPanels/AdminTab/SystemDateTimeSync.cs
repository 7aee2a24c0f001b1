using System;
using System.Windows.Forms;
using GUILibraryInterfaces.UIPresenter;
using HMIDeviceLibrary.SketchView;

namespace CommonDtmPanels.AdminTab
{
    /// <summary>
    /// The system date and time page of the admin tab: the date and time to give the drive, the
    /// PC's by default, never before the earliest date the drive keeps (SetMinimumDate); the
    /// synchronization is asked of the business presenter (PerformAction "SynchronizeDateTime",
    /// argument: the DateTime).
    /// </summary>
    public class SystemDateTimeSync : SketchViewBase
    {
        private readonly DateTimePicker dateTime = new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "yyyy-MM-dd HH:mm:ss" };
        private readonly Button synchronize = new Button { Text = "Synchronize", AutoSize = true };

        public SystemDateTimeSync()
        {
            var layout = new FlowLayoutPanel { Dock = DockStyle.Fill };
            layout.Controls.AddRange(new Control[] { dateTime, synchronize });
            Controls.Add(layout);
            synchronize.Click += (sender, e) => SketchViewPresenter?.PerformAction("SynchronizeDateTime", dateTime.Value);
        }

        public override HMIPresenter CreateHMIPresenter(string id)
        {
            panelId = id;
            return SketchViewPresenter ?? (SketchViewPresenter = new SketchViewBasePresenter(id, this));
        }

        public override HMIPresenter GetHMIPresenter(string id)
        {
            return SketchViewPresenter;
        }

        public override void BuildLayout(string context)
        {
            base.BuildLayout(context);
            dateTime.Value = DateTime.Now < dateTime.MinDate ? dateTime.MinDate : DateTime.Now;
        }

        /// <summary>The earliest date and time the page offers.</summary>
        protected void SetMinimumDate(DateTime minimum)
        {
            dateTime.MinDate = minimum;
        }
    }
}
