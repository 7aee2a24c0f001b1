/*
 * Unlocks the drive's protection with a password, using service 0x16 and subcode 0x02. The encoder
 * encrypts the password together with the current session id through PasswordEncryptionUtility, so
 * a session must already be open. The decoder reports only whether the response code was OK.
 */
using ArchitectureLayer.Architecture;
using RENLAVO.ProtMgr.Communication;
using DriveTransportServices;
using DriveTransportServices.DriveTransportTypes;
using DTSProtocol = RENLAVO.DTSProtocol.DTSProtocol;

namespace RENLAVO.DTSProtocol.Requests.Protection_Access
{
    public class LockUnlockRequest : Request
    {
        private const string RequestId = "LockUnlock";

        private readonly DTSProtocol _dtsProtocol;
        /// <summary>
        /// ServiceID and ServiceSubCode are protected instance fields rather than constants, so a
        /// derived class can assign other values before encoding.
        /// </summary>
        protected byte ServiceID = 0x16;
        protected byte ServiceSubCode = 0x02;

        public LockUnlockRequest(IKernel kernel, DTSProtocol ownerProtocol)
            : base(RequestId, ownerProtocol, kernel)
        {
            _dtsProtocol = ownerProtocol;
        }

        public override object[] Execute(params object[] arguments)
        {
            return requestOwner.SendData(this, arguments);
        }

        public override byte[] EncodeInNativeFormat(params object[] arguments)
        {
            // Needs exactly one argument and an open session, otherwise returns null; a non-string
            // argument becomes a null password through the as cast.
            if ((arguments != null) && (arguments.Length == 1))
            {
                var unLockPassword = arguments[0] as string;
                Requester requesterId = _dtsProtocol.RequesterId;
                if (_dtsProtocol.SessionOpen)
                {
                    // The session id is read once and used both to encrypt the password and in the
                    // frame header, so both refer to the same session.
                    byte sessionId = _dtsProtocol.GetSessionId();
                    var serviceRequestSpecificDataSection =
                        PasswordEncryptionUtility.EncryptPassword(unLockPassword, sessionId);
                    return DriveTransportServices.DriveTransportServices.EncodeExecuteServiceInNativeFormat(ServiceID, ServiceSubCode,
                        serviceRequestSpecificDataSection, sessionId, 0, requesterId);
                }
                return null;
            }
            return null;
        }

        public override object[] DecodeFromNativeFormat(byte[] response)
        {
            // Null for a null response; otherwise {true} for ResponseCodeOk and {false} for any
            // other code, whatever the service status.
            object[] result = null;

            if (response != null)
            {
                ExecuteServiceResult executeServiceResult =
                    DriveTransportServices.DriveTransportServices.DecodeExecuteServiceFromNativeFormat(response);

                if (executeServiceResult.responseCode == eResponseCode.ResponseCodeOk)
                {
                    result = new object[] { true };
                }
                else
                {
                    result = new object[] { false };
                }
            }

            return result;
        }
    }
}
