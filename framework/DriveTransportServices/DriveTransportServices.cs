using System;
using DriveTransportServices.DriveTransportTypes;

namespace DriveTransportServices
{
    /// <summary>
    /// Encodes the DTS requests that the drive serves and decodes its replies. A request is the
    /// service code, the session id and the requester (access level, device type, family), then
    /// the service's data; a reply echoes the service code, then gives the response code and the
    /// service's data.
    /// </summary>
    public static class DriveTransportServices
    {
        private const eDTSService SERVICE_EXECUTE = eDTSService.ExecuteService;
        private const eDTSService SERVICE_STATUS = eDTSService.GetServiceStatus;
        private const eDTSService SERVICE_HEARTBEAT = eDTSService.HeartBeat;
        private const int REPLY_HEADER_SIZE = 2;

        /// <summary>Runs a device service: service id, sub code, message tag, data length (16 bits) and data.</summary>
        public static byte[] EncodeExecuteServiceInNativeFormat(byte serviceId, byte subCode, byte[] data, byte sessionId,
            byte messageTag, Requester requester)
        {
            data = data ?? new byte[0];
            byte[] body = new byte[5 + data.Length];
            body[0] = serviceId;
            body[1] = subCode;
            body[2] = messageTag;
            body[3] = Utilities.GetMostSignificantByte((ushort)data.Length);
            body[4] = Utilities.GetLeastSignificantByte((ushort)data.Length);
            data.CopyTo(body, 5);
            return Encode(SERVICE_EXECUTE, sessionId, requester, body);
        }

        /// <summary>Status, specific result, then the data section of an executed service.</summary>
        public static ExecuteServiceResult DecodeExecuteServiceFromNativeFormat(byte[] response)
        {
            return DecodeServiceResult(SERVICE_EXECUTE, response);
        }

        /// <summary>Asks for the state of an asynchronous service, named by its service id, sub code and message tag.</summary>
        public static byte[] EncodeGetServiceStatusInNativeFormat(byte serviceId, byte subCode, byte messageTag, byte sessionId,
            byte reserved, Requester requester)
        {
            return Encode(SERVICE_STATUS, sessionId, requester, new[] { serviceId, subCode, messageTag, reserved });
        }

        public static ExecuteServiceResult DecodeGetServiceStatusFromNativeFormat(byte[] response)
        {
            return DecodeServiceResult(SERVICE_STATUS, response);
        }

        /// <summary>Keeps the session alive.</summary>
        public static byte[] EncodeHeatBeatInNativeFormat(byte sessionId, COR cor, Requester requester)
        {
            return Encode(SERVICE_HEARTBEAT, sessionId, requester, new[] { (byte)cor });
        }

        public static eResponseCode DecodeHeartBeatFromNativeFormat(byte[] response)
        {
            return ResponseCode(SERVICE_HEARTBEAT, response);
        }

        /// <summary>A request of any service: header, then the service's data.</summary>
        public static byte[] EncodeRequestInNativeFormat(eDTSService service, byte sessionId, Requester requester, byte[] data)
        {
            return Encode(service, sessionId, requester, data ?? new byte[0]);
        }

        /// <summary>The response code of a reply to the service, and the data after it (empty when the code is not OK).</summary>
        public static eResponseCode DecodeResponseFromNativeFormat(eDTSService service, byte[] response, out byte[] data)
        {
            eResponseCode code = ResponseCode(service, response);
            data = new byte[0];
            if (code == eResponseCode.OK)
            {
                data = new byte[response.Length - REPLY_HEADER_SIZE];
                Array.Copy(response, REPLY_HEADER_SIZE, data, 0, data.Length);
            }
            return code;
        }

        private static byte[] Encode(eDTSService service, byte sessionId, Requester requester, byte[] body)
        {
            if (requester == null)
            {
                throw new ArgumentNullException(nameof(requester));
            }
            byte[] frame = new byte[5 + body.Length];
            frame[0] = (byte)service;
            frame[1] = sessionId;
            frame[2] = (byte)requester.accessLevel;
            frame[3] = (byte)requester.deviceType;
            frame[4] = (byte)requester.familyType;
            body.CopyTo(frame, 5);
            return frame;
        }

        private static eResponseCode ResponseCode(eDTSService service, byte[] response)
        {
            if (response == null || response.Length < REPLY_HEADER_SIZE || response[0] != (byte)service)
            {
                return eResponseCode.INVALIDRESPONSE;
            }
            return (eResponseCode)response[1];
        }

        private static ExecuteServiceResult DecodeServiceResult(eDTSService service, byte[] response)
        {
            var result = new ExecuteServiceResult { responseCode = ResponseCode(service, response) };
            if (result.responseCode == eResponseCode.OK)
            {
                if (response.Length < REPLY_HEADER_SIZE + 2)
                {
                    result.responseCode = eResponseCode.INVALIDRESPONSE;
                    return result;
                }
                result.serviceStatus = (eServiceStatusResult)response[2];
                result.specificServiceResult = response[3];
                result.specificDataSection = new byte[response.Length - 4];
                Array.Copy(response, 4, result.specificDataSection, 0, result.specificDataSection.Length);
            }
            return result;
        }
    }
}
