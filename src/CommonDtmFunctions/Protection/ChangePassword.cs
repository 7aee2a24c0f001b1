/*
 * Lets the user change the device password through a modal panel and, when the panel reports
 * success, refreshes the protection state and applies the stored password to the drive. The
 * constructor resolves the user-functions manager by domain path and creates a ProtectionManager
 * for the owning device. ExecuteFunction shows the panel, reads back a modal outcome plus a
 * validation flag, shows a localised success or failure message, and only after a success runs the
 * locking sequence.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Security;

using ArchitectureLayer.Architecture;
using CommonDtmFunctions.Properties;
using CommonDtmShared.CommonEnums;
using RENLAVO.FM;
using RENLAVO.FM.Architecture;
using RENLAVO.SysDev.Architecture;
using CommonDtmShared.Protection;


namespace CommonDtmFunctions.Protection
{
    /// <summary>
    /// class to change password
    /// </summary>
    public class ChangePassword : FunctionService
    {
        #region variables
        private const string FUNCTION_MODEL_ID = "ChangePasswordService";
        private const string SERVICE_ID = "ChangePasswordService";
        private const string cChangePasswordScreenId = "ChangePasswordDialogBox";
        private const string cFunctionManagerBrickPath = "#FunctionModule#FunctionModule.DD.UserFunctions";
        private readonly DeviceBrick deviceBrick;
        private readonly FunctionsManagerBrick functionManager;
        private readonly ProtectionManager protectionManager;

        private const string PanelName = "Modify Password";

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="serviceOwner">owner context</param>
        public ChangePassword(IArchitectureElement serviceOwner)
            : base(SERVICE_ID, FUNCTION_MODEL_ID, serviceOwner)
        {
            // The cast throws if the owner is not a DeviceBrick, so construction fails for other
            // owners.
            deviceBrick = (DeviceBrick)serviceOwner;

            functionManager = deviceBrick.Kernel.ElementsProvider.GetElement<FunctionsManagerBrick>(deviceBrick.Kernel.DomainId + cFunctionManagerBrickPath);
            protectionManager = new ProtectionManager(deviceBrick);            
        }

        #endregion

        #region methods

        /// <summary>
        /// show change password function GUI
        /// </summary>        
        protected override bool ExecuteFunction()
        {
            // Stays false for a missing manager, a cancelled panel, a malformed result or a failed
            // validation.
            bool retVal = false;

            if (functionManager != null)
            {
                // Send Display Panel and wait for completion
                object[] results = functionManager.DisplayComplexDialogBox(cChangePasswordScreenId, PanelName, new object());

                // Accepts only a result of at least two elements whose first is
                // ModalResult.Success and whose second is a bool; for example {Success, true}
                // shows the success message and returns true, {Success, false} shows the failure
                // message and returns false, and a cancelled panel shows nothing.
                if (results != null && results.Length > 1 && ((ModalResult)results[0] == ModalResult.Success) && (results[1] is bool))
                {
                    // Update language name
                    CultureInfo userUICulture = kernel.ServicesManager.GetUICulture();
                    if (userUICulture != null)
                    {
                        // Set before the resource strings below are read, so the message follows
                        // the user's language.
                        Resource.Culture = userUICulture;
                    }
                    
                    if ((bool)results[1])//parameter validation is success, write successfully message, close the function
                    {
                        MsgConf msgConfig = new MsgConf(MsgIco.Information, MsgStyle.Buttons_OK, MsgBt.Button_OK, Resource.TITLE_CHANGE_PASSWORD);                        
                        List<string> messageLines = new List<string>() { Resource.PASSWORD_MODIFICATION_SUCCESS };
                        functionManager.DisplayMessageDialogBox(msgConfig, messageLines);
                        retVal = true;
                    }
                    else//password change failure
                    {
                        MsgConf msgConfig = new MsgConf(MsgIco.Information, MsgStyle.Buttons_OK, MsgBt.Button_OK, Resource.TITLE_CHANGE_PASSWORD);                        
                        List<string> messageLines = new List<string>() { Resource.PASSWORD_MODIFICATION_FAILED };
                        functionManager.DisplayMessageDialogBox(msgConfig, messageLines);                        
                    }
                }
            }

            // The locking sequence runs only after a successful change, in this order: refresh the
            // locking status, read the password back through the protection manager, then lock or
            // unlock the drive with it.
            if (retVal)
            {
                protectionManager.UpdateLockingStatus();               
                SecureString password = protectionManager.ReadPassword();
                protectionManager.LockUnlockDrive(password);
            }
            return retVal;
        }

        #endregion 
    }
}
