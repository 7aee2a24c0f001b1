/*
 * Asks the user to confirm a change of user and, on confirmation, disconnects the current secure
 * session. DoExecute picks the message, and DisplayMessage reads the logged-in user's name from
 * the device and shows an OK/Cancel question with it. Only OK leads to
 * LogoutCurrentUserAndRelogin, which calls the SecureConnectManagerService with
 * "SecureDisconnect". The function manager and system device are looked up through the kernel once
 * and cached in fields. The result is a one-element array holding a bool, true only when the user
 * confirmed and the disconnect service reported true; any exception gives false.
 */
using System;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using static QuaveFen.ModbusSecurityManager;


namespace CommonDtmServices.StatusBarUserManagement
{
    
	/// <summary>
    /// The ChangeUserService class
	/// </summary>
	public class ChangeUserService : SynchronousService
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="ChangeUserService"/> class.
        /// </summary>
        /// <param name="serviceOwner">Service owner.</param>
        public ChangeUserService(IServiceOwner serviceOwner)
            : base(ServiceId, serviceOwner)
        {
        }

        #region Service Id

        /// <summary>
        /// Id for the Change User Service.
        /// </summary>
        public const string ServiceId = "ChangeUserService";

        #endregion

        #region Constants
        /// <summary>
        /// Internal service that performs the secure disconnect; it is called only when the
        /// services manager reports it registered.
        /// </summary>
        private const string SecureConnectManagerService = "SecureConnectManagerService";

        //Default change user message display message
        private const string DefaultChangeUserDisplayMessage = "DefaultChangeUserDisplayMessage";

        private const string ChangeUser = "ChangeUser";

        #endregion
        #region Private
        private RENLAVO.FM.Architecture.FunctionsManagerBrick _functionManager;

        private SystemDeviceBrick systemDevice;
        #endregion

        #region Service Execution

        /// <inheritdoc />
        /// <summary>
        /// Executes the service.
        /// </summary>
        /// <returns>Status of the service.</returns>
        /// <param name="arguments">arguments</param>
        protected override object[] DoExecute(params object[] arguments)
        {
            var changeUserSuccessful = false;

            try
            {
                bool displayMessageSuccessful;

                // A string first argument is passed on as the message; a missing, empty-array or
                // non-string argument falls back to the DefaultChangeUserDisplayMessage resource.
                if (arguments != null && arguments.Length != 0)
                {
                    var changeUserDisplayMessage = arguments[0] as string;
                    displayMessageSuccessful = changeUserDisplayMessage != null ? DisplayMessage(changeUserDisplayMessage) : DisplayMessage(Properties.Resources.ResourceManager.GetString(DefaultChangeUserDisplayMessage));
                }
                else
                    displayMessageSuccessful = DisplayMessage(Properties.Resources.ResourceManager.GetString(DefaultChangeUserDisplayMessage));

                //If the user pressed "OK", logout the current user
                if (displayMessageSuccessful)
                {
                    changeUserSuccessful = LogoutCurrentUserAndRelogin();
                }
            }
            catch (Exception)
            {
            }

            return new object[] { changeUserSuccessful };
        }


        #endregion

        #region Supporting Methods


        /// <summary>
        /// Only disconnects. It returns true when the SecureConnectManagerService is registered and
        /// answers with a leading bool true. An unregistered service, a null or empty reply, or a
        /// non-bool first element all give false.
        /// </summary>
        private bool LogoutCurrentUserAndRelogin()
        {
            var logoutStatus = false;
            var securityCodeStatus = false;
            if (kernel.ServicesManager.SynchronousServiceRegistered(SecureConnectManagerService))
            {
                var returnedArguments = kernel.ServicesManager.ExecuteInternalService(SecureConnectManagerService, new object[] { "SecureDisconnect" });

                if (returnedArguments != null && returnedArguments.Length != 0 && returnedArguments[0] is bool)
                {
                    securityCodeStatus = (bool)returnedArguments[0];
                }
            }

            // logoutStatus always ends up equal to securityCodeStatus, since both start false.
            if(securityCodeStatus)
            {
                logoutStatus = securityCodeStatus;
            }

            return logoutStatus;
        }

        /// <summary>
        /// Gets the function manager reference
        /// </summary>
        private RENLAVO.FM.Architecture.FunctionsManagerBrick FunctionManager
        {
            get
            {
                // Resolved lazily by the element id DomainId +
                // "#FunctionModule#FunctionModule.DD.UserFunctions" and cached. A null result is
                // not cached, so the lookup is retried on the next access.
                return _functionManager ?? (_functionManager = kernel?.ElementsProvider?.GetElement<RENLAVO.FM.Architecture.FunctionsManagerBrick>(
                               kernel.DomainId + "#FunctionModule#FunctionModule.DD.UserFunctions"));
            }
        }

        /// <summary>
        /// Gets the system device
        /// </summary>
        private SystemDeviceBrick SystemDeviceBrick
        {
            get
            {
                // Same lazy lookup for the system device. An element that is not a
                // SystemDeviceBrick gives null, and DisplayMessage then gets no reply for the
                // user-name query.
                return systemDevice ?? (systemDevice = kernel?.ElementsProvider.GetElement<DeviceBrick>(
                    kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice") as SystemDeviceBrick);
            }
        }

        /// <summary>
        /// This method is used to set the Message Box Config
        /// </summary>
        private bool DisplayMessage(string displayMessage)
        {
            string displayedMessage = null;

            // Question-style modal with OK and Cancel buttons, titled with the ChangeUser resource
            // string.
            var msgConfig = new RENLAVO.FM.MsgConf(
               RENLAVO.FM.MsgIco.Info,
               RENLAVO.FM.MsgStyle.QuestionModal,
               RENLAVO.FM.MsgBt.OkCancel, Properties.Resources.ResourceManager.GetString(ChangeUser));

			//Get currentlyLoggedIn user name
			var returnedArguments = SystemDeviceBrick?.ProtocolsManager?.ExecuteCommunicationService("GetSecurityUserPolicyWithUserNameAndRoleRequest");
			// If the reply holds no CredentialRules, displayedMessage stays null and the dialog
			// receives a list with one null line.
			if (returnedArguments != null && returnedArguments.Length != 0 && returnedArguments[0] is Tools.CyberSecurity.CredentialRules)
			{
				var credentialPolicy = returnedArguments[0] as Tools.CyberSecurity.CredentialRules;
				if (credentialPolicy != null)
					displayedMessage = string.Format(Properties.Resources.ResourceManager.GetString(displayMessage), credentialPolicy.UserName);
			}

            // Only an OK button result counts as confirmation; Cancel or any other value returns
            // false. A null FunctionManager throws, which DoExecute turns into false.
            if (FunctionManager.DisplayMessageDialogBox(msgConfig, new System.Collections.Generic.List<string>() { displayedMessage })
                != RENLAVO.FM.MsgBt.Ok)
            {
                return false;
            }

            return true;
        }

        #endregion

    }
}
