/*
 * Runs an interactive password change for the first CAL login credential. It shows a
 * modify-password dialog and sends the entered login, current password and new password to the
 * device through the protocols manager's "PasswordLoginChange" communication service. After each
 * rejected attempt it shows the dialog again, with an error key stored on the credential. When the
 * device accepts, the new password is applied to the credential and a confirmation dialog is
 * shown. Cancelling hands the decision to UserCancelsChangePasswordOperation, and DoExecute
 * returns a one-element array holding the success flag.
 */
using System;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.SecureCommunication;
using ArchitectureLayer.Services;
using RENLAVO.FM;
using RENLAVO.SysDev.Architecture;
using GUILibraryInterfaces.DialogBox;
using static QuaveFen.ModbusSecurityManager;

namespace RENLAVO.SysDev.System.SecureCommunication
{
    public class CALPasswordChangeService : SynchronousService
    {
        private const string ServiceId = "CALPasswordChangeService";

        /// <summary>
        /// Set from the owner with 'as', so it holds null when the owner is of any other type.
        /// </summary>
        protected SystemDeviceBrick SystemDevice;

        /// <summary>
        /// Holds the first entry of the "CALLoginCredentials" collection for the current run. Its
        /// LoginId, Password and NewPassword feed ChangePassword, and its ErrorDescription carries
        /// the message key of the last failure.
        /// </summary>
        protected LoginCredentialInfo LoginCredentialInfo;

        public CALPasswordChangeService(IServiceOwner serviceOwner) : base(ServiceId, serviceOwner)
        {
            SystemDevice = serviceOwner as SystemDeviceBrick;
        }

        /// <summary>
        /// When arguments[0] is present it must be a bool saying whether the current password is
        /// asked for; it goes to the dialog and to the cancel handler. An exception ends the run
        /// and returns success as it stood at that moment, without rethrowing.
        /// </summary>
        protected override object[] DoExecute(params object[] arguments)
        {
            bool success = false;
            bool currentPasswordRequired = false;
            try
            {
                if (arguments != null && arguments.Length > 0)
                {
                    currentPasswordRequired = (bool)arguments[0];
                }
                var loginCredentialInfoCollection = kernel.ElementsProvider.GetElement<LoginCredentialInfoCollection>("CALLoginCredentials");
                // A missing collection or a missing first entry skips every dialog, so the service
                // returns false.
                LoginCredentialInfo = loginCredentialInfoCollection?.GetLoginCredentialInfo(0);
                if (LoginCredentialInfo != null)
                {
                    // Clears any key left from an earlier run, so the first display shows no
                    // error.
                    LoginCredentialInfo.ErrorDescription = string.Empty;
                    // The dialog is shown again after every rejected attempt, with
                    // ErrorDescription set for the failure. A null dialog result ends the loop
                    // without success.
                    while (!success)
                    {
                        //Display Modify Password Dialog

                        var result = SystemDevice.FunctionManager?.DisplayComplexDialogBoxNoBorder("CALModifyPasswordDialog", currentPasswordRequired);

                        if (result != null)
                        {
                            // result[0] is the button pressed; any value other than Ok is handled
                            // as a cancel.
                            if ((DialogBoxResult)result[0] == DialogBoxResult.Ok)
                            {//ok button
                                // Sends the values the dialog left on the shared credential.
                                var outcome = ChangePassword(LoginCredentialInfo.LoginId, LoginCredentialInfo.Password, LoginCredentialInfo.NewPassword);
                                // A reply with fewer than two elements changes nothing, so the
                                // dialog is shown again with the previous error key.
                                if (outcome != null && outcome.Length > 1)
                                {
                                    success = (bool)outcome[0];
                           
                                    if (success)
                                    {
                                        // The new password is committed to the credential only
                                        // after the device accepted it.
                                        LoginCredentialInfo.ApplyPassword();
                                        SystemDevice?.FunctionManager?.DisplayComplexDialogBoxNoBorder("CALPasswordChangeConfirmationDialog");
                                    }
                                    else
                                    {
                                        // outcome[1] picks the message key for the next display.
                                        // Example: a null device reply becomes
                                        // SECURITY_MODBUS_EXCEPTION_CATCHED in ChangePassword and
                                        // shows MODBUS_CODE_DRIVE_CONNECTION_ERROR. A code not
                                        // listed keeps the previous key.
                                        var returnCode = (E_SECURITY_CODE)outcome[1];
                                        switch (returnCode)
                                        {
                                            case E_SECURITY_CODE.SECURITY_MODBUS_ERROR_CODE_ERROR:
                                                LoginCredentialInfo.ErrorDescription = "MODBUS_CODE_SECURITY_PASSWORD_VERIFICATION_FAILED";
                                                break;
                                            case E_SECURITY_CODE.SECURITY_MODBUS_EXCEPTION_CATCHED:
                                                LoginCredentialInfo.ErrorDescription = "MODBUS_CODE_DRIVE_CONNECTION_ERROR";
                                                break;
                                            case E_SECURITY_CODE.SECURITY_MODBUS_ERROR_PASSWORD_INCORRECT:
                                                LoginCredentialInfo.ErrorDescription = "MODBUS_CODE_SECURITY_PASSWORD_ERROR";
                                                break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Any non-Ok button ends the loop, and the cancel handler's answer
                                // is returned as success.
                                success = UserCancelsChangePasswordOperation(currentPasswordRequired);
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }

                }
            }
            catch (Exception)
            {
            }
            return new object[] { success };

        }

        /// <summary>
        /// With currentPasswordRequired true, the method returns false without asking. Otherwise it
        /// shows "CALPasswordDoItLaterSafetyDialog": Ok returns true, so DoExecute reports success
        /// even though the password was not changed. Any other answer, or no dialog result, returns
        /// false. The method is virtual, so derived services can replace this choice.
        /// </summary>
        protected virtual bool UserCancelsChangePasswordOperation(bool currentPasswordRequired=false)
        {
            bool digitalInstanceCompatibilityNotSolved = false;
            if (!currentPasswordRequired)
            {
                // We do not ask the user if they really want to cancel if the password
                // change operation is trigger at startup or when sub-device is connected.
                // Interactive / non-interactive FDT needs to know right away.
                var result = SystemDevice?.FunctionManager?.DisplayComplexDialogBoxNoBorder("CALPasswordDoItLaterSafetyDialog");
                if (result != null)
                {
                    digitalInstanceCompatibilityNotSolved = (DialogBoxResult)result[0] == DialogBoxResult.Ok;
                }
            }
            return digitalInstanceCompatibilityNotSolved;
        }
        
        /// <summary>
        /// Turns a null communication reply into {false, SECURITY_MODBUS_EXCEPTION_CATCHED}, so
        /// DoExecute gets a flag and a code to read in that case too.
        /// </summary>
        private object[] ChangePassword(string loginId, global::System.Security.SecureString oldPassSecureString, 
            global::System.Security.SecureString newPassSecureString)
        {
            object[] retVal = SystemDevice.ProtocolsManager.ExecuteCommunicationService("PasswordLoginChange", new object[] { loginId, oldPassSecureString, newPassSecureString });
            if (retVal == null)
            {
                retVal = new object[] { false, E_SECURITY_CODE.SECURITY_MODBUS_EXCEPTION_CATCHED };
            }
            return retVal;
        }

    }
}
