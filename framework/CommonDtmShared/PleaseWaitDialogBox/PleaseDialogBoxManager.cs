using System.Threading;
using System.Windows.Forms;
using RENLAVO.SysDev.Architecture;

namespace CommonDtmShared.PleaseWaitDialogBox
{
    /// <summary>
    /// Shows a "please wait" box while a device operation runs, on a thread of its own so the
    /// operation's thread goes on; CloseWaitDialogBox takes it down. The box is titled with the
    /// device's id.
    /// </summary>
    public class PleaseDialogBoxManager
    {
        private readonly DeviceBrick _device;
        private Form _waitForm;
        private Thread _uiThread;

        public PleaseDialogBoxManager(DeviceBrick device)
        {
            _device = device;
        }

        public void LaunchWaitDialogBox()
        {
            if (_uiThread != null)
            {
                return;
            }
            var shown = new ManualResetEvent(false);
            _uiThread = new Thread(() =>
            {
                _waitForm = new Form
                {
                    Text = _device?.DeviceId ?? string.Empty,
                    FormBorderStyle = FormBorderStyle.FixedDialog,
                    ControlBox = false,
                    StartPosition = FormStartPosition.CenterScreen,
                    Width = 260,
                    Height = 100,
                    TopMost = true,
                    UseWaitCursor = true
                };
                _waitForm.Controls.Add(new Label { Text = "Please wait...", Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleCenter });
                _waitForm.Shown += (sender, args) => shown.Set();
                Application.Run(_waitForm);
            });
            _uiThread.SetApartmentState(ApartmentState.STA);
            _uiThread.IsBackground = true;
            _uiThread.Start();
            shown.WaitOne(5000);
        }

        /// <summary>The box has no progress bar; the same as LaunchWaitDialogBox.</summary>
        public void ShowWaitDialogBoxWithoutProgressBar()
        {
            LaunchWaitDialogBox();
        }

        public void CloseWaitDialogBox()
        {
            Form form = _waitForm;
            if (form != null && form.IsHandleCreated)
            {
                form.BeginInvoke(new MethodInvoker(form.Close));
            }
            _uiThread?.Join(5000);
            _uiThread = null;
            _waitForm = null;
        }
    }
}
