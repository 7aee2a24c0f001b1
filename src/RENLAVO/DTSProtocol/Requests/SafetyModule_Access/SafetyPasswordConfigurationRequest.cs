/*
 * Changes the safety module password on service 0x24 with subcode 0x01. It reuses
 * PasswordEncryptionUtility from the protection requests to encrypt the old and new passwords with
 * the current session id. Replies are decoded into the same two-element form as the other safety
 * module requests.
 */
using ArchitectureLayer.Architecture;
using RENLAVO.ProtMgr.Communication;
using DriveTransportServices;
using DriveTransportServices.DriveTransportTypes;
using DTSProtocol = RENLAVO.DTSProtocol.DTSProtocol;
using RENLAVO.DTSProtocol.Requests.Protection_Access;

namespace RENLAVO.DTSProtocol.Requests.SafetyModule_Access
{
    public class SafetyPasswordConfigurationRequest : Request
    {
        private const string RequestId = "ConfigureSafetyPassword";

        private readonly DTSProtocol _dtsProtocol;
        protected byte ServiceID = 0x24;
        protected byte ServiceSubCode = 0x01;

        public SafetyPasswordConfigurationRequest(IKernel kernel, DTSProtocol ownerProtocol)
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
            // closed session yields null, and non-string values become null through the as casts.
            if ((arguments != null) && (arguments.Length == 2))
            {
                if (_dtsProtocol.SessionOpen)
                {
                    Requester requesterId = _dtsProtocol.RequesterId;
                    var oldPwd = arguments[0] as string;
                    var newPwd = arguments[1] as string;

                    byte sessionId = _dtsProtocol.GetSessionId();
                    // The encrypted block is built with the same session id that goes into the
                    // frame header, so the session must not change between these two uses.
                    var serviceRequestSpecificDataSection = PasswordEncryptionUtility.GetEncryptedPwd(oldPwd, newPwd,
                        sessionId);
                    return DriveTransportServices.DriveTransportServices.EncodeExecuteServiceInNativeFormat(ServiceID,
                        ServiceSubCode, serviceRequestSpecificDataSection, sessionId, 0, requesterId);
                }
                return null;
            }
            return null;
        }

        public override object[] DecodeFromNativeFormat(byte[] response)
        {
            object[] result = null;

            if (response != null)
            {
                ExecuteServiceResult executeServiceResult =
                    DriveTransportServices.DriveTransportServices.DecodeExecuteServiceFromNativeFormat(response);
                // [0] is true only for ResponseCodeOk; [1] holds specificServiceResult only for
                // StatusAsyncProcessIsExecutedStatusNotAvailable and is otherwise null. A null
                // response gives null.
                result = new object[2];

                result[0] = executeServiceResult.responseCode == eResponseCode.ResponseCodeOk;
                if (executeServiceResult.serviceStatus == eServiceStatusResult.StatusAsyncProcessIsExecutedStatusNotAvailable)
                {
                    result[1] = executeServiceResult.specificServiceResult;
                }
            }
            return result;
        }
    }
}
