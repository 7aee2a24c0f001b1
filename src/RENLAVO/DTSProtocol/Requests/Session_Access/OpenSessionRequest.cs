using ArchitectureLayer.Architecture;
using DriveTransportServices.DriveTransportTypes;

namespace RENLAVO.DTSProtocol.Requests.Session_Access
{
    /// <summary>
    /// Opens a session (asked with session 0). The device answers the session id and whether it
    /// allows modifications; the protocol keeps the id and keeps the session alive with its
    /// heartbeat. Answers { true } when the session is open.
    /// </summary>
    public class OpenSessionRequest : DTSRequest
    {
        public OpenSessionRequest(IKernel kernel, DTSProtocol ownerProtocol)
            : base("OpenSession", eDTSService.OpenSession, kernel, ownerProtocol)
        {
        }

        protected override byte SessionId()
        {
            return 0;
        }

        protected override byte[] EncodeData(object[] arguments)
        {
            return new byte[0];
        }

        protected override object[] DecodeData(eResponseCode code, byte[] data)
        {
            bool opened = code == eResponseCode.OK && data.Length >= 1 && data[0] != 0;
            if (opened)
            {
                dtsProtocol.SetSessionId(data[0]);
                dtsProtocol.SessionOpen = true;
                dtsProtocol.SessionResetRequired = false;
                dtsProtocol.StartHeartbeatService();
            }
            return new object[] { opened };
        }
    }
}
