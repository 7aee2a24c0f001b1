/*
 * Logs the user into a device with stored or prompted credentials. DoExecute makes sure a shared
 * credential collection is registered under "CALLoginCredentials" and takes its SlotId.None entry.
 * It tries TryLoginToDevice with that entry and, if that fails, loops on the login dialog until a
 * login succeeds, the user cancels or a drive connection error is reported. TryLoginToDevice sends
 * the id and password to the "PasswordLogin" communication service. On success it may run the
 * default password change service; on failure it records an error text and resets the password.
 * The result is one bool.
 */
using System.Linq;
using ArchitectureLayer.Architecture.ElementsProvider;
using ArchitectureLayer.SecureCommunication;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using GUILibraryInterfaces.DialogBox;
using ParametersManager.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;
using static QuaveFen.ModbusSecurityManager;

namespace RENLAVO.SysDev.System.SecureCommunication
{
    public class LoginManagerService : SynchronousService
    {
        protected readonly IDeviceBrick OwnerDeviceBrick;

        private const string ServiceId = "LoginManagerService";

        protected LoginCredentialInfo LoginCredential;

        /// <summary>
        /// Shared through the kernel's elements provider; DefaultPasswordChangeService reads the
        /// same collection.
        /// </summary>
        private LoginCredentialInfoCollection _loginCredentialCollection;

        #region Function Parameters

        private const string ExtraDataPmPath = "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
        private IConfiguration _deviceStatesConfig;
        private ParametersManagerBrick _environmentPm;
        private IAttribute _isStatusBarUserManagementVisible;
        private IAttribute _isSessionTimeResetAtrribute;

        #endregion

        /// <summary>
        /// Owning system device.
        /// </summary>
        protected readonly RENLAVO.SysDev.Architecture.SystemDeviceBrick SystemDevice;

        /// <summary>
        /// Default password change service.
        /// </summary>
        protected readonly string DefaultPasswordChangeService = "DefaultPasswordChangeService";

        public LoginManagerService(IServiceOwner serviceOwner)
            : base(ServiceId, serviceOwner)
        {
            OwnerDeviceBrick = serviceOwner as IDeviceBrick;
            SystemDevice = serviceOwner as SystemDeviceBrick;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            var result = false;

            // The first execution registers a new empty collection; later ones reuse it, so stored
            // credentials carry over between calls.
            if (!kernel.ElementsProvider.ContainsElement("CALLoginCredentials"))
            {
                _loginCredentialCollection = new LoginCredentialInfoCollection();
                kernel.ElementsProvider.RegisterElement("CALLoginCredentials", _loginCredentialCollection);
            }
            else
            {
                _loginCredentialCollection = kernel?.ElementsProvider?.GetElement<LoginCredentialInfoCollection>("CALLoginCredentials");
            }

            // When the collection has no entry for this slot, no login is tried and false is
            // returned.
            LoginCredential = _loginCredentialCollection.GetLoginCredentialInfo(SlotId.None);
            if (LoginCredential != null)
            // Verify if we have login credentials available within the system
            {
                if (LoginCredential.HasValidCredentials())
                {
                    result = TryLoginToDevice();
                }

                if (!result && LoginCredential != null)
                {
                    if (SystemDevice != null
                        && SystemDevice.FunctionManager != null)
                    {
                        // Cleared so the connection-error test in the loop sees only errors from
                        // this prompting.
                        LoginCredential.ErrorDescription = string.Empty;

                        // The dialog shows the drive's login user, so the user types only the password.
                        if (string.IsNullOrEmpty(LoginCredential.LoginId))
                            LoginCredential.LoginId = DriveLoginId();

                        // Ask and insert actual login credentials
                        while (!LoginCredential.HasValidCredentials())
                        {
                            //ask for login
                            object[] dialogResult = SystemDevice.FunctionManager.DisplayComplexDialogBoxNoBorder("CALLoginDialog");

                            // A null dialog result skips the checks and goes back to the loop
                            // test. A refused login without a connection error also falls through,
                            // so whether the dialog reappears depends on HasValidCredentials after
                            // TryLoginToDevice reset the password.
                            if (dialogResult != null)
                            {
                                // The first element is cast to DialogBoxResult; any answer other
                                // than OK is treated as a cancel.
                                if ((DialogBoxResult) dialogResult[0] != DialogBoxResult.OK)
                                {
                                    // cancel login
                                    SystemDevice.functionManager.DisplayComplexDialogBoxNoBorder("CALLoginCancelDialog");
                                    break;
                                }
                                else if (TryLoginToDevice())
                                {
                                    // OK login
                                    result = true;
                                    break;
                                }
                                else if (LoginCredential.ErrorDescription.Contains("MODBUS_CODE_DRIVE_CONNECTION_ERROR"))
                                {
                                    // Drive connection error => Cancel login and connection process
                                    SystemDevice.functionManager.DisplayComplexDialogBoxNoBorder("CALLoginCancelDialog", "MODBUS_CODE_DRIVE_CONNECTION_ERROR");
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return new object[] {result};
        }

        /// <summary>The login user of the drives' security policy (its LoginId); null when no drive holds one.</summary>
        private string DriveLoginId()
        {
            // Walks every sub-device's SecurityPolicyConfiguration parameters, skipping devices
            // with no parameters manager, model or configuration. It returns the first non-empty
            // LoginID in the dictionary's enumeration order.
            return SystemDevice.SubDevices.Values
                .SelectMany(device => device.ParametersManager?.GetModel("DeviceParameters")?.GetConfiguration("SecurityPolicyConfiguration")?.GetParameters() ?? Enumerable.Empty<IParameter>())
                .OfType<CommonParameterTemplates.CALSecurityPolicyParameters>()
                .Select(policy => policy.LoginID).FirstOrDefault(login => !string.IsNullOrEmpty(login));
        }

        /// <summary>
        /// Attempts to log in with the stored login credentials.
        /// </summary>
        /// <returns>true if the login was succesfull</returns>
        public virtual bool TryLoginToDevice()
        {
            var result = false;

            // Without valid credentials nothing is sent, ErrorDescription is left as it was, and
            // false is returned.
            if (LoginCredential != null && LoginCredential.HasValidCredentials())
            {
                LoginCredential.ErrorDescription = string.Empty;

                // CALLoginService of the device
                object[] loginResult = OwnerDeviceBrick.ProtocolsManager.ExecuteCommunicationService("PasswordLogin", LoginCredential.LoginId, LoginCredential.Password);

                // Element 0 is the success bool; after a refusal, element 1 is read as an
                // E_SECURITY_CODE.
                if (loginResult != null && loginResult.Length > 0)
                {
                    if ((bool) loginResult[0])
                    {
                        result = true;

                        // The change service is skipped at Expert level without modification
                        // rights, or in observer mode. Because of short-circuiting,
                        // GetObserverModeInfo runs only when the first test is false, and running
                        // it also closes the session.
                        if (!(((kernel.UserLevel == KernelInterfaces.Architecture.UserLevel.Expert && !kernel.AllowModification)) || GetObserverModeInfo())
                            && OwnerDeviceBrick.SynchronousServiceExists(DefaultPasswordChangeService))
                        {
                            OwnerDeviceBrick.ExecuteSynchronousDeviceService(DefaultPasswordChangeService);
                        }
                    }
                    else
                    {
                        // Codes not listed leave ErrorDescription empty;
                        // MODBUS_CODE_INTERNAL_EXCEPTION maps to the connection-error text that
                        // DoExecute uses to stop prompting.
                        switch ((E_SECURITY_CODE) loginResult[1])
                        {
                            case E_SECURITY_CODE.MODBUS_CODE_SECURITY_PASSWORD_VERIFICATION_FAILED:
                                LoginCredential.ErrorDescription = "MODBUS_CODE_SECURITY_PASSWORD_VERIFICATION_FAILED";
                                break;
                            case E_SECURITY_CODE.MODBUS_CODE_INTERNAL_EXCEPTION:
                                LoginCredential.ErrorDescription = "MODBUS_CODE_DRIVE_CONNECTION_ERROR";
                                break;
                            case E_SECURITY_CODE.MODBUS_CODE_SECURITY_PASSWORD_ERROR:
                                LoginCredential.ErrorDescription = "MODBUS_CODE_SECURITY_PASSWORD_ERROR";
                                break;
                        }

                        // Runs after every refused login, whatever the code.
                        LoginCredential.ResetPassword();
                    }
                }
            }
            return result;
        }


        /// <summary>
        /// Gets observer mode info.
        /// </summary>
        /// <returns>Boolean</returns>
        protected bool GetObserverModeInfo()
        {
            var isObserverMode = false;
            // Element 1 is a session-opened flag; observer mode is its negation, and a missing or
            // non-bool value gives false.
            var resultData = OwnerDeviceBrick?.ProtocolsManager?.ExecuteCommunicationService("GetSessionInfo");

            if (resultData != null
                && resultData.Length > 1)
            {
                var data = resultData[1];

                if (data is bool)
                {
                    var sessionOpened = (bool) data;
                    isObserverMode = !sessionOpened;
                }
            }

            // These two calls run on every path, so checking the mode always closes the session
            // and requests a session reset, whatever was found.
            OwnerDeviceBrick?.ProtocolsManager?.ExecuteCommunicationService("CloseSession", true);
            OwnerDeviceBrick?.ProtocolsManager?.ExecuteCommunicationService("SessionResetRequired", true);
            return isObserverMode;
        }
    }
}
