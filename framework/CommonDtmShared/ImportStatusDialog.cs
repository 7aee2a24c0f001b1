using System;
using System.Linq;
using System.Windows.Forms;
using GUILibraryInterfaces.DialogBox;

namespace CommonDtmShared
{
    /// <summary>
    /// The dialog box "ImportStatusDialog" that the import shows while it transfers a package to
    /// the device: it shows the Status of the ImportStatusData it is given (a user data) and
    /// closes by itself once ImportCompleted is set.
    /// </summary>
    public class ImportStatusDialog : PSDialogBoxGeneric
    {
        private readonly Label status = new Label { Name = "status", Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleCenter };
        private readonly Timer timer = new Timer { Interval = 100 };
        private ImportStatusData statusData;

        public ImportStatusDialog()
        {
            Name = "ImportStatusDialog";
            Width = 360;
            Height = 90;
            Controls.Add(status);
            timer.Tick += (sender, e) => ShowStatus();
        }

        public override void SetUserData(params object[] userData)
        {
            base.SetUserData(userData);
            statusData = userData?.OfType<ImportStatusData>().FirstOrDefault();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            timer.Start();
        }

        private void ShowStatus()
        {
            status.Text = statusData?.Status;
            if (statusData == null || statusData.ImportCompleted)
            {
                timer.Stop();
                CloseDialogBox();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                timer.Dispose();
            base.Dispose(disposing);
        }
    }
}
