/*
 * Confirms a completed password change with a fixed message and reports Yes however it is
 * dismissed: OK, the title-bar close button (bound to the same handler) and Escape all store Yes
 * in slot 0 of Result before closing. BuildLayout sets the text and asks the lazily created
 * presenter whether the close button is shown.
 */
using GUILibraryInterfaces.DialogBox;
using GUILibraryInterfaces.UIPresenter;
using SecureCommunicationPanel;
using System;
using System.Windows.Forms;

namespace SecureCommunicationPanel.Dialogs
{
    public partial class CALPasswordChangeConfirmation : PSDialogBoxGeneric
    {
        public CALPasswordChangeConfirmation()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Creates the presenter on the first call only and returns the stored one afterwards.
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
            // The message comes from a resource rather than from user data, so it is the same on
            // every showing.
            lblPasswordChangeMsg.Text = Properties.Resources.PasswordUpdatedMsg;

            var presenter = hmiPresenter as CALPasswordChangeConfirmationHMIPresenter;

            // A null answer, or no presenter of this type, keeps the designer visibility;
            // otherwise the value must be a boxed bool.
            object isPS3FDT = presenter?.SendGetInfoRequest("IsPS3FDT");
            if (isPS3FDT != null)
            {
                btnClose.Visible = (bool)isPS3FDT;
            }
        }

        /// <summary>
        /// Handles the Click event of the btnOk control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void btnOk_Click(object sender, EventArgs e)
        {
            ((object[])this.Result)[0] = DialogBoxResult.Yes;
            this.CloseDialogBox();
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (msg.Msg == WM_KEYDOWN || msg.Msg == WM_SYSKEYDOWN)
            {
                switch (keyData)
                {
                    // Escape closes with the same Yes result as OK, and the key still goes to the
                    // base handler.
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
