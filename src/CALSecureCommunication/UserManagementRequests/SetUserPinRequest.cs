/*
 * A write request that sets a user's PIN. It reads only UserId and Pin from the UserDetails passed
 * as the first argument and calls ModbusSecurityManager.SETUserPIN on the fixed channel id. Unlike
 * the other user requests, it returns two elements: the success flag and the raw E_SECURITY_CODE,
 * so callers can see why a change was refused.
 */
using System;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using RENLAVO.ProtMgr.Communication;
using static QuaveFen.ModbusSecurityManager;
using Tools.CyberSecurity;

namespace CALSecureCommunication.UserManagementRequests
{
    [WriteOperation]
    public class SetUserPinRequest : Request
    {

        const string RequestId = "SetUserPin";
        readonly SendRequestCallback _sendCommunicationCallback;
        private readonly ModbusSecurityManager _modbusSecurityManager;
        /// <summary>
        /// The channel id sent on every SETUserPIN call.
        /// </summary>
        private const uint DefaultChannelId = 0xFFFFFFFF;

        /// <summary>
        /// Throws ArgumentNullException when either dependency is null, so Execute can call the
        /// manager directly.
        /// </summary>
        public SetUserPinRequest(IKernel kernel, Protocol ownerProtocol, SendRequestCallback communicationCallback,
                                ModbusSecurityManager securityManager)
            : base(RequestId, ownerProtocol, kernel)
        {
            if (communicationCallback != null && securityManager != null)
            {
                _sendCommunicationCallback = communicationCallback;
                _modbusSecurityManager = securityManager;
            }
            else
            {
                throw new ArgumentNullException(
                    "_sendCommunicationCallback or _modbusSecurityManager instance cannot be null to execute SetUserPinRequest.");
            }
        }

        public override object[] Execute(params object[] arguments)
        {
            bool setUserPinStatus = false;
            // Starts at OK, so missing arguments or a first argument that is not a UserDetails
            // return false together with OK. An exception from the manager also leaves OK.
            E_SECURITY_CODE securityCode = E_SECURITY_CODE.OK;

            try
            {
                if (arguments != null && arguments.Length > 0)
                {
                    var channelId = DefaultChannelId;

                    // as gives null for any other type. Arguments after the first are ignored.
                    var user = arguments[0] as UserDetails;
                    if (user != null)
                    {
                        var pin = user.Pin;
                        var userId = user.UserId;

                        // The literal 1024 is passed on every call. The code is kept so that it
                        // can be returned to the caller as well as tested.
                        securityCode = _modbusSecurityManager.SETUserPIN(_sendCommunicationCallback, channelId,
                                                                   userId,
                                                                   pin, 1024);
                        setUserPinStatus = (securityCode == E_SECURITY_CODE.OK);
                    }
                }
            }
            catch (Exception)
            {

            }
            finally
            {

            }

            // Index 0 is the bool status and index 1 is the E_SECURITY_CODE, in this order.
            return new object[2] { setUserPinStatus, securityCode };   //Encode the value to be returned
        }

        public override object[] DecodeFromNativeFormat(byte[] response)
        {
            //Not implemented as this not uses the Native Secure Format
            return null;
        }

        public override byte[] EncodeInNativeFormat(params object[] arguments)
        {
            //Not implemented as this not uses the Native Secure Format
            return null;
        }
    }
}
