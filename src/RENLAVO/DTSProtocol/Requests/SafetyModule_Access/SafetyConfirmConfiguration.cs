/*
 * Confirms the safety configuration with one 16-bit value on service 0x24 with subcode 0x04. It
 * uses the same open-session check, text-to-ushort parsing and two-element reply as
 * SafetyConfigurationValidation.
 */
using ArchitectureLayer.Architecture;
using RENLAVO.ProtMgr.Communication;
using DriveTransportServices;
using DriveTransportServices.DriveTransportTypes;
using DTSProtocol = RENLAVO.DTSProtocol.DTSProtocol;

namespace RENLAVO.DTSProtocol.Requests.SafetyModule_Access
{
    public class SafetyConfirmConfiguration : Request
    {
        private const string RequestId = "ConfirmSafetyConfiguration";
        protected byte ServiceID = 0x24;
        protected byte ServiceSubCode = 0x04;

        private readonly DTSProtocol _dtsProtocol;

        public SafetyConfirmConfiguration(IKernel kernel, DTSProtocol ownerProtocol)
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
            // Needs exactly one argument whose text parses as a ushort and an open session,
            // otherwise returns null; a null argument throws on ToString.
            if ((arguments != null) && (arguments.Length == 1))
            {
                Requester requesterId = _dtsProtocol.RequesterId;
                if (_dtsProtocol.SessionOpen
                     && ushort.TryParse(arguments[0].ToString(), out var serviceRequestParam1))
                {
                    byte sessionId = _dtsProtocol.GetSessionId();
                    // The payload is four bytes but only the first two are filled, least
                    // significant first; bytes 2 and 3 keep the array's default zero. Example: 300
                    // (0x012C) gives {0x2C, 0x01, 0x00, 0x00}.
                    var serviceRequestSpecificDataSection = new byte[4];
                    serviceRequestSpecificDataSection[0] = Utilities.GetLeastSignificantByte(serviceRequestParam1);
                    serviceRequestSpecificDataSection[1] = Utilities.GetMostSignificantByte(serviceRequestParam1);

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

                // [0] holds the ResponseCodeOk test. [1] carries specificServiceResult only while
                // the job is reported as asynchronous with its status not yet available, and is
                // otherwise null. A null response returns null instead of this array.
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
