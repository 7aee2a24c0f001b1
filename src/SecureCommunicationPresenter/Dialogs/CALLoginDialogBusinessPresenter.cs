/*
 * Handles the "UpdateCredentialInfo" set request by copying the user name and password from a
 * CredentialInformation value into the default LoginCredentialInfo, which the base class reads
 * from the "CALLoginCredentials" kernel element and registers a new collection for when none
 * exists. Every other set request goes to the base, which answers null.
 */
using ArchitectureLayer.SecureCommunication;
using KernelInterfaces.Techno;
using UIMessagesLibrary.UISpecificMessages;

namespace SecureCommunicationPresenter.Dialogs
{
    /// <summary>
    /// Business presenter for login dialog
    /// </summary>
    public class CALLoginDialogBusinessPresenter : CALDialogGenericBusinessPresenter
    {
        #region Private Methods

        /// <summary>
        /// Allow to send info to the presenter 
        /// </summary>
        /// <param name="setInfoRequest">Information Id</param>
        /// <returns>SetInfoRspe</returns>
        protected override UiResponseMessage SetInfoValue(SetInfoRqst setInfoRequest)
        {
            UiResponseMessage setInfoResponse = null;
            SetInfoRsp response = new SetInfoRsp(panelId);
            // A null request or any other id takes the else branch, so only this id produces a
            // SetInfoRsp.
            if (setInfoRequest?.InfoId == "UpdateCredentialInfo")
            {
                response.Success = UpdateCredentialInformation(setInfoRequest.Value);
                response.InfoId = setInfoRequest.InfoId;
                setInfoResponse = response;
            }
            else
                setInfoResponse = base.SetInfoValue(setInfoRequest);

            return setInfoResponse;
        }

        private bool UpdateCredentialInformation(object arguments)
        {
            bool result = false;

            // Any value that is not a CredentialInformation, null included, leaves the stored
            // credentials untouched and reports false.
            if (arguments is GUILibraryInterfaces.Common.CredentialInformation credentialInfo)
            {
                LoginCredentialInfo loginCredentialInfo = GetLoginCredentialInfo();
                if (loginCredentialInfo != null)
                {
                    loginCredentialInfo.LoginId = credentialInfo.UserName;
                    // The password goes through SetPassword while the login id is assigned
                    // directly.
                    loginCredentialInfo.SetPassword(credentialInfo.Password);
                    result = true;
                }
            }
            return result;
        }


        #endregion
    }
}
