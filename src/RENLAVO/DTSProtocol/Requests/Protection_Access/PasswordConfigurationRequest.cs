/*
 * Changes the protection password by sending the old and new passwords, encrypted with the current
 * session id, on service 0x16 with subcode 0x01. It shares LockUnlockRequest's service id and
 * reply handling: encoding needs an open session, and the decoded result is a single bool for
 * ResponseCodeOk.
 */
using ArchitectureLayer.Architecture;
using RENLAVO.ProtMgr.Communication;
using DriveTransportServices;
using DriveTransportServices.DriveTransportTypes;
using DTSProtocol = RENLAVO.DTSProtocol.DTSProtocol;

namespace RENLAVO.DTSProtocol.Requests.Protection_Access
{
    public class PasswordConfigurationRequest : Request
    {
        private const string RequestId = "ConfigurePassword";

        private readonly DTSProtocol _dtsProtocol;
        protected byte ServiceID = 0x16;
        protected byte ServiceSubCode = 0x01;

        public PasswordConfigurationRequest(IKernel kernel, DTSProtocol ownerProtocol)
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
            // Arguments are positional, old password then new password. Any other count or a
            // closed session yields null, and non-string values are passed on as null.
            if ((arguments != null) && (arguments.Length == 2))
            {
                if (_dtsProtocol.SessionOpen)
                {
                    Requester requesterId = _dtsProtocol.RequesterId;
                    var oldPwd = arguments[0] as string;
                    var newPwd = arguments[1] as string;

                    byte sessionId = _dtsProtocol.GetSessionId();
                    // GetEncryptedPwd receives both passwords and the session id, so the encrypted
                    // block is tied to the same session whose id goes into the frame.
                    var serviceRequestSpecificDataSection =
                        PasswordEncryptionUtility.GetEncryptedPwd(oldPwd, newPwd, sessionId);
                    return DriveTransportServices.DriveTransportServices.EncodeExecuteServiceInNativeFormat(ServiceID, ServiceSubCode,
                        serviceRequestSpecificDataSection, sessionId, 0, requesterId);
                }
                return null;
            }
            return null;
        }

        public override object[] DecodeFromNativeFormat(byte[] response)
        {
            // Null only for a null response; otherwise a one-element bool array, and the service
            // status is not examined.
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
