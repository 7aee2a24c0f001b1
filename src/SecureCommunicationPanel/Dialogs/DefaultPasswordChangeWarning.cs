/*
 * Warns that a password should be changed and records the choice in slot 0 of Result: Change
 * password gives Yes, while Do it later, the title-bar close button and Escape give No.
 * BuildLayout presets No and shows the close button only when the host reports IsPS3FDT as true.
 * SetUserData either takes the title and message directly from the caller or builds the message
 * from the logged-in user name and bolds that name. Both methods query the presenter made in
 * CreateHMIPresenter, so that must run first.
 */
using GUILibraryInterfaces.DialogBox;
using GUILibraryInterfaces.UIPresenter;
using SecureCommunicationPanel;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SecureCommunicationPanel.Dialogs
{
    public partial class DefaultPasswordChangeWarning : PSDialogBoxGeneric
    {
        public DefaultPasswordChangeWarning()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set only by CreateHMIPresenter; BuildLayout and SetUserData dereference it without a
        /// null check.
        /// </summary>
        private DefaultPasswordChangeWarningHMIPresenter _hmiPresenter;

        public override HMIPresenter CreateHMIPresenter(string id)
        {
            // A new presenter replaces the previous one on every call.
            _hmiPresenter = new DefaultPasswordChangeWarningHMIPresenter(id, this);
            return _hmiPresenter;
        }

        public override void BuildLayout(string context)
        {
            base.BuildLayout(context);
            ((object[])this.Result)[0] = DialogBoxResult.No;

            // A null or non-boolean value from the host is treated as false.
            bool isPs3FDT = _hmiPresenter.SendGetInfoRequest("IsPS3FDT") as bool? ?? false;
            btnClose.Visible = isPs3FDT;
        }

        /// <summary>
        /// userId must occur in the message, since IndexOf returns -1 otherwise and Select rejects
        /// a negative start. Only the first occurrence is bolded: with userId "ADMIN" found at
        /// index 10, characters 10 to 14 become bold.
        /// </summary>
        private void SetPasswordMsgAndFormat(string tempChangePasswordMsg, string userId)
        {
            rtbPasswordChangeMsg.Text = tempChangePasswordMsg;

            rtbPasswordChangeMsg.Select(tempChangePasswordMsg.IndexOf(userId), userId.Length);

            rtbPasswordChangeMsg.SelectionFont =
                new Font(rtbPasswordChangeMsg.Font.FontFamily, rtbPasswordChangeMsg.Font.Size, FontStyle.Bold);
        }

        public override void SetUserData(params object[] userData)
        {
            // Two or more items supply the title and message as plain text with no bolding; any
            // extra items are ignored.
            if (userData != null && userData.Length > 1)
            {
                lblPasswordChangeTitle.Text = userData[0].ToString();
                rtbPasswordChangeMsg.Text = userData[1].ToString();
            }
            else
            {
                var credentialInfo =
                    _hmiPresenter.SendGetInfoRequest("GetLoginCredentialInfo") as
                        GUILibraryInterfaces.Common.CredentialInformation;
                // A null credential or an empty user name falls back to "ADMIN", so the message
                // always names an account.
                var userId = (credentialInfo != null) && (!string.IsNullOrEmpty(credentialInfo.UserName))
                                  ? credentialInfo.UserName
                                  : "ADMIN";
                // The user name fills the resource's first format placeholder, which is what lets
                // SetPasswordMsgAndFormat find it again.
                var tempChangePasswordMsg = string.Format(Properties.Resources.ChangePasswordMsg, userId);
                SetPasswordMsgAndFormat(tempChangePasswordMsg, userId);
            }
        }

        private void btnDoItLater_Click(object sender, EventArgs e)
        {
            ((object[])this.Result)[0] = DialogBoxResult.No;
            this.CloseDialogBox();
        }

        private void btnChangePassword_Click(object sender, EventArgs e)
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
                    // Escape counts as Do it later and gives No.
                    case Keys.Escape:
                        ((object[])this.Result)[0] = DialogBoxResult.No;
                        this.CloseDialogBox();
                        break;
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
    }
}
