/*
 * Shows a password creation dialog through the function manager and reports whether the user
 * confirmed it. The constructor resolves the function manager only when the owner is a
 * SystemDeviceBrick; otherwise DoExecute shows nothing and returns false. The dialog's answer
 * either marks success or opens a second validation view, whose outcome does not change the
 * result.
 */
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using GUILibraryInterfaces.DialogBox;
using RENLAVO.FM.Architecture;
using RENLAVO.SysDev.Architecture;
using System;
using System.Windows.Forms;

namespace CommonDtmServices.Password
{
    public class DeviceConversionPasswordService : SynchronousService
    {
        private const string ServiceId = "DeviceConversionPasswordService";
        private readonly FunctionsManagerBrick _functionManager;
        private const string FunctionManagerBrickPath = "#FunctionModule#FunctionModule.DD.UserFunctions";

        public DeviceConversionPasswordService(IArchitectureElement serviceOwner) : base(ServiceId, (ArchitectureLayer.Services.IServiceOwner)serviceOwner)
        {
            if (serviceOwner is SystemDeviceBrick systemDevice)
            {
                // The element id is the kernel's domain id followed by the fixed path, so the
                // lookup stays within the owner's domain.
                _functionManager = systemDevice.Kernel.ElementsProvider.GetElement<FunctionsManagerBrick>(systemDevice.Kernel.DomainId + FunctionManagerBrickPath);
            }
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            bool isSuccess = false;
            try
            {
                string errorMessage = string.Empty;
                string password = string.Empty;
                // Expects at least three arguments: the key event, the creation view name and the
                // validation view name. Fewer arguments, or a null array, throw, and the catch
                // below turns that into false.
                KeyEventArgs keyEvent = arguments[0] as KeyEventArgs;
                string passwordCreationView = arguments[1] as string;
                string passwordValidationView = arguments[2] as string;
                // The optional fourth argument pre-fills the password; otherwise it stays empty.
                if (arguments.Length > 3)
                    password = arguments[3] as string;

                if (_functionManager != null)
                {
                    object[] complexDialogueResponse = _functionManager.DisplayComplexDialogBox(passwordCreationView, errorMessage, keyEvent, password);
                    // Index 0 holds the dialog button; if that cast or the later one fails, the
                    // exception is caught and the result is false.
                    if ((DialogBoxResult)complexDialogueResponse[0] == DialogBoxResult.Msgb1_Ok)
                    {
                        object[] response = (object[])complexDialogueResponse[1];
                        // The inner array carries two flags. Index 0 means apply and close, and
                        // index 1 means show the validation view. A shorter array leaves the
                        // result false.
                        if (response.Length >= 2)
                        {
                            // When index 0 is false and index 1 is true, the validation view
                            // opens, but the result stays false.
                            if (Convert.ToBoolean(response[0]))
                            {
                                //Close form and apply the params
                                isSuccess = true;
                            }
                            else if (Convert.ToBoolean(response[1]))
                            {
                                //Show the validation view
                                _functionManager.DisplayComplexDialogBox(passwordValidationView, errorMessage, keyEvent);
                            }
                        }
                    }
                }
                return new object[] { isSuccess };
            }
            catch (Exception)
            {
                //No operation
                return new object[] { isSuccess };
            }
        }
    }
}
