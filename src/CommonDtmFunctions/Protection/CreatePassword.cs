/*
 * Lets the user create a device password through a modal panel and, after a reported success,
 * brings the drive's protection in line with the new password. The constructor finds the
 * user-functions manager under the domain id and builds a ProtectionManager for the owning device.
 * ExecuteFunction shows the creation panel, checks its two-part result, shows a localised message
 * for success or failure, and returns true only for a validated creation.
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
    /// Function to create a password
    /// </summary>
    public class CreatePassword : FunctionService
    {
        #region variables
        private const string FUNCTION_MODEL_ID = "CreatePasswordService";
        private const string SERVICE_ID = "CreatePasswordService";
        private const string PANEL_ID = "Create Password";
        private const string cCreatePasswordScreenId = "CreatePasswordDialogBox";
        private const string cFunctionManagerBrickPath = "#FunctionModule#FunctionModule.DD.UserFunctions";
        private readonly DeviceBrick deviceBrick;
        private readonly FunctionsManagerBrick functionManager;
        private readonly ProtectionManager protectionManager;
      
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="serviceOwner"> owner context</param>
        public CreatePassword(IArchitectureElement serviceOwner)
            : base(SERVICE_ID, FUNCTION_MODEL_ID, serviceOwner)
        {
            // Throws if the owner is not a DeviceBrick.
            deviceBrick = (DeviceBrick)serviceOwner;

            functionManager = deviceBrick.Kernel.ElementsProvider.GetElement<FunctionsManagerBrick>(deviceBrick.Kernel.DomainId + cFunctionManagerBrickPath);
            protectionManager = new ProtectionManager(deviceBrick); 
        }

        #endregion

        #region methods

        /// <summary>
        /// calls the default panel
        /// </summary>        
        protected override bool ExecuteFunction()
        {
            // False unless the panel both closed with success and reported a validated password.
            bool retVal = false;

            if (functionManager != null)
            {
                // Send Display Panel and wait for completion
                object[] results = functionManager.DisplayComplexDialogBox(cCreatePasswordScreenId, PANEL_ID, new object());

                // The panel must return at least two elements: ModalResult.Success first and a
                // bool second; for instance {Success, false} leads to the failure message, while a
                // null result or any other modal outcome skips all messages.
                if (results != null && results.Length > 1 && ((ModalResult)results[0] == ModalResult.Success) && (results[1] is bool))
                {
                    // Update language name
                    CultureInfo userUICulture = kernel.ServicesManager.GetUICulture();
                    if (userUICulture != null)
                    {
                        // Applied before reading titles and texts from the resources, so the
                        // message is shown in the user's language; a null culture leaves the
                        // current one unchanged.
                        Resource.Culture = userUICulture;
                    }
                    
                    if ((bool)results[1])//parameter validation is success 
                    {
                        MsgConf msgConfig = new MsgConf(MsgIco.Information, MsgStyle.Buttons_OK, MsgBt.Button_OK, Resource.TITLE_CREATE_PASSWORD);                        
                        List<string> messageLines = new List<string>() { Resource.PASSWORD_CREATE_SUCCESS };
                        functionManager.DisplayMessageDialogBox(msgConfig, messageLines);
                        retVal = true;
                    }
                    else//password create failure
                    {
                        MsgConf msgConfig = new MsgConf(MsgIco.Information, MsgStyle.Buttons_OK, MsgBt.Button_OK, Resource.TITLE_CREATE_PASSWORD);                        
                        List<string> messageLines = new List<string>() { Resource.PASSWORD_CREATE_FAILED };
                        functionManager.DisplayMessageDialogBox(msgConfig, messageLines);                        
                    }
                }
            }

            // Only after a successful creation: refresh the locking status first, then read the
            // password through the protection manager and use it to lock or unlock the drive.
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
