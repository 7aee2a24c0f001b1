/*
 * Builds and reads the heartbeat frame for DTSProtocol, and sends it through the owner's SendData,
 * so it runs under that method's lock and its re-login retry.
 */
using ArchitectureLayer.Architecture;
using DriveTransportServices;
using RENLAVO.ProtMgr.Communication;
using DriveTransportServices.DriveTransportTypes;

namespace RENLAVO.DTSProtocol.Requests
{
    public class HeartBeatRequest : Request
    {
        /// <summary>
        /// Kept as the concrete type because encoding needs RequesterId and GetSessionId.
        /// </summary>
        private readonly DTSProtocol _dtsProtocol;
        private const string RequestId = "HeartBeat";

        public HeartBeatRequest(IKernel kernel, DTSProtocol ownerProtocol)
            : base(RequestId, ownerProtocol, kernel)
        {
            _dtsProtocol = ownerProtocol;
        }

        public override object[] Execute(params object[] arguments)
        {
            return requestOwner.SendData(this, arguments);
        }

        /// <summary>
        /// Encoding calls GetSessionId, so a pending session reset opens a new session before the
        /// heartbeat frame is built.
        /// </summary>
        public override byte[] EncodeInNativeFormat(params object[] arguments)
        {
            Requester requester = _dtsProtocol.RequesterId;	
            return DriveTransportServices.DriveTransportServices.EncodeHeatBeatInNativeFormat(_dtsProtocol.GetSessionId(), COR.NONE, requester);
        }

        /// <summary>
        /// Returns an empty array when the device answers OK, and null for any other response code,
        /// INVALIDSESSION included.
        /// </summary>
        public override object[] DecodeFromNativeFormat(byte[] response)
        {
            object[] decodedResponse = new object[0];
            eResponseCode resultsResponseCode = DriveTransportServices.DriveTransportServices.DecodeHeartBeatFromNativeFormat(response);
            if (resultsResponseCode != eResponseCode.OK)
            {
                if (resultsResponseCode == eResponseCode.INVALIDSESSION)
                {
                    decodedResponse = new object[] { false };
                }
                else
                {
                    decodedResponse = null;
                }
                return null;
            }
            return decodedResponse;
        }
    }
}
