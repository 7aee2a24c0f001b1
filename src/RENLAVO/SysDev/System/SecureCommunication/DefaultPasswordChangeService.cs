/*
 * Checks after login whether the drive's user policy asks for a password change and, if the user
 * agrees, runs the CAL password change service until it reports success. DoExecute calls
 * PasswordResetRequested, which fetches the policy through the protocols manager and attaches it
 * to the credentials stored under "CALLoginCredentials". It then asks the user through dialogs,
 * and only a Yes answer leads to the change. It relies on those credentials already being
 * registered, which LoginManagerService does before it runs this service. The result is one bool,
 * false when no change was asked for or made.
 */
using RENLAVO.SysDev.Architecture;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.System.SecureCommunication;
using RENLAVO.SysDev.Properties;
using GUILibraryInterfaces.DialogBox;

namespace RENLAVO.SysDev.System.SecureCommunication
{
    public class DefaultPasswordChangeService : SynchronousService
    {
        protected IDeviceBrick OwnerDeviceBrick;

        private const string _ServiceID = "DefaultPasswordChangeService";

        /// <summary>
        /// Owner as SystemDeviceBrick; when the owner is another type this is null and neither the
        /// dialogs nor the change service run.
        /// </summary>
        protected SystemDeviceBrick SystemDevice;

        /// <summary>
        /// Password change service.
        /// </summary>
        protected readonly string CALPasswordChangeService = "CALPasswordChangeService";

        public DefaultPasswordChangeService(IServiceOwner serviceOwner)
            : base(_ServiceID, serviceOwner)
        {
            SystemDevice = serviceOwner as SystemDeviceBrick;
            OwnerDeviceBrick = serviceOwner as IDeviceBrick;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            var result = false;

            if (PasswordResetRequested())
            {
                if (SystemDevice != null
                    && SystemDevice.FunctionManager != null
                    && OwnerDeviceBrick.SynchronousServiceExists(CALPasswordChangeService))
                {
                    // Repeats the change service until its first result is true; a null or empty
                    // result leaves result false, so the service is called again.
                    do
                    {
                        object[] resultData = OwnerDeviceBrick.ExecuteSynchronousDeviceService(CALPasswordChangeService);
                        if (resultData != null && resultData.Length > 0)
                        {
                            // The first element is cast directly, so the change service must
                            // return a bool there.
                            result = (bool) resultData [0];
                        }
                    }
                    while (!result);
                }
            }

            return new object[] {result};
        }

        private bool PasswordResetRequested()
        {
            var result = false;
            var isDialogDisplayed = false;

            // The first element is expected to be the CredentialRules object; any other type
            // leaves the rules null and no dialog is shown.
            object[] resultData = SystemDevice.ProtocolsManager.ExecuteCommunicationService("GetSecurityUserPolicy");
            object[] dialogResult = null;

            if (resultData != null && resultData.Length > 0)
            {
                // Reads the credentials that the login service stored for SlotId.None in the
                // shared collection.
                var credentials = kernel.ElementsProvider.GetElement<ArchitectureLayer.SecureCommunication.LoginCredentialInfoCollection>(
                        "CALLoginCredentials").GetLoginCredentialInfo(ArchitectureLayer.SecureCommunication.SlotId.None);

                if (credentials != null && credentials.HasValidCredentials())
                {
                    credentials.LoginCredentialRules = resultData[0] as Tools.CyberSecurity.CredentialRules;

                    if (credentials.LoginCredentialRules != null)
                    {
                        if (credentials.LoginCredentialRules.PasswordResetRequested
                            || credentials.LoginCredentialRules.DefaultPasswordUsed)
                        {
                            if (SystemDevice != null
                                && SystemDevice.FunctionManager != null)
                            {

                                do
                                {
                                    // DefaultPasswordUsed is tested first, so when both flags are
                                    // set the default-password dialog is shown, not the
                                    // policy-update one.
                                    if (credentials.LoginCredentialRules.DefaultPasswordUsed)
                                    {
                                        dialogResult = SystemDevice.FunctionManager.DisplayComplexDialogBoxNoBorder("CALPasswordResetConfirmDialog");
                                    }
                                    else if (credentials.LoginCredentialRules.PasswordResetRequested)
                                    {
                                        dialogResult = SystemDevice.FunctionManager.DisplayComplexDialogBoxNoBorder("CALPolicyUpdatePwdResetConfirmDialog",
                                            Resources.Message_Title_PwdPolicyUpdateMsg, Resources.Message_PwdPolicyUpdateMsg);
                                    }

                                    // A null dialog result ends the loop without a reset.
                                    if (dialogResult != null)
                                    {
                                        // Yes sets result and marks the prompt as handled, which
                                        // ends the loop with a reset to perform.
                                        result = (DialogBoxResult) dialogResult[0] == DialogBoxResult.Yes;

                                        isDialogDisplayed = true;

                                        // Declining leads to the safety dialog; only Yes there ends
                                        // the loop, any other answer shows the reset prompt again.
                                        if (!result)
                                        {
                                            var resultDialogBox = SystemDevice.FunctionManager.DisplayComplexDialogBoxNoBorder("CALPasswordDoItLaterSafetyDialog");

                                            // A null result from the safety dialog leaves the
                                            // handled flag true, so the loop ends with result
                                            // false and no reset.
                                            if (resultDialogBox != null)
                                            {
                                                isDialogDisplayed = (DialogBoxResult) resultDialogBox[0] == DialogBoxResult.Yes;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        break;
                                    }
                                } while (!isDialogDisplayed);
                            }
                        }
                    }
                }
            }
            // true only when the last reset prompt was answered Yes.
            return result;
        }
    }
}
