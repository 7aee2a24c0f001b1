/*
 * Unlocks the safety module with a password on service 0x24 with subcode 0x02. The encoding
 * matches LockUnlockRequest apart from the service id. The reply, unlike LockUnlockRequest's
 * single bool, is a two-element array that can carry the drive's specific result for a pending
 * job.
 */
using ArchitectureLayer.Architecture;
using RENLAVO.ProtMgr.Communication;
using DriveTransportServices;
using DriveTransportServices.DriveTransportTypes;
using DTSProtocol = RENLAVO.DTSProtocol.DTSProtocol;
using RENLAVO.DTSProtocol.Requests.Protection_Access;

namespace RENLAVO.DTSProtocol.Requests.SafetyModule_Access
{
    public class SafetyUnlockRequest : Request
    {
        private const string RequestId = "SafetyLockUnlock";
        private readonly DTSProtocol _dtsProtocol;
        protected byte ServiceID = 0x24;
        protected byte ServiceSubCode = 0x02;

        public SafetyUnlockRequest(IKernel kernel, DTSProtocol ownerProtocol)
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
            // argument becomes a null password.
            if ((arguments != null) && (arguments.Length == 1))
            {
                var unLockPassword = arguments[0] as string;
                Requester requesterId = _dtsProtocol.RequesterId;
                if (_dtsProtocol.SessionOpen)
                {
                    // The session id is read once and feeds both the password encryption and the
                    // frame header.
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
            object[] result = null;

            if (response != null)
            {
                ExecuteServiceResult executeServiceResult =
                    DriveTransportServices.DriveTransportServices.DecodeExecuteServiceFromNativeFormat(response);
                // [0] reports ResponseCodeOk. [1] is filled from specificServiceResult only when
                // the status is StatusAsyncProcessIsExecutedStatusNotAvailable, and is otherwise
                // null.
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
