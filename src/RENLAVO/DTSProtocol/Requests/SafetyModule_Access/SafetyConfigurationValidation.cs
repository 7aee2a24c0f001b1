/*
 * Sends a safety configuration validation carrying two 16-bit values on service 0x24 with subcode
 * 0x03. The encoder accepts any arguments whose text form parses as a ushort. The decoder returns
 * the response-code result and, for a pending asynchronous job, the drive's specific result byte.
 */
using ArchitectureLayer.Architecture;
using RENLAVO.ProtMgr.Communication;
using DriveTransportServices;
using DriveTransportServices.DriveTransportTypes;
using DTSProtocol = RENLAVO.DTSProtocol.DTSProtocol;

namespace RENLAVO.DTSProtocol.Requests.SafetyModule_Access
{
    public class SafetyConfigurationValidation : Request
    {
        private const string RequestId = "SafetyValidation";
        protected byte ServiceID = 0x24;
        protected byte ServiceSubCode = 0x03;

        private readonly DTSProtocol _dtsProtocol;

        public SafetyConfigurationValidation(IKernel kernel, DTSProtocol ownerProtocol)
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
            // Both arguments go through ToString and ushort.TryParse, so 5, "5" or (byte)5 all
            // work. Values such as -1, 70000 or non-numeric text make the method return null, and
            // a null argument throws on ToString.
            if ((arguments != null) && (arguments.Length == 2))
            {
                Requester requesterId = _dtsProtocol.RequesterId;
                if (_dtsProtocol.SessionOpen
                     && ushort.TryParse(arguments[0].ToString(), out var serviceRequestParam1)
                     && ushort.TryParse(arguments[1].ToString(), out var serviceRequestParam2)
                    )
                {
                    byte sessionId = _dtsProtocol.GetSessionId();
                    // Each value is written least-significant-byte helper result first, the
                    // reverse of the target order in WriteCommandAndTarget. Example: 0x1234 and
                    // 0x0001 give {0x34, 0x12, 0x01, 0x00}.
                    var serviceRequestSpecificDataSection = new byte[4];
                    serviceRequestSpecificDataSection[0] = Utilities.GetLeastSignificantByte(serviceRequestParam1);
                    serviceRequestSpecificDataSection[1] = Utilities.GetMostSignificantByte(serviceRequestParam1);
                    serviceRequestSpecificDataSection[2] = Utilities.GetLeastSignificantByte(serviceRequestParam2);
                    serviceRequestSpecificDataSection[3] = Utilities.GetMostSignificantByte(serviceRequestParam2);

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
                // The result always has two elements: [0] is true only for ResponseCodeOk and is
                // set whatever the status. [1] stays null unless the status is
                // StatusAsyncProcessIsExecutedStatusNotAvailable, in which case it holds
                // specificServiceResult.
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
