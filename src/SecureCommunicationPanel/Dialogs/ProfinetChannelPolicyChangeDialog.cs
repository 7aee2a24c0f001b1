/*
 * Shows a Profinet channel policy dialog and reports the user's choice through slot 0 of the
 * Result array. SetUserData picks one of two layouts. With exactly one argument it shows an
 * informational message whose OK button visibility comes from that argument. Otherwise it shows an
 * enable warning with Continue and Cancel. Only Continue writes SetValueAndClose; OK, Cancel, the
 * title close button and Escape all write Cancel before CloseDialogBox.
 */
using GUILibraryInterfaces.DialogBox;
using System;
using System.Windows.Forms;

namespace SecureCommunicationPanel.Dialogs
{
    public partial class ProfinetChannelPolicyChangeDialog : PSDialogBoxGeneric
    {
        public ProfinetChannelPolicyChangeDialog()
        {
            InitializeComponent();
        }

        public override GUILibraryInterfaces.UIPresenter.HMIPresenter CreateHMIPresenter(string id)
        {
            // The presenter is created on the first call and cached; later calls return it
            // unchanged whatever id they pass.
            return hmiPresenter ?? (hmiPresenter = new CALPasswordChangeConfirmationHMIPresenter(id, this));
        }

        /// <summary>
        /// Result starts as Cancel so that closing without a button press reads as a cancel. The
        /// close button shows only in the IsPS3FDT context; a null or non-boolean value from
        /// GetInfo counts as false.
        /// </summary>
        public override void BuildLayout(string context)
        {
            base.BuildLayout(context);
            ((object[])this.Result)[0] = DialogBoxResult.Cancel;
            bool isFdt = hmiPresenter.GetInfo("IsPS3FDT") as bool? ?? false;
            btnClose.Visible = isFdt;
        }

        public override void SetUserData(params object[] userData)
        {
            if (userData != null && userData.Length == 1)
            {
                this.lblProfinetConnectionTitle.Text = Properties.Resources.ProfinetChannelPolicyOn_Dialog_Title;
                // The unboxing cast needs a bool: a null element throws NullReferenceException and
                // any other type throws InvalidCastException.
                this.btnOk.Visible = (bool)userData[0];
                this.btnContinue.Visible = false;
                this.btnCancel.Visible = false;
                this.rtbProfinetConnectionMsg.Text = Properties.Resources.ConnectionOverProfinetMsg;
            }
            else
            {
                // A null array, zero arguments or two or more arguments all land here and show the
                // enable-warning layout.
                this.lblProfinetConnectionTitle.Text = Properties.Resources.ProfinetDiableToEnable_Dialog_Title;
                this.btnOk.Visible = false;
                this.btnContinue.Visible = true;
                this.btnCancel.Visible = true;
                this.rtbProfinetConnectionMsg.Text = Properties.Resources.ProfinetChannelPolicyEnableWarningMsg;
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            ((object[])this.Result)[0] = DialogBoxResult.Cancel;
            this.CloseDialogBox();
        }

        private void btnContinue_Click(object sender, EventArgs e)
        {
            ((object[])this.Result)[0] = DialogBoxResult.SetValueAndClose;
            this.CloseDialogBox();
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            ((object[])this.Result)[0] = DialogBoxResult.Cancel;
            this.CloseDialogBox();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            ((object[])this.Result)[0] = DialogBoxResult.Cancel;
            this.CloseDialogBox();
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            bool rv = false;
            // 0x0100 and 0x0104 are the Win32 WM_KEYDOWN and WM_SYSKEYDOWN messages, so Escape
            // cancels whether or not Alt is held.
            if ((msg.Msg == 0x0100) ||
                (msg.Msg == 0x0104))
            {
                if (keyData == Keys.Escape)
                {
                    ((object[])this.Result)[0] = DialogBoxResult.Cancel;
                    this.CloseDialogBox();
                }
            }
            return rv;
        }
    }
}
