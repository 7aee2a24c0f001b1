/*
 * Shows a safety warning with Continue and Cancel, using caller-supplied text or a resource
 * default when none was given. Both buttons share one click handler. It maps the DialogResult set
 * on each button to the dialog result: OK becomes SetValueAndClose and anything else Cancel,
 * stored as an int in Result slot 0.
 */
using GUILibraryInterfaces.DialogBox;
using GUILibraryInterfaces.UIPresenter;
using System;
using System.Windows.Forms;

namespace SecureCommunicationPanel.Dialogs.SafetyPopup
{
    public partial class PasswordAccessMgmtSafetyScreenDialog : PSDialogBoxGeneric
    {
        public PasswordAccessMgmtSafetyScreenDialog()
        {
            InitializeComponent();
            InitializeSafetyControl();
        }

        public override void SetUserData(params object[] userData)
        {
            base.SetUserData(userData);
            if (userData.Length <= 0)
            {
                return;
            }
            // A null first element throws here; an empty string leaves the current text so
            // BuildLayout can fill in the default.
            string userText = userData[0].ToString();
            if (!string.IsNullOrEmpty(userText))
            {
                rtBoxWarningMsg.Text = userText;
            }
        }

        public override void BuildLayout(string context)
        {
            base.BuildLayout(context);
            if (string.IsNullOrEmpty(rtBoxWarningMsg.Text))
            {
                this.rtBoxWarningMsg.Text = Properties.Resources.PwdAccessManagementWarningMsg;
            }
        }

        private void InitializeSafetyControl()
        {
            btnContinue.Click += OnButtonClicked;
            btnCancel.Click += OnButtonClicked;
        }

        protected virtual void OnButtonClicked(object sender, EventArgs eventArguments)
        {
            var resultValue = (((Button)sender).DialogResult == System.Windows.Forms.DialogResult.OK) ? DialogBoxResult.SetValueAndClose : DialogBoxResult.Cancel;
            ((object[])this.Result)[0] = (int)resultValue;
            CloseDialogBox();
        }
    }
}
