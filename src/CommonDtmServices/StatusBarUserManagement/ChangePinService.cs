/*
 * Runs the PIN-change flow for the logged-in device user. It shows "ChangePinDialog" in a loop and
 * sends the entered user name, current PIN and new PIN to the device through the "ChangePin"
 * communication service. On failure it writes the returned security code's name into
 * ErrorDescription and shows the dialog again. A success shows an information message and ends the
 * loop. The caller gets a one-element array with the final flag, since exceptions are caught, and
 * the owner must be a SystemDeviceBrick.
 */
using ArchitectureLayer.Services;
using CommonDtmShared.AdminTab;
using RENLAVO.SysDev.Architecture;
using System;
using System.Security;
using static QuaveFen.ModbusSecurityManager;
using GUILibraryInterfaces.DialogBox;

namespace CommonDtmServices.StatusBarUserManagement
{

    /// <inheritdoc />
    /// <summary>
    /// Change Pin Service
    /// </summary>
    public class ChangePinService : SynchronousService
    {
		private const string ServiceId = "ChangePinService"; 

		/// <summary>
        /// System Device Reference
        /// </summary>
        protected SystemDeviceBrick SystemDevice;

        /// <inheritdoc />
        /// <summary>
        /// Change Pin Service
        /// </summary>
        public ChangePinService(IServiceOwner serviceOwner)
            : base(ServiceId, serviceOwner)
        {
            // Null when the owner is not a SystemDeviceBrick; DoExecute then throws on first use
            // and its catch returns { false }.
            SystemDevice = serviceOwner as SystemDeviceBrick;
        }

        /// <inheritdoc />
        /// <summary>
        /// Change Pin Service
        /// </summary>
        protected override object[] DoExecute(params object[] arguments)
        {
            var passwordChangeSuccessful = false;
            // Passed to the dialog as its first input argument; the set-PIN flow passes false
            // here.
            var isComplexPattern = true;
            try
            {
                var pinManagementData = new PinManagementData { ErrorDescription = string.Empty };

                if (pinManagementData == null) return null;

                var inputArguments = new object[] { isComplexPattern, pinManagementData };
                // Keeps reopening the dialog until success, until the dialog reports None with a
                // bool, which ends it early, or until no dialog result is returned.
                while (!passwordChangeSuccessful)
                {
					//Display the complex dialog box for changing the PIN.
					var returnArguments = SystemDevice.FunctionManager?.DisplayComplexDialogBoxNoBorder("ChangePinDialog", inputArguments);

					// Validate the PinManagementData from the result of the DialogBox
					if (returnArguments != null)
                    {
						// The dialog reply is expected as returnArguments[0] = object[] {
						// DialogBoxResult, payload }; any other shape skips to the integer check
						// below.
						if ((returnArguments[0] is object[]) && (((object[])returnArguments[0]).Length >= 2) && (((object[])returnArguments[0])[0] is DialogBoxResult))
						{
							switch ((DialogBoxResult)(((object[])returnArguments[0])[0]))
							{
								case DialogBoxResult.Ok:
									{
										if (((object[])returnArguments[0])[1] is PinManagementData)
										{
											// From here on, error descriptions are written to the
											// returned object, while inputArguments still refers
											// to the one created above.
											pinManagementData = ((object[])returnArguments[0])[1] as PinManagementData;
										}
										var returnedArguments = ChangePin(pinManagementData.UserName, pinManagementData.CurrentPin, pinManagementData.NewPin);
										// A usable device reply has at least two elements, a bool
										// success flag at index 0 and a security code at index 1;
										// any other reply reopens the dialog unchanged.
										if (returnedArguments != null && returnedArguments.Length > 1 && returnedArguments[0] is bool)
										{
											passwordChangeSuccessful = (bool)returnedArguments[0];
											if (passwordChangeSuccessful)
											{
												RENLAVO.FM.MsgConf msgConf = new RENLAVO.FM.MsgConf(RENLAVO.FM.MsgIco.Info, RENLAVO.FM.MsgStyle.InformationModal, RENLAVO.FM.MsgBt.Ok, Properties.Resources.Success_TITLE);

												SystemDevice.functionManager.DisplayMessageDialogBox(msgConf, new System.Collections.Generic.List<string>() { Properties.Resources.SuccessMessageForPin });
												// The flag is now true, so this continue leaves the
												// loop and { true } is returned.
												continue;
											}
											else
											{
												// Each listed failure code stores its own enum name
												// as ErrorDescription, e.g. a connection error
												// stores "MODBUS_CODE_DRIVE_CONNECTION_ERROR", and
												// the dialog reopens.
												switch ((E_SECURITY_CODE)returnedArguments[1])
												{  
													case E_SECURITY_CODE.MODBUS_CODE_SECURITY_PASSWORD_VERIFICATION_FAILED:
														pinManagementData.ErrorDescription = nameof(E_SECURITY_CODE.MODBUS_CODE_SECURITY_PASSWORD_VERIFICATION_FAILED);
														continue;
													case E_SECURITY_CODE.MODBUS_CODE_DRIVE_CONNECTION_ERROR:
														pinManagementData.ErrorDescription = nameof(E_SECURITY_CODE.MODBUS_CODE_DRIVE_CONNECTION_ERROR);
														continue;
													case E_SECURITY_CODE.MODBUS_CODE_SECURITY_INVALID_PASSWORD_STRING:
														pinManagementData.ErrorDescription = nameof(E_SECURITY_CODE.MODBUS_CODE_SECURITY_INVALID_PASSWORD_STRING);
														continue;

													case E_SECURITY_CODE.MODBUS_CODE_SECURITY_WARNING_UNEXPECTED_MESSAGE:
														pinManagementData.ErrorDescription = nameof(E_SECURITY_CODE.MODBUS_CODE_SECURITY_WARNING_UNEXPECTED_MESSAGE);
														continue;

													default:
														// Every unlisted code stores the fixed text
														// "securityCode".
														pinManagementData.ErrorDescription = "securityCode";
														continue;
												}
											}
										}
										continue;
									}
								case DialogBoxResult.None:
									// A None result with a bool payload becomes the service result
									// at once; without a bool the dialog just reopens.
									if (((object[])returnArguments[0])[1] is bool)
									{
										passwordChangeSuccessful = (bool)((object[])returnArguments[0])[1];
										return new object[] { passwordChangeSuccessful };
									}
									continue;
								default:
									continue;
							}
						}
                        // Reached only when the reply is not the object[] form; an int 0 counts as
                        // success without any device call, other ints reopen the dialog.
                        if (returnArguments[0] is int)
                        {
                            switch ((int)returnArguments[0])
                            {
                                case 0:
                                    passwordChangeSuccessful = true;
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // No reply from the dialog host, including a missing FunctionManager, ends
                        // the loop with false.
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }
            return new object[] { passwordChangeSuccessful };
        }

		/// <summary>
		/// DoExecute reads the device reply as { bool success, E_SECURITY_CODE code }.
		/// </summary>
		private object[] ChangePin(string loginId, SecureString oldPinSecureString, SecureString newPinSecureString)
		{
			return SystemDevice.ProtocolsManager.ExecuteCommunicationService("ChangePin", loginId, oldPinSecureString, newPinSecureString);
		}
	}
}
