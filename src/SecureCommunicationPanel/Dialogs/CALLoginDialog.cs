/*
 * Shows a login form, fills it from presenter requests, and hands the entered credentials back
 * through the presenter. BuildLayout asks CALLoginDialogHMIPresenter for the close-button flag, a
 * drive image path and stored credentials, then sets the username, drive picture and error panel
 * from the answers. Login by button or Enter puts the password into a read-only SecureString,
 * sends it with the username as "UpdateCredentialInfo", sets Result[0] to OK and closes. Cancel by
 * close button or Escape sends the clearErrorMessage request, sets No and closes. The login button
 * tracks both text boxes through TextChanged, and protected setters let derived dialogs change the
 * UI from any thread.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Security;
using System.Windows.Forms;
using GUILibraryInterfaces.Common;
using GUILibraryInterfaces.DialogBox;
using GUILibraryInterfaces.UIPresenter;
using SecureCommunicationPanel.Properties;

namespace SecureCommunicationPanel.Dialogs
{
    /// <summary>
    /// Collects a username and password and hands them to the presenter. Result[0] is Yes after a
    /// login and No after a cancel or any other close.
    /// </summary>
    public class CALLoginDialog : PSDialogBoxGeneric
    {
        /// <summary>
        /// Info id sent by CancelDialog as a Get request; its answer is ignored.
        /// </summary>
        private const string clearErrorMessage = "ClearErrorMessage";
        /// <summary>
        /// Owns the ToolTip created in InitializeComponent and is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private PictureBox pctboxToolTip;
        private TextBox txtPassword;
        private Label lblPassword;
        private TextBox txtUserName;
        private Label lblUsername;
        private Panel pnlKey;
        private Panel pnlAltivarProcess;
        private Label lblAltivarProcess;
        private ToolTip ttpPassword;
        private Button btnLogin;
        private CheckBox ckbNoPassword;
        private Label lblCopyRights;
        private Label lblCopyRightsYear;
        private PictureBox pctboxSELogo;
        private Panel pnIInvalidUsernameOrPwd;
        private Label lblInvalidUsernameOrPassword;
        private PictureBox pctboxError;
        private PictureBox pctboxEyeMask;
        private PictureBox pctboxDrive;
        private PictureBox pctboxSEKey;
        private Label lblLogin;

        /// <summary>
        /// Derived dialogs can reach this button; BuildLayout may show or hide it from the
        /// presenter's IsPS3FDT answer.
        /// </summary>
        protected Button btnClose;

        /// <summary>
        /// The text BuildLayout puts in the error label when the presenter reports ErrorInfo.
        /// </summary>
        protected virtual string AuthenticationFailedMessage
        {
            get { return Resources.InvalidCredentials; }
        }

        /// <summary>
        /// Starts true to match UseSystemPasswordChar = true in InitializeComponent; each eye click
        /// flips it.
        /// </summary>
        private bool _eyeOpened = true;

        public CALLoginDialog()
        {
            InitializeComponent();
        }

        public override HMIPresenter CreateHMIPresenter(string id)
        {
            // The presenter is created once and cached, so later calls return the same instance
            // whatever id is passed.
            return hmiPresenter ?? (hmiPresenter = new CALLoginDialogHMIPresenter(id, this));
        }

        public override void BuildLayout(string context)
        {
            base.BuildLayout(context);

            // No is the default, so closing without a login reports No.
            Result[0] = DialogBoxResult.No;

            var isPsLaunchOnHmi3Fdt = (hmiPresenter as CALLoginDialogHMIPresenter)?.SendGetInfoRequest("IsPS3FDT");
            // The close button's visibility changes only when the presenter answers with a bool.
            // Otherwise the resource setting stays.
            if (isPsLaunchOnHmi3Fdt != null && isPsLaunchOnHmi3Fdt is bool)
            {
                var isPs3HmiFdt = (bool)isPsLaunchOnHmi3Fdt;
                btnClose.Visible = isPs3HmiFdt;
            }
            // The answer is cast with as string, so any non-string answer is treated like no path.
            var imageFilePath = (hmiPresenter as CALLoginDialogHMIPresenter)?.SendGetInfoRequest("GetDriveImagePath");
            // A null or nonexistent path leaves the drive picture as set from resources.
            SetDeviceBitmap(imageFilePath as string);

            //set default Username or ErrorMessage in UI
            var credentialInformation = (hmiPresenter as CALLoginDialogHMIPresenter)?.SendGetInfoRequest("GetLoginCredentialInfo") as CredentialInformation;
            // Null when no presenter of this type exists or it answers with another type; the
            // username then stays empty and the error panel keeps its resource visibility.
            if (credentialInformation != null)
            {
                if (!String.IsNullOrEmpty(credentialInformation.UserName))
                {
                    // The box is read-only from InitializeComponent, so this preset cannot be
                    // edited until SetResetUserNameReadOnlyFlag(false) runs. Setting Text also
                    // fires EnableLoginButton.
                    txtUserName.Text = credentialInformation.UserName;
                }

                if (!String.IsNullOrEmpty(credentialInformation.ErrorInfo))
                {
                    // ErrorInfo only decides whether the panel is shown. The text shown is always
                    // AuthenticationFailedMessage, which subclasses may override.
                    lblInvalidUsernameOrPassword.Text = AuthenticationFailedMessage;
                    pnIInvalidUsernameOrPwd.Visible = true;
                }
            }
        }

        public override void DestroyLayout()
        {
            // The password text is cleared before the box is disposed.
            txtPassword.Clear();
            // Clear above fires TextChanged while the box still exists; the box is disposed before
            // base.DestroyLayout runs.
            txtPassword.Dispose();
            base.DestroyLayout();
        }

        #region private methods

        private void SetDeviceBitmap(string filename)
        {
            var image = ImageFromFile(filename);
            // With no image the drive picture keeps whatever the resources gave it.
            if (image != null)
            {
                pctboxDrive.Image = image;
            }
        }

        private Image ImageFromFile(string filename)
        {
            Image image = null;
            // File.Exists returns false for a null or empty path, so no exception is raised here.
            if (File.Exists(filename))
            {
                // An existing file that is not a valid image makes Image.FromFile throw; nothing
                // here catches it, so the exception reaches BuildLayout.
                image = Image.FromFile(filename);
            }
            return image;
        }

        private void btnLogin_Click(object sender, EventArgs e)
        {
            OnLoginClick();
        }

        /// <summary>
        /// Shared by the login button and the Enter key.
        /// </summary>
        private void OnLoginClick()
        {
            // The password is copied character by character into a SecureString and sealed
            // read-only before it is handed on.
            var enteredPasswordValue = new SecureString();
            // Example: typing "ab" appends 'a' then 'b', giving a SecureString of length 2.
            Array.ForEach(txtPassword.Text.ToCharArray(), enteredPasswordValue.AppendChar);
            // Clearing fires TextChanged, which disables the login button through
            // EnableLoginButton.
            txtPassword.Clear();
            // After this, any AppendChar on the string throws, so the receiver cannot change it.
            enteredPasswordValue.MakeReadOnly();
            (hmiPresenter as CALLoginDialogHMIPresenter)?.SendSetInfoRequest("UpdateCredentialInfo",
                new CredentialInformation()
                {
                    UserName = txtUserName.Text,
                    Password = enteredPasswordValue
                }); //Update User/Pwd in Manager

            // OK is set whatever SendSetInfoRequest returns.
            Result[0] = DialogBoxResult.OK;
            // Result[0] is set first so the close sees OK.
            CloseDialogBox();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            CancelDialog();
        }

        private void CancelDialog()
        {
            (hmiPresenter as CALLoginDialogHMIPresenter)?.SendGetInfoRequest(clearErrorMessage);
            // Set after the request so that a cancel always ends as No, whatever the presenter
            // answered.
            Result[0] = DialogBoxResult.No;
            CloseDialogBox();
        }

        private void pctEyeMask_Click(object sender, EventArgs e)
        {
            // When _eyeOpened is true the password is masked. Clicking shows it in clear and
            // switches to the crossed-eye icon.
            if (_eyeOpened)
            {
                (sender as Control)?.Focus();
                pctboxEyeMask.Image = Resources.SE_Eye_Crossed;
                _eyeOpened = false;
                txtPassword.UseSystemPasswordChar = false;
            }
            else
            {
                // Second click: the password is masked again and the open-eye icon comes back.
                pctboxEyeMask.Image = Resources.SE_Eye_Opened;
                _eyeOpened = true;
                txtPassword.UseSystemPasswordChar = true;
            }
        }

        /// <summary>
        /// Handler for TextChanged on both text boxes, so it also runs on the programmatic changes
        /// in BuildLayout, OnLoginClick, DestroyLayout and ClearUserName. Example: username "op"
        /// and empty password give false.
        /// </summary>
        private void EnableLoginButton(object sender, EventArgs e)
        {
            // Both fields must be non-empty. Whitespace counts as content.
            btnLogin.Enabled = !String.IsNullOrEmpty(txtUserName.Text) && !String.IsNullOrEmpty(txtPassword.Text);
        }
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // 0x100 and 0x104 are WM_KEYDOWN and WM_SYSKEYDOWN. Enter logs in only when the login
            // button is enabled, matching a click. The key is still passed on to base.
            if (msg.Msg == 0x100 || msg.Msg == 0x104)
            {
                if (keyData == Keys.Return)
                {
                    if (btnLogin.Enabled)
                    {
                        // Same path as a click, so the password is cleared and Result[0] is OK
                        // before base sees the key.
                        OnLoginClick();
                    }
                }
                else if (keyData == Keys.Escape)
                {
                    // Escape cancels whichever control has focus, and it does so even if the login
                    // button is disabled.
                    CancelDialog();
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        #endregion private methods

        #region protected methods

        /// <summary>
        /// Safe to call from any thread: it marshals to the UI thread through Invoke once the
        /// handle exists. Exceptions are swallowed, so a failed update gives no sign.
        /// </summary>
        protected void SetAltivarLabelText(string labelText)
        {
            try
            {
                // Off the UI thread the update is marshalled; on it, the label is set directly.
                if (InvokeRequired && IsHandleCreated)
                {
                    // Invoke runs this same method again on the UI thread, where the else branch
                    // runs; exceptions raised there come back through Invoke and are caught below.
                    Invoke(new MethodInvoker(delegate { SetAltivarLabelText(labelText); }));
                }
                else
                {
                    lblAltivarProcess.Text = labelText;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Replaces the tooltip on the help icon, which InitializeComponent first sets from the
        /// resources.
        /// </summary>
        protected void SetAltivarTooTipText(string ToolTipText)
        {
            try
            {
                if (InvokeRequired && IsHandleCreated)
                {
                    Invoke(new MethodInvoker(delegate { SetAltivarTooTipText(ToolTipText); }));
                }
                else
                {
                    ttpPassword.SetToolTip(pctboxToolTip, ToolTipText);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Unlocks or locks the username box, which InitializeComponent makes read-only.
        /// </summary>
        protected void SetResetUserNameReadOnlyFlag(bool isReadonly)
        {
            try
            {
                if (InvokeRequired && IsHandleCreated)
                {
                    Invoke(new MethodInvoker(delegate { SetResetUserNameReadOnlyFlag(isReadonly); }));
                }
                else
                {
                    // When the name becomes editable, focus and a full selection go to it so the
                    // user can overtype.
                    txtUserName.ReadOnly = isReadonly;
                    if (!isReadonly)
                    {
                        ActiveControl = txtUserName;
                        txtUserName.SelectAll();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        protected void SetUiForGenericMessage()
        {
            try
            {
                if (InvokeRequired && IsHandleCreated)
                {
                    Invoke(new MethodInvoker(delegate { SetUiForGenericMessage(); }));
                }
                else
                {
                    // Fixed pixel sizes and positions that override the resource layout for the
                    // generic message.
                    Size = new Size(670, 400);
                    pctboxError.Location = new Point(3, 7);
                    lblInvalidUsernameOrPassword.Location = new Point(27, 12);
                    pnIInvalidUsernameOrPwd.Size = new Size(800, 120);
                    pnIInvalidUsernameOrPwd.Location = new Point(230, 200);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Empties the username; the TextChanged this fires turns the login button off.
        /// </summary>
        protected void ClearUserName()
        {
            try
            {
                if (InvokeRequired && IsHandleCreated)
                {
                    // A method group suffices because ClearUserName takes no arguments.
                    Invoke(new MethodInvoker(ClearUserName));
                }
                else
                {
                    txtUserName.Text = string.Empty;
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion protected methods

        /// <summary>
        /// components holds the ToolTip, which is not in Controls, so it is released here before
        /// base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: each control takes size, position and text from the resources, then
        /// colors, images and handlers are set. Both text boxes feed EnableLoginButton; login,
        /// close and eye icon get Click handlers. SuspendLayout and BeginInit above, with
        /// ResumeLayout and EndInit below, hold layout until all controls are added. The username
        /// box starts read-only and the password box masked.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CALLoginDialog));
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtUserName = new System.Windows.Forms.TextBox();
            this.lblUsername = new System.Windows.Forms.Label();
            this.pnlKey = new System.Windows.Forms.Panel();
            this.lblLogin = new System.Windows.Forms.Label();
            this.btnClose = new System.Windows.Forms.Button();
            this.pctboxSEKey = new System.Windows.Forms.PictureBox();
            this.pnlAltivarProcess = new System.Windows.Forms.Panel();
            this.lblAltivarProcess = new System.Windows.Forms.Label();
            this.ttpPassword = new System.Windows.Forms.ToolTip(this.components);
            this.pctboxToolTip = new System.Windows.Forms.PictureBox();
            this.btnLogin = new System.Windows.Forms.Button();
            this.ckbNoPassword = new System.Windows.Forms.CheckBox();
            this.lblCopyRights = new System.Windows.Forms.Label();
            this.lblCopyRightsYear = new System.Windows.Forms.Label();
            this.pnIInvalidUsernameOrPwd = new System.Windows.Forms.Panel();
            this.lblInvalidUsernameOrPassword = new System.Windows.Forms.Label();
            this.pctboxError = new System.Windows.Forms.PictureBox();
            this.pctboxEyeMask = new System.Windows.Forms.PictureBox();
            this.pctboxSELogo = new System.Windows.Forms.PictureBox();
            this.pctboxDrive = new System.Windows.Forms.PictureBox();
            this.pnlKey.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pctboxSEKey)).BeginInit();
            this.pnlAltivarProcess.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pctboxToolTip)).BeginInit();
            this.pnIInvalidUsernameOrPwd.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pctboxError)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pctboxEyeMask)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pctboxSELogo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pctboxDrive)).BeginInit();
            this.SuspendLayout();
            // 
            // txtPassword
            // 
            resources.ApplyResources(this.txtPassword, "txtPassword");
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.UseSystemPasswordChar = true;
            this.txtPassword.TextChanged += new System.EventHandler(this.EnableLoginButton);
            // 
            // lblPassword
            // 
            resources.ApplyResources(this.lblPassword, "lblPassword");
            this.lblPassword.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
            this.lblPassword.Name = "lblPassword";
            // 
            // txtUserName
            // 
            resources.ApplyResources(this.txtUserName, "txtUserName");
            this.txtUserName.Name = "txtUserName";
            this.txtUserName.ReadOnly = true;
            this.txtUserName.TextChanged += new System.EventHandler(this.EnableLoginButton);
            // 
            // lblUsername
            // 
            resources.ApplyResources(this.lblUsername, "lblUsername");
            this.lblUsername.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
            this.lblUsername.Name = "lblUsername";
            // 
            // pnlKey
            // 
            this.pnlKey.BackColor = System.Drawing.Color.White;
            this.pnlKey.Controls.Add(this.lblLogin);
            this.pnlKey.Controls.Add(this.btnClose);
            this.pnlKey.Controls.Add(this.pctboxSEKey);
            resources.ApplyResources(this.pnlKey, "pnlKey");
            this.pnlKey.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
            this.pnlKey.Name = "pnlKey";
            // 
            // lblLogin
            // 
            this.lblLogin.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.lblLogin, "lblLogin");
            this.lblLogin.ForeColor = System.Drawing.Color.Black;
            this.lblLogin.Name = "lblLogin";
            // 
            // btnClose
            // 
            this.btnClose.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.btnClose, "btnClose");
            this.btnClose.FlatAppearance.BorderSize = 0;
            this.btnClose.ForeColor = System.Drawing.Color.Black;
            this.btnClose.Name = "btnClose";
            this.btnClose.TabStop = false;
            this.btnClose.UseVisualStyleBackColor = false;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // pctboxSEKey
            // 
            resources.ApplyResources(this.pctboxSEKey, "pctboxSEKey");
            this.pctboxSEKey.Image = global::SecureCommunicationPanel.Properties.Resources.SE_Key;
            this.pctboxSEKey.Name = "pctboxSEKey";
            this.pctboxSEKey.TabStop = false;
            // 
            // pnlAltivarProcess
            // 
            this.pnlAltivarProcess.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(61)))), ((int)(((byte)(205)))), ((int)(((byte)(88)))));
            this.pnlAltivarProcess.Controls.Add(this.lblAltivarProcess);
            resources.ApplyResources(this.pnlAltivarProcess, "pnlAltivarProcess");
            this.pnlAltivarProcess.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
            this.pnlAltivarProcess.Name = "pnlAltivarProcess";
            // 
            // lblAltivarProcess
            // 
            resources.ApplyResources(this.lblAltivarProcess, "lblAltivarProcess");
            this.lblAltivarProcess.BackColor = System.Drawing.Color.Transparent;
            this.lblAltivarProcess.ForeColor = System.Drawing.Color.White;
            this.lblAltivarProcess.Name = "lblAltivarProcess";
            // 
            // ttpPassword
            // 
            this.ttpPassword.AutoPopDelay = 500000000;
            this.ttpPassword.InitialDelay = 500;
            this.ttpPassword.ReshowDelay = 100;
            // 
            // pctboxToolTip
            // 
            this.pctboxToolTip.Image = global::SecureCommunicationPanel.Properties.Resources.Help_Icon;
            resources.ApplyResources(this.pctboxToolTip, "pctboxToolTip");
            this.pctboxToolTip.Name = "pctboxToolTip";
            this.pctboxToolTip.TabStop = false;
            this.ttpPassword.SetToolTip(this.pctboxToolTip, resources.GetString("pctboxToolTip.ToolTip"));
            // 
            // btnLogin
            // 
            resources.ApplyResources(this.btnLogin, "btnLogin");
            this.btnLogin.Name = "btnLogin";
            this.btnLogin.UseVisualStyleBackColor = true;
            this.btnLogin.Click += new System.EventHandler(this.btnLogin_Click);
            // 
            // ckbNoPassword
            // 
            resources.ApplyResources(this.ckbNoPassword, "ckbNoPassword");
            this.ckbNoPassword.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
            this.ckbNoPassword.Name = "ckbNoPassword";
            this.ckbNoPassword.UseVisualStyleBackColor = true;
            // 
            // lblCopyRights
            // 
            resources.ApplyResources(this.lblCopyRights, "lblCopyRights");
            this.lblCopyRights.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(159)))), ((int)(((byte)(160)))), ((int)(((byte)(164)))));
            this.lblCopyRights.Name = "lblCopyRights";
            // 
            // lblCopyRightsYear
            // 
            resources.ApplyResources(this.lblCopyRightsYear, "lblCopyRightsYear");
            this.lblCopyRightsYear.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(159)))), ((int)(((byte)(160)))), ((int)(((byte)(164)))));
            this.lblCopyRightsYear.Name = "lblCopyRightsYear";
            // 
            // pnIInvalidUsernameOrPwd
            // 
            this.pnIInvalidUsernameOrPwd.Controls.Add(this.lblInvalidUsernameOrPassword);
            this.pnIInvalidUsernameOrPwd.Controls.Add(this.pctboxError);
            resources.ApplyResources(this.pnIInvalidUsernameOrPwd, "pnIInvalidUsernameOrPwd");
            this.pnIInvalidUsernameOrPwd.Name = "pnIInvalidUsernameOrPwd";
            // 
            // lblInvalidUsernameOrPassword
            // 
            resources.ApplyResources(this.lblInvalidUsernameOrPassword, "lblInvalidUsernameOrPassword");
            this.lblInvalidUsernameOrPassword.ForeColor = System.Drawing.Color.Red;
            this.lblInvalidUsernameOrPassword.Name = "lblInvalidUsernameOrPassword";
            // 
            // pctboxError
            // 
            this.pctboxError.Image = global::SecureCommunicationPanel.Properties.Resources.Error_icon;
            resources.ApplyResources(this.pctboxError, "pctboxError");
            this.pctboxError.Name = "pctboxError";
            this.pctboxError.TabStop = false;
            // 
            // pctboxEyeMask
            // 
            this.pctboxEyeMask.Image = global::SecureCommunicationPanel.Properties.Resources.SE_Eye_Opened;
            resources.ApplyResources(this.pctboxEyeMask, "pctboxEyeMask");
            this.pctboxEyeMask.Name = "pctboxEyeMask";
            this.pctboxEyeMask.TabStop = false;
            this.pctboxEyeMask.Click += new System.EventHandler(this.pctEyeMask_Click);
            // 
            // pctboxSELogo
            // 
            this.pctboxSELogo.Image = global::SecureCommunicationPanel.Properties.Resources.SE_Banner;
            resources.ApplyResources(this.pctboxSELogo, "pctboxSELogo");
            this.pctboxSELogo.Name = "pctboxSELogo";
            this.pctboxSELogo.TabStop = false;
            // 
            // pctboxDrive
            // 
            resources.ApplyResources(this.pctboxDrive, "pctboxDrive");
            this.pctboxDrive.Name = "pctboxDrive";
            this.pctboxDrive.TabStop = false;
            // 
            // CALLoginDialog
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.White;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.pctboxEyeMask);
            this.Controls.Add(this.pnIInvalidUsernameOrPwd);
            this.Controls.Add(this.pctboxSELogo);
            this.Controls.Add(this.lblCopyRightsYear);
            this.Controls.Add(this.lblCopyRights);
            this.Controls.Add(this.btnLogin);
            this.Controls.Add(this.pnlAltivarProcess);
            this.Controls.Add(this.pctboxToolTip);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.lblPassword);
            this.Controls.Add(this.txtUserName);
            this.Controls.Add(this.lblUsername);
            this.Controls.Add(this.pctboxDrive);
            this.Controls.Add(this.pnlKey);
            this.Controls.Add(this.ckbNoPassword);
            resources.ApplyResources(this, "$this");
            this.Name = "CALLoginDialog";
            this.PSBackColor.AttributeName = "";
            this.PSBackColor.AttributeType = "";
            this.PSBackColor.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.Read;
            this.PSVisible.AttributeName = "";
            this.PSVisible.AttributeType = "";
            this.PSVisible.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.Read;
            this.PSWidgetIdentifer.AttributeName = "";
            this.PSWidgetIdentifer.AttributeType = "";
            this.PSWidgetIdentifer.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.Read;
            this.pnlKey.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pctboxSEKey)).EndInit();
            this.pnlAltivarProcess.ResumeLayout(false);
            this.pnlAltivarProcess.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pctboxToolTip)).EndInit();
            this.pnIInvalidUsernameOrPwd.ResumeLayout(false);
            this.pnIInvalidUsernameOrPwd.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pctboxError)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pctboxEyeMask)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pctboxSELogo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pctboxDrive)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
