/*
 * Queries the status of an asynchronous drive service using the get-service-status encoding rather
 * than the execute-service one. Its RequestId matches the string FirmwareUpdateRequest passes to
 * DTSProtocol.ExecuteCommunicationRequest, together with the original service id, subcode and
 * message tag. The decoder returns the status and data that FirmwareUpdateRequest's polling loop
 * inspects.
 */
using ArchitectureLayer.Architecture;
using RENLAVO.ProtMgr.Communication;
using DriveTransportServices;
using DriveTransportServices.DriveTransportTypes;
using DTSProtocol = RENLAVO.DTSProtocol.DTSProtocol;

namespace RENLAVO.DTSProtocol.Requests.Service_Access
{
    public class GetAsyncServiceStatus : Request
    {
        private const string RequestId = "GetAsyncServiceStatus";
        private const byte ServiceID = 0x0C; // Get Async Service Status Service
        private const byte ServiceSubCode = 0x00;

        private readonly DTSProtocol _dtsProtocol;

        public GetAsyncServiceStatus(IKernel kernel, DTSProtocol ownerProtocol)
            : base(RequestId, ownerProtocol, kernel)
        {
            _dtsProtocol = ownerProtocol;
        }

        public override object[] Execute(params object[] arguments)
        {
            return requestOwner.SendData(this, arguments);
        }

        /// <summary>
        /// Decodes the specified bytes and returns the service status with its specific data section.
        /// </summary>
        /// <param name="response">The Bytes to be decoded.</param>
        /// <returns>Returns the service status and the specific data section</returns>
        public override object[] DecodeFromNativeFormat(byte[] response)
        {
            byte[] specificDataSection = null;
            object[] result = null;

            if (response != null)
            {
                // Decodes with DecodeGetServiceStatusFromNativeFormat, which pairs with the
                // encoder below, instead of the execute-service decoder used by the other
                // requests.
                ExecuteServiceResult executeServiceResult = DriveTransportServices.DriveTransportServices.DecodeGetServiceStatusFromNativeFormat(response);
                if (executeServiceResult.responseCode == eResponseCode.ResponseCodeOk)
                {
                    // For any OK reply, the result carries the reply's data section whatever the
                    // service status is.
                    specificDataSection = new byte[0];

                    specificDataSection = executeServiceResult.specificDataSection;

                    if (eServiceStatusResult.StatusWaitingForUserConfirmation == executeServiceResult.serviceStatus)
                    {
                        specificDataSection = new byte[0];

                        specificDataSection = executeServiceResult.specificDataSection;
                    }

                    if (eServiceStatusResult.StatusAsyncProcessIsExecutedStatusNotAvailable == executeServiceResult.serviceStatus)
                    {
                        specificDataSection = new byte[0];

                        specificDataSection = executeServiceResult.specificDataSection;
                    }

                    // The result is {eServiceStatusResult, byte[]}. FirmwareUpdateRequest casts
                    // element 0 back to eServiceStatusResult, so it must stay that enum type. A
                    // non-OK code or a null response returns null, which the poller treats as a
                    // reason to pause and retry.
                    result = new object[] { executeServiceResult.serviceStatus, specificDataSection };
                }
            }

            return result;
        }


        /// <summary>
        /// Encodes the specified arguments.
        /// </summary>
        /// <param name="arguments">The arguments.</param>
        public override byte[] EncodeInNativeFormat(params object[] arguments)
        {
            if (arguments != null && arguments.Length == 3 )
            {
                if (_dtsProtocol.SessionOpen)
                {
                    // The three arguments are unboxed directly to byte, so they must be boxed
                    // bytes: an int such as 0x19 in place of (byte)0x19 throws
                    // InvalidCastException. FirmwareUpdateRequest passes byte constants and a byte
                    // tag, which box as byte.
                    var serviceProxyId = (byte)arguments[0];
                    var serviceSubCode = (byte)arguments[1];
                    var messageTag = (byte)arguments[2];
                    byte sessionId = _dtsProtocol.GetSessionId();
                    Requester requesterId = _dtsProtocol.RequesterId;
                    // Like the execute-service requests, it reads the session id and requester id
                    // from the owning protocol at encode time.
                    return DriveTransportServices.DriveTransportServices.EncodeGetServiceStatusInNativeFormat(serviceProxyId, serviceSubCode, messageTag, sessionId, 0, requesterId);
                }
                else
                {
                    return null;
                }
            }
            return null;
        }
    }
}
