/*
 * Serves the password modification dialog through the same request routing as the generic CAL
 * presenter. Get requests return the password policy rules or the error description of the default
 * LoginCredentialInfo, clear that description, or return the list from the kernel's
 * "PasswordPerimeterService". Other get ids fall back to the base, which answers drive image,
 * credential and IsPS3FDT queries. The "SetPasswordToLoginCredentials" set request writes the
 * current and new passwords into the default LoginCredentialInfo. That object comes from the
 * "CALLoginCredentials" collection, which the login dialog presenter also updates.
 */
using ArchitectureLayer.SecureCommunication;
using KernelInterfaces.Techno;
using Tools.CyberSecurity;
using UIMessagesLibrary.UISpecificMessages;

namespace SecureCommunicationPresenter.Dialogs
{
    /// <summary>
    /// Business presenter for password modification dialog
    /// </summary>
    public class ModifyCALPasswordBusinessPresenter : CALDialogGenericBusinessPresenter
    {
        #region Public Methods

        /// <summary>
        /// Initializes the Presenter.
        /// </summary>
        /// <returns><c>True</c> if initialization suceeds; otherwise, returns <c>false</c>.</returns>
        public override bool InitializePresenter(string id)
        {
            // panelId is assigned before base initialization runs. The base result is discarded,
            // so this method returns true whether or not the base succeeds.
            panelId = id;
            base.InitializePresenter(panelId);

            return true;
        }

        /// <summary>
        /// Release does nothing besides reporting success and does not call the base release.
        /// </summary>
        public override bool ReleasePresenter()
        {
            return true;
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// Gets the info value as asked by the parent module
        /// </summary>
        /// <param name="getInfoRequest">Information Id</param>
        /// <returns>Object Info value</returns>
        protected override UiResponseMessage GetInfoValue(GetInfoRqst getInfoRequest)
        {
            UiResponseMessage response = null;
            // Each id handled here answers with a new GetInfoRsp that echoes the request's InfoId.
            switch (getInfoRequest.InfoId)
            {
                case "GetPasswordPolicy":
                    response = new GetInfoRsp(panelId) { Value = PasswordPolicyCredentials(), InfoId = getInfoRequest.InfoId };
                    break;
                case "GetErrorMessage":
                    response = new GetInfoRsp(panelId) { Value = GetErrorDescription(), InfoId = getInfoRequest.InfoId };
                    break;
                case "ClearErrorMessage":
                    response = new GetInfoRsp(panelId) { Value = ClearErrorDescription(), InfoId = getInfoRequest.InfoId };
                    break;
                case "GetPasswordPerimeter":
                    response = new GetInfoRsp(panelId) { Value = GetPasswordPerimeter(), InfoId = getInfoRequest.InfoId };
                    break;
                default:
                    response = base.GetInfoValue(getInfoRequest);
                    break;
            }
            return response;
        }

        /// <summary>
        /// Writes an empty string rather than null and returns true even when no credential info is
        /// found.
        /// </summary>
        private object ClearErrorDescription()
        {
            LoginCredentialInfo loginCredentialInfo = GetLoginCredentialInfo();
            if (loginCredentialInfo != null)
                loginCredentialInfo.ErrorDescription = "";
            return true;
        }

        /// <summary>
        /// Allow to send info to the presenter 
        /// </summary>
        /// <param name="setInfoRequest">Information Id</param>
        /// <returns>SetInfoRspe</returns>
        protected override UiResponseMessage SetInfoValue(SetInfoRqst setInfoRequest)
        {
            UiResponseMessage setInfoResponse = null;
            SetInfoRsp response = new SetInfoRsp(panelId);
            // For this id, a value that is not a non-empty object array leaves setInfoResponse
            // null. Other ids go to the base, which returns null.
            if (setInfoRequest.InfoId == "SetPasswordToLoginCredentials")
            {
                if (setInfoRequest.Value is object[] arguments && arguments.Length > 0)
                {
                    // Extract password from credential information
                    GUILibraryInterfaces.Common.CredentialInformation credentialinfo = arguments[0] as GUILibraryInterfaces.Common.CredentialInformation;
                    SetPasswordInfoToLoginCredentials(credentialinfo);
                    response.InfoId = setInfoRequest.InfoId;
                    response.Success = true;
                    setInfoResponse = response;
                }
            }
            else
                setInfoResponse = base.SetInfoValue(setInfoRequest);

            return setInfoResponse;
        }

        private void SetPasswordInfoToLoginCredentials(GUILibraryInterfaces.Common.CredentialInformation credentialinfo)
        {
            if(credentialinfo != null)
            {
                LoginCredentialInfo loginCredentialInfo = GetLoginCredentialInfo();

                if (loginCredentialInfo != null)
                {
                    // Null fields are skipped, so a request can update the current password, the
                    // new password, both or neither.
                    if (credentialinfo.Password != null)
                        loginCredentialInfo.SetPassword(credentialinfo.Password);
                    if (credentialinfo.NewPassword != null)
                        loginCredentialInfo.SetNewPassword(credentialinfo.NewPassword);
                }
            }
        }

        private string GetErrorDescription()
        {
            // Yields null when no credential info is available.
            return GetLoginCredentialInfo()?.ErrorDescription;
        }

        private CredentialRules PasswordPolicyCredentials()
        {
            return GetLoginCredentialInfo()?.LoginCredentialRules;
        }

        private object[] GetPasswordPerimeter()
        {
            object[] result = null;
            // The service is called with an empty argument array.
            object[] passwordPerimeterRegistered = kernel.ServicesManager.ExecuteInternalService("PasswordPerimeterService", new object[0]);

            // A null or empty service result returns null, not an empty array.
            if (passwordPerimeterRegistered != null && passwordPerimeterRegistered.Length >= 1)
            {
                // The value is already an object[], so this hands back the same array the service
                // returned.
                var perimeterRules = passwordPerimeterRegistered as object[];
                result = perimeterRules;
            }
            return result;
        }

        #endregion

    }
}
