/*
 * Runs a dialog where the user enters a current password (row can be hidden), a new password and a
 * confirmation, and sends them to the presenter. Each edit of the new password re-checks it
 * against policy regexes obtained from the presenter. That check colours each policy label and
 * records two flags, _isValidPassword and _invalidCharacterInPasswordString, which the button
 * logic reads later. The change button is enabled only when the fields agree and those flags allow
 * it. BuildLayout queries the presenter for close-button visibility, any earlier error and the
 * policy, so the presenter must exist before it runs.
 */
using GUILibraryInterfaces.Common;
using PropertyModel = GUILibraryInterfaces.Common.PropertyModel;
using GUILibraryInterfaces.DialogBox;
using GUILibraryInterfaces.UIPresenter;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace SecureCommunicationPanel.Dialogs
{
    public class ModifyCALPassword : PSDialogBoxGeneric
    {
        /// <summary>
        /// Key sent to the presenter on cancel; it is a request name, not text shown to the user.
        /// </summary>
        private const string ClearErrorMessage = "ClearErrorMessage";
        /// <summary>
        /// These three flags start true to match the masked text boxes set up in
        /// InitializeComponent; true means the field currently hides its characters.
        /// </summary>
        private bool _newPasswordEncrypted = true;
        private bool _confirmPasswordEncrypted = true;
        private bool _currentPasswordEncrypted = true;
        /// <summary>
        /// Set by the whitelist check on the new password; while true, CheckForTextBoxCondition
        /// neither enables the button nor reports a mismatch.
        /// </summary>
        private bool _invalidCharacterInPasswordString;
        /// <summary>
        /// Starts false and is recomputed only when the new password text changes, so edits to the
        /// other two fields reuse its last value.
        /// </summary>
        private bool _isValidPassword;
        /// <summary>
        /// Kept as a field, so a value built on an earlier click stays in place when the
        /// current-password box is empty on a later click.
        /// </summary>
        private SecureString _currentPassword;
        /// <summary>
        /// Both dictionaries share the same policy keys; a key may have a label but no regex, as
        /// the history rule does.
        /// </summary>
        private Dictionary<string, Label> _passwordPolicyLabelDictionary = new Dictionary<string, Label>();
        private Dictionary<string, Regex> _passwordRegexDictionary = new Dictionary<string, Regex>();
        /// <summary>
        /// Null means no character whitelist was supplied, and the whitelist check is skipped.
        /// </summary>
        private Regex _whiteListRegex;
        private IContainer components;
        private ErrorProvider errProvider;
        private PictureBox picBrandLogo;
        private Label lblTimePeriodCopyright;
        private Label lblCopyrightProtect;
        private PictureBox picNewPwdViewToggle;
        private Button btnChangePassword;
        private PictureBox picConfirmPwdViewToggle;
        private TextBox txtConfirmPassword;
        private Label lblWarningMessage;
        private Label lblConfirmPassword;
        private Label lblNewPassword;
        private TextBox txtNewPassword;
        private PictureBox picKey;
        private Label lblTitle;
        private Button btnClose;
        private PictureBox picCurrentPwdViewToggle;
        private Label lblCurrentPassword;
        private TextBox txtCurrentPassword;
        private Label lblAltivar;
        private Panel pnlTitle;
        private PictureBox pboxInfo;
        private Label lblUserInfo;
        private TableLayoutPanel tlpModifyCALPassword;
        private TableLayoutPanelAdv tablePasswordPolicyLabel;
        private Label lblPolicyHeading;

        public ModifyCALPassword()
        {
            InitializeComponent();
            // Needs the controls that InitializeComponent creates, so it must come after it.
            ResetErrorInformation();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            CancelDialog();
        }

        /// <summary>
        /// Flips one field between masked and shown. Starting from the default true, the click sets
        /// UseSystemPasswordChar to false, shows the crossed-eye image and leaves the flag false; a
        /// second click reverses all three.
        /// </summary>
        private void picNewPwdViewToggle_Click(object sender, EventArgs e)
        {
            (sender as Control)?.Focus();
            txtNewPassword.UseSystemPasswordChar = !_newPasswordEncrypted;
            picNewPwdViewToggle.Image = _newPasswordEncrypted ? Properties.Resources.SE_Eye_Crossed : Properties.Resources.SE_Eye_Opened;
            _newPasswordEncrypted = !_newPasswordEncrypted;
        }

        private void picConfirmPwdViewToggle_Click(object sender, EventArgs e)
        {
            (sender as Control)?.Focus();
            txtConfirmPassword.UseSystemPasswordChar = !_confirmPasswordEncrypted;
            picConfirmPwdViewToggle.Image = _confirmPasswordEncrypted ? Properties.Resources.SE_Eye_Crossed : Properties.Resources.SE_Eye_Opened;
            _confirmPasswordEncrypted = !_confirmPasswordEncrypted;
        }

        private void picCurrentPwdViewToggle_Click(object sender, EventArgs e)
        {
            (sender as Control)?.Focus();
            txtCurrentPassword.UseSystemPasswordChar = !_currentPasswordEncrypted;
            picCurrentPwdViewToggle.Image = _currentPasswordEncrypted ? Properties.Resources.SE_Eye_Crossed : Properties.Resources.SE_Eye_Opened;
            _currentPasswordEncrypted = !_currentPasswordEncrypted;
        }

        /// <summary>
        /// Wired to both TextChanged and Leave of the new-password box. It must run the regex check
        /// first, because the button logic reads the flags that check sets.
        /// </summary>
        private void NewPassword_TextChanged(object sender, EventArgs e)
        {
            CheckForRegexConditionForPasswordEntry();
            EnableDisablePasswordChangeButton();
        }

        private void OnTextFieldChangedForNewAndConfirmPassword(object sender, EventArgs e)
        {
            EnableDisablePasswordChangeButton();
        }

        /// <summary>
        /// With the current-password row visible, the new password must also differ from the
        /// current one. Both filled and different goes on to the match checks; both filled and
        /// equal shows an error. The last branch runs only when the new or current field is empty,
        /// so it always disables. With the row hidden, only the new/confirm match matters.
        /// </summary>
        private void EnableDisablePasswordChangeButton()
        {
            if (txtCurrentPassword.Visible)
            {
                if (!String.IsNullOrEmpty(txtNewPassword.Text) && !String.IsNullOrEmpty(txtCurrentPassword.Text) &&
                     !txtNewPassword.Text.Equals(txtCurrentPassword.Text))
                {
                    CheckForTextBoxCondition();
                }
                else if (!String.IsNullOrEmpty(txtNewPassword.Text) && !String.IsNullOrEmpty(txtCurrentPassword.Text) && txtCurrentPassword.Text.Equals(txtNewPassword.Text))
                {
                    SetError(Properties.Resources.NewPasswordValidation);
                }
                else if (String.IsNullOrEmpty(txtNewPassword.Text) || String.IsNullOrEmpty(txtCurrentPassword.Text) ||
                            String.IsNullOrEmpty(txtConfirmPassword.Text))
                {
                    btnChangePassword.Enabled = false;
                }
            }
            else
            {
                CheckForTextBoxCondition();
            }
        }

        /// <summary>
        /// Example: new "abc1" and confirm "abc" are both filled and differ, so the mismatch error
        /// is shown. If confirm is empty instead, the button is disabled and the trailing block
        /// clears the warning.
        /// </summary>
        private void CheckForTextBoxCondition()
        {
            if (!String.IsNullOrEmpty(txtNewPassword.Text)
                 && !String.IsNullOrEmpty(txtConfirmPassword.Text)
                 && txtNewPassword.Text.Equals(txtConfirmPassword.Text)
                 && !_invalidCharacterInPasswordString)
            {
                // The warning is cleared below even when _isValidPassword is false, so the button
                // stays disabled while the red policy labels remain.
                if (_isValidPassword)
                {
                    btnChangePassword.Enabled = true;
                }
                ResetErrorInformation();
            }
            else if (!String.IsNullOrEmpty(txtConfirmPassword.Text) && !txtNewPassword.Text.Equals(txtConfirmPassword.Text)
                && !_invalidCharacterInPasswordString)
            {
                SetError(Properties.Resources.PasswordDoesNotMatch);
            }
            else
            {
                btnChangePassword.Enabled = false;
            }

            // Clears the warning only when the confirmation is empty or matches; a standing
            // mismatch message is left in place.
            if (String.IsNullOrEmpty(txtConfirmPassword.Text) || (!String.IsNullOrEmpty(txtConfirmPassword.Text) && txtNewPassword.Text.Equals(txtConfirmPassword.Text)))
            {
                lblWarningMessage.Text = string.Empty;
                lblWarningMessage.AutoSize = true;
                errProvider.SetIconAlignment(lblWarningMessage, ErrorIconAlignment.MiddleLeft);
                errProvider.SetError(lblWarningMessage, string.Empty);
            }
        }

        /// <summary>
        /// Each password is copied character by character into a SecureString that is then made
        /// read-only. If the current-password box is empty, _currentPassword keeps whatever it held
        /// before (null on a first click).
        /// </summary>
        private void btnChangePassword_Click(object sender, EventArgs e)
        {
            if (ValidateDialog())
            {
                if (!string.IsNullOrEmpty(txtCurrentPassword.Text))
                {
                    _currentPassword = new SecureString();
                    Array.ForEach(txtCurrentPassword.Text.ToCharArray(), _currentPassword.AppendChar);
                    _currentPassword.MakeReadOnly();
                }
                SecureString _newPassword = new SecureString();
                Array.ForEach(txtNewPassword.Text.ToCharArray(), _newPassword.AppendChar);
                _newPassword.MakeReadOnly();
                GC.Collect();
                (hmiPresenter as ModifyCALPasswordHMIPresenter)?.SendSetInfoRequest("SetPasswordToLoginCredentials", new Object[]
                {
                    new CredentialInformation {Password = _currentPassword, NewPassword = _newPassword}
                });
                ((object[])Result)[0] = DialogBoxResult.OkButton;
                CloseDialogBox();
            }
        }

        /// <summary>
        /// Asks the presenter to drop its stored error, records Cancel as the result, and closes.
        /// It is reached from the close button and from Escape.
        /// </summary>
        private void CancelDialog()
        {
            (hmiPresenter as ModifyCALPasswordHMIPresenter)?.SendGetInfoRequest(ClearErrorMessage);
            ((object[])Result)[0] = DialogBoxResult.CancelButton;
            CloseDialogBox();
        }

        /// <summary>
        /// Only a bool in the first element is used; it shows or hides the label, text box and eye
        /// toggle of the current-password row together. Null, empty or non-bool input leaves the
        /// designer visibility.
        /// </summary>
        public override void SetUserData(params Object[] userData)
        {
            if (userData == null || userData.Length == 0)
                return;
            if (userData[0] is bool isCurPasswordVisble)
            {
                txtCurrentPassword.Visible = picCurrentPwdViewToggle.Visible = lblCurrentPassword.Visible = isCurPasswordVisble;
            }
        }

        public override void BuildLayout(string context)
        {
            base.BuildLayout(context);
            ((object[])Result)[0] = DialogBoxResult.CancelButton;
            ShowHideTitleAndCloseBar();
            // Must run before AddingPolicyLabelsToPanel, which reads the dictionaries this fills.
            // If the presenter gives no policy, the dictionaries stay empty.
            PopulatePasswordPolicyAndLabelsDictionary();
            // Shows any error the presenter still holds from an earlier change attempt before the
            // user types.
            CheckIfPasswordIsAlreadyValidated();
            AddingPolicyLabelsToPanel();
        }

        /// <summary>
        /// The three password boxes are emptied and disposed before the base teardown runs.
        /// </summary>
        public override void DestroyLayout()
        {
            txtConfirmPassword.Clear();
            txtConfirmPassword.Dispose();
            txtCurrentPassword.Clear();
            txtCurrentPassword.Dispose();
            txtNewPassword.Clear();
            txtNewPassword.Dispose();
            base.DestroyLayout();
        }

        /// <summary>
        /// Maps three presenter error codes to localized warnings. Any other non-empty code only
        /// sets the icon alignment and leaves the warning text unchanged.
        /// </summary>
        private void CheckIfPasswordIsAlreadyValidated()
        {
            if ((hmiPresenter as ModifyCALPasswordHMIPresenter)?.SendGetInfoRequest("GetErrorMessage") is string errorMessage && !string.IsNullOrEmpty(errorMessage))
            {
                if (errorMessage.Equals("MODBUS_CODE_SECURITY_PASSWORD_VERIFICATION_FAILED"))
                {
                    lblWarningMessage.Text = Properties.Resources.InvalidCurrentPassword;
                    errProvider.SetError(lblWarningMessage, Properties.Resources.InvalidCurrentPassword);
                }
                else if (errorMessage.Equals("MODBUS_CODE_SECURITY_PASSWORD_ERROR"))
                {
                    lblWarningMessage.Text = Properties.Resources.PasswordDoesNotComply;
                    errProvider.SetError(lblWarningMessage, Properties.Resources.PasswordDoesNotComply);
                }
                else if (errorMessage.Equals("MODBUS_CODE_DRIVE_CONNECTION_ERROR"))
                {
                    lblWarningMessage.Text = Properties.Resources.InvalidSessionMessage;
                    errProvider.SetError(lblWarningMessage, Properties.Resources.InvalidSessionMessage);
                }
                errProvider.SetIconAlignment(lblWarningMessage, ErrorIconAlignment.MiddleLeft);
            }
        }

        private void ShowBrandLogo()
        {
            if ((hmiPresenter as ModifyCALPasswordHMIPresenter)?.SendGetInfoRequest("GetBrandLogo") is string sPathBrandLogo && !string.IsNullOrEmpty(sPathBrandLogo) && File.Exists(sPathBrandLogo))
            {
                picBrandLogo.Image = Image.FromFile(sPathBrandLogo);
            }
        }

        /// <summary>
        /// The close button's visibility follows the presenter's answer only when it is a bool;
        /// otherwise the designer setting stays.
        /// </summary>
        private void ShowHideTitleAndCloseBar()
        {
            if ((hmiPresenter as ModifyCALPasswordHMIPresenter)?.SendGetInfoRequest("IsPS3FDT") is bool isPS3Mode)
            {
                btnClose.Visible = isPS3Mode;
            }
        }

        public override HMIPresenter CreateHMIPresenter(string id)
        {
            // Created once and reused; later calls return the existing presenter whatever id they
            // pass.
            return hmiPresenter ?? (hmiPresenter = new ModifyCALPasswordHMIPresenter(id, this));
        }

        /// <summary>
        /// Return triggers the change path only when every needed field is filled and the button is
        /// already enabled. Escape cancels. In both cases the key still goes on to the base
        /// handler.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (msg.Msg == 0x100 || msg.Msg == 0x104)
            {
                // ValidateAllMandatoryFields runs before the Enabled test, so Return with an empty
                // field shows the empty-fields warning and disables the button.
                if (keyData == Keys.Return && ValidateAllMandatoryFields() && btnChangePassword.Enabled)
                    btnChangePassword_Click(null, EventArgs.Empty);
                if (keyData == Keys.Escape)
                    CancelDialog();
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        private bool ValidateAllMandatoryFields()
        {
            // The current password counts as mandatory only while its box is visible. For example,
            // if the box is hidden and the new and confirm fields are both filled, the result is
            // true.
            bool noEmptyMandatoryFields = (!txtCurrentPassword.Visible || !string.IsNullOrEmpty(txtCurrentPassword.Text)) && !string.IsNullOrEmpty(txtNewPassword.Text)
                   && !string.IsNullOrEmpty(txtConfirmPassword.Text);
            if (!noEmptyMandatoryFields)
            {
                SetError(Properties.Resources.EmptyMandatoryFields);
            }
            return noEmptyMandatoryFields;
        }


        /// <summary>
        /// Every error path goes through here, so showing any error also disables the change
        /// button.
        /// </summary>
        private void SetError(string errorMessage)
        {
            lblWarningMessage.Text = errorMessage;
            lblWarningMessage.AutoSize = true;
            errProvider.SetIconAlignment(lblWarningMessage, ErrorIconAlignment.MiddleLeft);
            errProvider.SetError(lblWarningMessage, errorMessage);
            btnChangePassword.Enabled = false;
        }

        /// <summary>
        /// Clears the text and every error-provider icon but never re-enables the button; enabling
        /// happens only in CheckForTextBoxCondition.
        /// </summary>
        private void ResetErrorInformation()
        {
            lblWarningMessage.Text = string.Empty;
            errProvider.Clear();
        }

        /// <summary>
        /// Starts by assuming the password is valid. Each label with a matching regex turns green;
        /// any failure turns its label red and clears the flag. Labels with no regex, such as
        /// history, keep their colour.
        /// </summary>
        private void CheckForRegexConditionForPasswordEntry()
        {
            if (!String.IsNullOrEmpty(txtNewPassword.Text))
            {
                _isValidPassword = true;
                foreach (KeyValuePair<string, Label> labelDictionary in _passwordPolicyLabelDictionary)
                {
                    if (_passwordRegexDictionary.TryGetValue(labelDictionary.Key, out var regexValue))
                    {
                        if (regexValue.IsMatch(txtNewPassword.Text))
                        {
                            labelDictionary.Value.ForeColor = Color.FromArgb(61, 205, 88);
                        }
                        else
                        {
                            SetError(Properties.Resources.PasswordDoesNotComply);
                            labelDictionary.Value.ForeColor = Color.Red;
                            _isValidPassword = false;
                        }
                    }
                }

                // When the whitelist passes, ResetErrorInformation also clears a compliance
                // warning set in the loop above; the label colours still show which rules failed.
                if (_whiteListRegex != null && !_whiteListRegex.IsMatch(txtNewPassword.Text))
                {
                    SetError(Properties.Resources.PasswordInvalidCharacter);
                    _invalidCharacterInPasswordString = true;
                }
                else
                {
                    _invalidCharacterInPasswordString = false;
                    ResetErrorInformation();
                }
            }
            else
            {
                // An empty new password returns all policy labels to black and disables the
                // button.
                foreach (KeyValuePair<string, Label> labelDictionary in _passwordPolicyLabelDictionary)
                {
                    labelDictionary.Value.ForeColor = Color.Black;
                }
                btnChangePassword.Enabled = false;
                ResetErrorInformation();
            }
        }

        /// <summary>
        /// Both presenter answers are needed: the rules and a perimeter array whose first element
        /// holds the regexes. If either is missing, the dictionaries and whitelist keep their
        /// earlier values.
        /// </summary>
        private void PopulatePasswordPolicyAndLabelsDictionary()
        {
            if ((hmiPresenter as ModifyCALPasswordHMIPresenter)?.SendGetInfoRequest("GetPasswordPolicy") is Tools.CyberSecurity.CredentialRules credRules
                && (hmiPresenter as ModifyCALPasswordHMIPresenter)?.SendGetInfoRequest("GetPasswordPerimeter") is Object[] objPerimeter && objPerimeter.Length >= 1 &&
                objPerimeter[0] is Tools.CyberSecurity.PasswordPerimeter passwordPerimeter)
            {
                _passwordPolicyLabelDictionary = new Dictionary<string, Label>();
                _passwordRegexDictionary = new Dictionary<string, Regex>();

                _whiteListRegex = passwordPerimeter.WhiteListRegex;

                // Only WLAN mode builds labels. None hides the heading; any other mode leaves the
                // heading as designed and adds no labels.
                if (credRules.PolicyMode == Tools.CyberSecurity.PolicyMode.WLAN)
                {
                    lblPolicyHeading.Visible = true;
                    
                    // Each count is treated as a switch, where nonzero adds a rule. For example, a
                    // SpecialCharacter of 2 creates a label formatted with 2 and pairs it with the
                    // perimeter's special-character regex. History gets a label with no regex.
                    if (credRules.PasswordHistory != 0)
                    {
                        Label labelHistory = CreateLabel(string.Format(Properties.Resources.PasswordPolicyUpdate_History, credRules.PasswordHistory));
                        PopulateDictionary(Properties.Resources.History, labelHistory);
                    }
                    if (Convert.ToBoolean(credRules.SpecialCharacter))
                    {
                        Label labelSpecial = CreateLabel(string.Format(Properties.Resources.PasswordPolicyUpdate_Special, credRules.SpecialCharacter));
                        PopulateDictionary(Properties.Resources.Special, labelSpecial, passwordPerimeter.SpecialCharacterRegex);
                    }
                    if (Convert.ToBoolean(credRules.AlphaCharacters))
                    {
                        Label labelAlpha = CreateLabel(string.Format(Properties.Resources.PasswordPolicyUpdate_Alpha, credRules.AlphaCharacters));
                        PopulateDictionary(Properties.Resources.Alpha, labelAlpha, passwordPerimeter.AlphabetCharacterRegex);
                    }
                    if (Convert.ToBoolean(credRules.NumericCharacters))
                    {
                        Label labelNumeric = CreateLabel(string.Format(Properties.Resources.PasswordPolicyUpdate_Numeric, credRules.NumericCharacters));
                        PopulateDictionary(Properties.Resources.Numeric, labelNumeric, passwordPerimeter.NumericCharacterRegex);
                    }
                    if (Convert.ToBoolean(credRules.MinimumLength))
                    {
                        Label labelMinimum = CreateLabel(string.Format(Properties.Resources.PasswordPolicyUpdate_Minium, credRules.MinimumLength));
                        PopulateDictionary(Properties.Resources.MinimumLength, labelMinimum, passwordPerimeter.MinimumCharacterRegex);
                    }
                    
                }
                else if (credRules.PolicyMode == Tools.CyberSecurity.PolicyMode.None)
                {
                    lblPolicyHeading.Visible = false;
                }
            }
        }

        /// <summary>
        /// On a duplicate key the first entry stays. The regex is optional, so a key can end up in
        /// the label dictionary alone.
        /// </summary>
        private void PopulateDictionary(string DictKey, Label label,  Regex regex = null)
        {
            if (!_passwordPolicyLabelDictionary.ContainsKey(DictKey))
            {
                _passwordPolicyLabelDictionary.Add(DictKey, label);
            }

            if (regex != null && !_passwordRegexDictionary.ContainsKey(DictKey))
            {
                _passwordRegexDictionary.Add(DictKey, regex);
            }
        }

        /// <summary>
        /// Appends the policy labels to the table that already holds the heading, and does nothing
        /// when no labels were built.
        /// </summary>
        private void AddingPolicyLabelsToPanel()
        {
            if (_passwordPolicyLabelDictionary != null && _passwordPolicyLabelDictionary.Count > 0)
            {
                var value = tablePasswordPolicyLabel.Controls;

                var lables = _passwordPolicyLabelDictionary.Select(x => (Control)x.Value).ToArray();
                value.AddRange(lables);
            }
        }

        /// <summary>
        /// All policy labels share one font and size and auto-size to their formatted text.
        /// </summary>
        private Label CreateLabel(string labelString)
        {
            float size = 8.25f;
            Label lable = new Label
            {
                Text = labelString,
                Font = new Font("Arial", size),
                AutoSize = true
            };
            return lable;
        }

        /// <summary>
        /// When called off the UI thread, it re-invokes itself on the UI thread and returns; the
        /// second call then sets the label text directly.
        /// </summary>
        protected void SetAltivarLabelText(string labelText)
        {
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)(() => SetAltivarLabelText(labelText)));
                return;
            }
            lblAltivar.Text = labelText;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and places the controls. It wires TextChanged and Leave of the new-password box
        /// to the regex-and-button path, and the other two boxes to the button path only. All three
        /// boxes start masked, and the policy table starts with just its heading in the first cell.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ModifyCALPassword));
            picCurrentPwdViewToggle = new PictureBox();
            lblCurrentPassword = new Label();
            txtCurrentPassword = new TextBox();
            txtNewPassword = new TextBox();
            txtConfirmPassword = new TextBox();
            picBrandLogo = new PictureBox();
            lblTimePeriodCopyright = new Label();
            lblCopyrightProtect = new Label();
            picNewPwdViewToggle = new PictureBox();
            btnChangePassword = new Button();
            picConfirmPwdViewToggle = new PictureBox();
            lblWarningMessage = new Label();
            lblConfirmPassword = new Label();
            lblNewPassword = new Label();
            lblAltivar = new Label();
            picKey = new PictureBox();
            lblTitle = new Label();
            btnClose = new Button();
            errProvider = new ErrorProvider(components);
            pnlTitle = new Panel();
            pboxInfo = new PictureBox();
            lblUserInfo = new Label();
            tlpModifyCALPassword = new TableLayoutPanel();
            lblPolicyHeading = new Label();
            tablePasswordPolicyLabel = new TableLayoutPanelAdv();
            ((ISupportInitialize)picCurrentPwdViewToggle).BeginInit();
            ((ISupportInitialize)picBrandLogo).BeginInit();
            ((ISupportInitialize)picNewPwdViewToggle).BeginInit();
            ((ISupportInitialize)picConfirmPwdViewToggle).BeginInit();
            ((ISupportInitialize)picKey).BeginInit();
            ((ISupportInitialize)errProvider).BeginInit();
            pnlTitle.SuspendLayout();
            ((ISupportInitialize)pboxInfo).BeginInit();
            tlpModifyCALPassword.SuspendLayout();
            tablePasswordPolicyLabel.SuspendLayout();
            SuspendLayout();
            // 
            // picCurrentPwdViewToggle
            // 
            picCurrentPwdViewToggle.Cursor = Cursors.Hand;
            resources.ApplyResources(picCurrentPwdViewToggle, "picCurrentPwdViewToggle");
            picCurrentPwdViewToggle.Name = "picCurrentPwdViewToggle";
            picCurrentPwdViewToggle.TabStop = false;
            picCurrentPwdViewToggle.Click += picCurrentPwdViewToggle_Click;
            // 
            // lblCurrentPassword
            // 
            resources.ApplyResources(lblCurrentPassword, "lblCurrentPassword");
            lblCurrentPassword.Name = "lblCurrentPassword";
            // 
            // txtCurrentPassword
            // 
            resources.ApplyResources(txtCurrentPassword, "txtCurrentPassword");
            errProvider.SetIconAlignment(txtCurrentPassword, (ErrorIconAlignment)resources.GetObject("txtCurrentPassword.IconAlignment"));
            txtCurrentPassword.Name = "txtCurrentPassword";
            txtCurrentPassword.UseSystemPasswordChar = true;
            txtCurrentPassword.TextChanged += OnTextFieldChangedForNewAndConfirmPassword;
            txtCurrentPassword.Leave += OnTextFieldChangedForNewAndConfirmPassword;
            // 
            // txtNewPassword
            // 
            resources.ApplyResources(txtNewPassword, "txtNewPassword");
            errProvider.SetIconAlignment(txtNewPassword, (ErrorIconAlignment)resources.GetObject("txtNewPassword.IconAlignment"));
            txtNewPassword.Name = "txtNewPassword";
            txtNewPassword.UseSystemPasswordChar = true;
            txtNewPassword.TextChanged += NewPassword_TextChanged;
            txtNewPassword.Leave += NewPassword_TextChanged;
            // 
            // txtConfirmPassword
            // 
            resources.ApplyResources(txtConfirmPassword, "txtConfirmPassword");
            errProvider.SetIconAlignment(txtConfirmPassword, (ErrorIconAlignment)resources.GetObject("txtConfirmPassword.IconAlignment"));
            txtConfirmPassword.Name = "txtConfirmPassword";
            txtConfirmPassword.UseSystemPasswordChar = true;
            txtConfirmPassword.TextChanged += OnTextFieldChangedForNewAndConfirmPassword;
            txtConfirmPassword.Leave += OnTextFieldChangedForNewAndConfirmPassword;
            // 
            // picBrandLogo
            // 
            picBrandLogo.Image = Properties.Resources.SE_Banner;
            resources.ApplyResources(picBrandLogo, "picBrandLogo");
            picBrandLogo.Name = "picBrandLogo";
            picBrandLogo.TabStop = false;
            // 
            // lblTimePeriodCopyright
            // 
            resources.ApplyResources(lblTimePeriodCopyright, "lblTimePeriodCopyright");
            lblTimePeriodCopyright.ForeColor = Color.FromArgb(159, 160, 164);
            lblTimePeriodCopyright.Name = "lblTimePeriodCopyright";
            // 
            // lblCopyrightProtect
            // 
            resources.ApplyResources(lblCopyrightProtect, "lblCopyrightProtect");
            lblCopyrightProtect.ForeColor = Color.FromArgb(159, 160, 164);
            lblCopyrightProtect.Name = "lblCopyrightProtect";
            // 
            // picNewPwdViewToggle
            // 
            picNewPwdViewToggle.Cursor = Cursors.Hand;
            resources.ApplyResources(picNewPwdViewToggle, "picNewPwdViewToggle");
            picNewPwdViewToggle.Name = "picNewPwdViewToggle";
            picNewPwdViewToggle.TabStop = false;
            picNewPwdViewToggle.Click += picNewPwdViewToggle_Click;
            // 
            // btnChangePassword
            // 
            resources.ApplyResources(btnChangePassword, "btnChangePassword");
            btnChangePassword.Name = "btnChangePassword";
            btnChangePassword.UseVisualStyleBackColor = true;
            btnChangePassword.Click += btnChangePassword_Click;
            // 
            // picConfirmPwdViewToggle
            // 
            picConfirmPwdViewToggle.Cursor = Cursors.Hand;
            resources.ApplyResources(picConfirmPwdViewToggle, "picConfirmPwdViewToggle");
            picConfirmPwdViewToggle.Name = "picConfirmPwdViewToggle";
            picConfirmPwdViewToggle.TabStop = false;
            picConfirmPwdViewToggle.Click += picConfirmPwdViewToggle_Click;
            // 
            // lblWarningMessage
            // 
            resources.ApplyResources(lblWarningMessage, "lblWarningMessage");
            lblWarningMessage.AutoEllipsis = true;
            lblWarningMessage.ForeColor = Color.FromArgb(220, 10, 10);
            lblWarningMessage.Name = "lblWarningMessage";
            lblWarningMessage.UseCompatibleTextRendering = true;
            // 
            // lblConfirmPassword
            // 
            resources.ApplyResources(lblConfirmPassword, "lblConfirmPassword");
            lblConfirmPassword.Name = "lblConfirmPassword";
            // 
            // lblNewPassword
            // 
            resources.ApplyResources(lblNewPassword, "lblNewPassword");
            lblNewPassword.Name = "lblNewPassword";
            // 
            // lblAltivar
            // 
            lblAltivar.BackColor = Color.FromArgb(61, 205, 88);
            resources.ApplyResources(lblAltivar, "lblAltivar");
            lblAltivar.ForeColor = Color.White;
            lblAltivar.Name = "lblAltivar";
            // 
            // picKey
            // 
            resources.ApplyResources(picKey, "picKey");
            picKey.Name = "picKey";
            picKey.TabStop = false;
            // 
            // lblTitle
            // 
            resources.ApplyResources(lblTitle, "lblTitle");
            lblTitle.Name = "lblTitle";
            // 
            // btnClose
            // 
            resources.ApplyResources(btnClose, "btnClose");
            btnClose.FlatAppearance.BorderSize = 0;
            btnClose.FlatAppearance.MouseOverBackColor = Color.White;
            btnClose.Name = "btnClose";
            btnClose.TabStop = false;
            btnClose.UseVisualStyleBackColor = true;
            btnClose.Click += btnClose_Click;
            // 
            // errProvider
            // 
            errProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;
            errProvider.ContainerControl = this;
            // 
            // pnlTitle
            // 
            pnlTitle.Controls.Add(lblTitle);
            pnlTitle.Controls.Add(picKey);
            pnlTitle.Controls.Add(btnClose);
            resources.ApplyResources(pnlTitle, "pnlTitle");
            pnlTitle.Name = "pnlTitle";
            // 
            // pboxInfo
            // 
            pboxInfo.Image = Properties.Resources.Help_Icon;
            resources.ApplyResources(pboxInfo, "pboxInfo");
            pboxInfo.Name = "pboxInfo";
            pboxInfo.TabStop = false;
            // 
            // lblUserInfo
            // 
            resources.ApplyResources(lblUserInfo, "lblUserInfo");
            lblUserInfo.ForeColor = Color.Gray;
            lblUserInfo.Name = "lblUserInfo";
            // 
            // tlpModifyCALPassword
            // 
            resources.ApplyResources(tlpModifyCALPassword, "tlpModifyCALPassword");
            tlpModifyCALPassword.Controls.Add(lblCurrentPassword, 0, 1);
            tlpModifyCALPassword.Controls.Add(lblNewPassword, 0, 2);
            tlpModifyCALPassword.Controls.Add(lblConfirmPassword, 0, 3);
            tlpModifyCALPassword.Controls.Add(picCurrentPwdViewToggle, 2, 1);
            tlpModifyCALPassword.Controls.Add(txtCurrentPassword, 1, 1);
            tlpModifyCALPassword.Controls.Add(txtConfirmPassword, 1, 3);
            tlpModifyCALPassword.Controls.Add(btnChangePassword, 1, 4);
            tlpModifyCALPassword.Controls.Add(picNewPwdViewToggle, 2, 2);
            tlpModifyCALPassword.Controls.Add(picConfirmPwdViewToggle, 2, 3);
            tlpModifyCALPassword.Controls.Add(txtNewPassword, 1, 2);
            tlpModifyCALPassword.Name = "tlpModifyCALPassword";
            // 
            // lblPolicyHeading
            // 
            resources.ApplyResources(lblPolicyHeading, "lblPolicyHeading");
            lblPolicyHeading.Name = "lblPolicyHeading";
            // 
            // tablePasswordPolicyLabel
            // 
            resources.ApplyResources(tablePasswordPolicyLabel, "tablePasswordPolicyLabel");
            tablePasswordPolicyLabel.Controls.Add(lblPolicyHeading, 0, 0);
            tablePasswordPolicyLabel.Name = "tablePasswordPolicyLabel";
            // 
            // ModifyCALPassword
            // 
            AutoScaleMode = AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            BackColor = Color.White;
            BorderStyle = BorderStyle.FixedSingle;
            Controls.Add(lblCopyrightProtect);
            Controls.Add(lblWarningMessage);
            Controls.Add(tlpModifyCALPassword);
            Controls.Add(lblUserInfo);
            Controls.Add(pboxInfo);
            Controls.Add(lblAltivar);
            Controls.Add(pnlTitle);
            Controls.Add(lblTimePeriodCopyright);
            Controls.Add(picBrandLogo);
            Controls.Add(tablePasswordPolicyLabel);
            Name = "ModifyCALPassword";
            PSBackColor.AttributeName = "";
            PSBackColor.AttributeType = "";
            PSBackColor.Operation = default(PropertyModel.OperationValue);
            PSVisible.AttributeName = "";
            PSVisible.AttributeType = "";
            PSVisible.Operation = default(PropertyModel.OperationValue);
            PSWidgetIdentifer.AttributeName = "";
            PSWidgetIdentifer.AttributeType = "";
            PSWidgetIdentifer.Operation = default(PropertyModel.OperationValue);
            ((ISupportInitialize)picCurrentPwdViewToggle).EndInit();
            ((ISupportInitialize)picBrandLogo).EndInit();
            ((ISupportInitialize)picNewPwdViewToggle).EndInit();
            ((ISupportInitialize)picConfirmPwdViewToggle).EndInit();
            ((ISupportInitialize)picKey).EndInit();
            ((ISupportInitialize)errProvider).EndInit();
            pnlTitle.ResumeLayout(false);
            pnlTitle.PerformLayout();
            ((ISupportInitialize)pboxInfo).EndInit();
            tlpModifyCALPassword.ResumeLayout(false);
            tlpModifyCALPassword.PerformLayout();
            tablePasswordPolicyLabel.ResumeLayout(false);
            tablePasswordPolicyLabel.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
