/*
 * Shows a one-message dialog whose text depends on the user data, and reports Yes however it is
 * dismissed: the OK button, the title-bar close button (wired to the same click handler) and
 * Escape all write Yes into slot 0 of Result and then close. The presenter is created once and
 * reused, and BuildLayout asks it whether the close button should be visible.
 */
using GUILibraryInterfaces.DialogBox;
using GUILibraryInterfaces.UIPresenter;
using SecureCommunicationPanel;
using System;
using System.Windows.Forms;

namespace SecureCommunicationPanel.Dialogs
{
    public partial class CALLoginCancelDialog : PSDialogBoxGeneric
    {
        public CALLoginCancelDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reuses the presenter held in the inherited field, so repeated calls return the same
        /// instance.
        /// </summary>
        public override HMIPresenter CreateHMIPresenter(string id)
        {
            if (hmiPresenter == null)
            {
                hmiPresenter = new CALPasswordChangeConfirmationHMIPresenter(id, this);
            }
            return hmiPresenter;
        }

        public override void BuildLayout(string context)
        {
            base.BuildLayout(context);

            var presenter = hmiPresenter as CALPasswordChangeConfirmationHMIPresenter;

            // The null-conditional gives null when there is no presenter of this type; a null
            // answer keeps the designer visibility, and any other value must be a boxed bool for
            // the cast.
            object isPS3FDT = presenter?.SendGetInfoRequest("IsPS3FDT");
            if (isPS3FDT != null)
            {
                btnClose.Visible = (bool)isPS3FDT;
            }
        }

        public override void SetUserData(params object[] userData)
        {
            // Exactly one item equal to the connection-error code shows the invalid-session text;
            // one item with any other value leaves the label unchanged; null or any other count
            // shows the authentication text.
            if (userData != null && userData.Length == 1)
            {
                if (userData[0].ToString().Equals("MODBUS_CODE_DRIVE_CONNECTION_ERROR"))
                {
                    lblPasswordChangeMsg.Text = Properties.Resources.InvalidSessionMessage;
                }
            }
            else
            {
                lblPasswordChangeMsg.Text = Properties.Resources.Message_Authentication;
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            ((object[])Result)[0] = DialogBoxResult.Yes;
            CloseDialogBox();
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (msg.Msg == WM_KEYDOWN || msg.Msg == WM_SYSKEYDOWN)
            {
                switch (keyData)
                {
                    // Escape acts like OK, and the key is still passed to the base handler
                    // afterwards.
                    case Keys.Escape:
                        ((object[])this.Result)[0] = DialogBoxResult.Yes;
                        this.CloseDialogBox();
                        break;

                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
    }
}
