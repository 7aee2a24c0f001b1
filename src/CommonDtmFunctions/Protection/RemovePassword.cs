/*
 * Removes the password stored in the drive through a modal panel and keeps the protection
 * manager's locking status current. The constructor builds a ProtectionManager for the owning
 * device and finds the user-functions manager under the domain id. ExecuteFunction shows the
 * removal panel, reads its modal outcome and validation flag, shows a localised success or failure
 * message, and returns true only for a validated removal. The locking status is refreshed at the
 * end on every path.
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
    /// Function to remove password which is stored in drive
    /// </summary>
    public class RemovePassword : FunctionService
    {
        #region Variables
        public const string FUNCTION_MODEL_ID = "RemovePasswordService";
        public const string SERVICE_ID = "RemovePasswordService";
        private const string cRemovePasswordScreenId = "RemovePasswordDialogBox";
        private const string cFunctionManagerBrickPath = "#FunctionModule#FunctionModule.DD.UserFunctions";

        private const string PanelName = "Remove Password";

        private readonly DeviceBrick deviceBrick;
        private readonly FunctionsManagerBrick functionManager;
        private readonly ProtectionManager protectionManager;
        #endregion

        #region Constructor
        /// <summary>
        /// constructs a/an <see cref="RemovePassword"/> object
        /// </summary>
        /// <param name="serviceOwner">owner context</param>
        public RemovePassword(IArchitectureElement serviceOwner)
            : base(SERVICE_ID, FUNCTION_MODEL_ID, serviceOwner)
        {
            // Throws if the owner is not a DeviceBrick.
            deviceBrick = (DeviceBrick)serviceOwner;
            protectionManager = new ProtectionManager(deviceBrick); 
            functionManager = deviceBrick.Kernel.ElementsProvider.GetElement<FunctionsManagerBrick>(deviceBrick.Kernel.DomainId + cFunctionManagerBrickPath);
        }
        #endregion
        #region Methods

        /// <summary>
        /// removes the password to system
        /// </summary>
        /// <returns> returns if the password is removed successfully or not </returns>
        protected override bool ExecuteFunction()
        {
            // False for a missing manager, a cancelled panel, a malformed result or a failed
            // removal.
            bool retVal = false;
            if (functionManager != null)
            {
                // Send Display Panel and wait for completion
                object[] results = functionManager.DisplayComplexDialogBox(cRemovePasswordScreenId, PanelName, new object());
                // Requires at least two elements, with ModalResult.Success first and a bool
                // second; {Success, true} means the removal was validated, {Success, false} that
                // it failed, and anything else shows no message.
                if (results != null && results.Length > 1 && ((ModalResult)results[0] == ModalResult.Success) && (results[1] is bool))
                {
                    // Update language name
                    CultureInfo userUICulture = kernel.ServicesManager.GetUICulture();
                    if (userUICulture != null)
                    {
                        // Set before the message strings are read, so they follow the user's
                        // language; a null culture keeps the current one.
                        Resource.Culture = userUICulture;
                    }
                    
                    if ((bool)results[1] )//validation is success
                    {
                        // After a validated removal the locking status is refreshed before the
                        // success message, and then once more at the end of the method.
                        protectionManager.UpdateLockingStatus();
                        MsgConf msgConfig = new MsgConf(MsgIco.Information, MsgStyle.Buttons_OK, MsgBt.Button_OK, Resource.TITLE_REMOVE_PASSWORD);                       
                        List<string> messageLines = new List<string>() { Resource.PASSWORD_DELETION_SUCCESS };
                        functionManager.DisplayMessageDialogBox(msgConfig, messageLines);                        
                        retVal = true;
                    }
                    else//Password deletion failure
                    {
                        MsgConf msgConfig = new MsgConf(MsgIco.Information, MsgStyle.Buttons_OK, MsgBt.Button_OK, Resource.TITLE_REMOVE_PASSWORD);                        
                        List<string> messageLines = new List<string>() { Resource.PASSWORD_DELETE_FAILED };
                        functionManager.DisplayMessageDialogBox(msgConfig, messageLines);                                                
                    }
                }
            }
            // Runs on every path, including a missing manager or a cancelled panel, so the locking
            // status is re-read whether or not a password was removed.
            protectionManager.UpdateLockingStatus(); 
            return retVal;
        }
        #endregion
    }
}
