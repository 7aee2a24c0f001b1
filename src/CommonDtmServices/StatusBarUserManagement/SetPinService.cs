/*
 * Runs the set-PIN flow. It shows "SetPinDialog" in a loop, copies the new PIN and user id from
 * the returned PinManagementData into a UserDetails, and sends it to the device through the
 * "SetUserPin" communication service. On a failure code the code's name is stored in
 * ErrorDescription of the same PinManagementData object that is passed to the dialog, so the next
 * display receives it. A success shows an information message and ends the loop. The caller gets a
 * one-element array with the final flag, since exceptions are caught.
 */
using ArchitectureLayer.Services;
using CommonDtmShared.AdminTab;
using RENLAVO.SysDev.Architecture;
using System;
using Tools.CyberSecurity;
using static QuaveFen.ModbusSecurityManager;
using GUILibraryInterfaces.DialogBox;

namespace CommonDtmServices.StatusBarUserManagement
{

    /// <inheritdoc />
    /// <summary>
    /// Set Pin Service
    /// </summary>
    public class SetPinService : SynchronousService
    {
        private const string ServiceId = "SetPinService";

        #region SystemDevice


        /// <summary>
        /// System Device Reference
        /// </summary>
        protected SystemDeviceBrick SystemDevice;

        #endregion

        /// <inheritdoc />
        /// <summary>
        /// Set Pin Service
        /// </summary>
        public SetPinService(IServiceOwner serviceOwner)
            :base(ServiceId, serviceOwner)
        {
            // Null for any other owner; the first dialog call then throws and DoExecute returns {
            // false }.
            SystemDevice = serviceOwner as SystemDeviceBrick;
        }

        /// <inheritdoc />
        /// <summary>
        /// Executes the service.
        /// </summary>
        /// <returns>Status of the service.</returns>
        /// <param name="arguments">arguments</param>
        protected override object[] DoExecute(params object[] arguments)
        {
            var passwordSetSuccessful = false;
            // First dialog input argument; the change-PIN flow passes true instead.
            var isComplexPattern = false;
            try
            {
                var pinManagementData = new PinManagementData { ErrorDescription = string.Empty };

                if (pinManagementData == null) return null;

                // Holds a reference to pinManagementData, which is never reassigned, so
                // ErrorDescription changes below are seen by the dialog each time it reopens.
                var inputArguments = new object[] { isComplexPattern, pinManagementData };
                // Repeats until the PIN is set, the dialog ends early with None and a bool, it
                // returns int 0, or no dialog result is returned.
                while (!passwordSetSuccessful)
                {
                    //Display the complex dialog box for setting the PIN.
                    var returnArguments = SystemDevice.FunctionManager?.DisplayComplexDialogBoxNoBorder("SetPinDialog", inputArguments);

                    // Validate the PinManagementData from the result of the DialogBox
                    if (returnArguments != null)
                    {
                        // Expected reply: returnArguments[0] = object[] { DialogBoxResult, payload
                        // } with at least two elements.
                        if ((returnArguments[0] is object[]) && (((object[])returnArguments[0]).Length >= 2) && (((object[])returnArguments[0])[0] is DialogBoxResult))
                        {
                            switch ((DialogBoxResult)(((object[])returnArguments[0])[0]))
                            {
                                case DialogBoxResult.Ok:
                                    {
                                        // Created even when the payload is not PinManagementData;
                                        // the device is then called with a UserDetails whose PIN
                                        // and user id are not set.
                                        UserDetails userDetails = new UserDetails();
                                        if (((object[])returnArguments[0])[1] is PinManagementData)
                                        {
                                            var data = ((object[])returnArguments[0])[1] as PinManagementData;

                                            userDetails.Pin = data.NewPin;
                                            userDetails.UserId = data.UserId;
                                        }
                                        var returnedArguments = SETUserPIN(userDetails);
                                        // Needs { bool success, code, ... }. A null reply, which
                                        // SETUserPIN gives when the device or its protocol manager
                                        // is missing, reopens the dialog.
                                        if (returnedArguments != null && returnedArguments.Length > 1 && returnedArguments[0] is bool)
                                        {
                                            passwordSetSuccessful = (bool)returnedArguments[0];
                                            if (passwordSetSuccessful)
                                            {
                                                RENLAVO.FM.MsgConf msgConf = new RENLAVO.FM.MsgConf(RENLAVO.FM.MsgIco.Info, RENLAVO.FM.MsgStyle.InformationModal, RENLAVO.FM.MsgBt.Ok, Properties.Resources.Success_TITLE);

                                                SystemDevice.functionManager.DisplayMessageDialogBox(msgConf, new System.Collections.Generic.List<string>() { Properties.Resources.SuccessMessageForPin });
                                                // passwordSetSuccessful is now true, so the loop
                                                // ends and { true } is returned.
                                                continue;
                                            }
                                            else
                                            {
                                                // Maps known failure codes to their names; e.g.
                                                // MODBUS_CODE_SECURITY_PASSWORD_ERROR stores
                                                // "MODBUS_CODE_SECURITY_PASSWORD_ERROR". The string
                                                // literals and nameof produce the same text.
                                                switch ((E_SECURITY_CODE)returnedArguments[1])
                                                {
                                                    case E_SECURITY_CODE.MODBUS_CODE_INVALID_PARAMETER:
                                                        pinManagementData.ErrorDescription = "MODBUS_CODE_INVALID_PARAMETER";
                                                        continue;
                                                    case E_SECURITY_CODE.MODBUS_CODE_SECURITY_PASSWORD_ERROR:
                                                        pinManagementData.ErrorDescription = "MODBUS_CODE_SECURITY_PASSWORD_ERROR";
                                                        continue;
                                                    case E_SECURITY_CODE.MODBUS_CODE_DRIVE_CONNECTION_ERROR:
                                                        pinManagementData.ErrorDescription = nameof(E_SECURITY_CODE.MODBUS_CODE_DRIVE_CONNECTION_ERROR);
                                                        continue;

                                                    default:
                                                        // Any other code stores the fixed text
                                                        // "securityCode".
                                                        pinManagementData.ErrorDescription = "securityCode";
                                                        continue;
                                                }
                                            }
                                        }
                                        continue;
                                    }
                                case DialogBoxResult.None:
                                    // A None result with a bool payload returns that bool
                                    // immediately; without one the dialog just reopens.
                                    if (((object[])returnArguments[0])[1] is bool)
                                    {
                                        passwordSetSuccessful = (bool)((object[])returnArguments[0])[1];
                                        return new object[] { passwordSetSuccessful };
                                    }
                                    continue;
                                default:
                                    continue;
                            }
                        }
                        else if (returnArguments[0] is int)
                        {
                            switch ((int)returnArguments[0])
                            {
                                case 0:
                                    passwordSetSuccessful = true;
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // A null reply from the dialog host ends the loop with the current flag,
                        // which is false at this point.
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }
            return new object[] { passwordSetSuccessful };
        }
        /// <summary>
        /// Sets the PIN of the given user on the device
        /// </summary>
        /// <returns></returns>
        private object[] SETUserPIN(UserDetails userDetails)
        {
            // Wraps the UserDetails in an array as the single service argument; returns null when
            // the owner or its protocol manager is missing.
            return SystemDevice?.ProtocolsManager?.ExecuteCommunicationService("SetUserPin", new object[] { userDetails });
        }
    }
}
