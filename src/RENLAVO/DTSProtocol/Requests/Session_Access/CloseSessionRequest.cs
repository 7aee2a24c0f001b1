using ArchitectureLayer.Architecture;
using DriveTransportServices.DriveTransportTypes;

namespace RENLAVO.DTSProtocol.Requests.Session_Access
{
    /// <summary>
    /// Closes the session: the heartbeat stops first (aborted when the argument is true, as
    /// before a device reset), then the device is told. The protocol has no session afterwards,
    /// whatever the device answers. Answers { true } when the device closed it.
    /// </summary>
    public class CloseSessionRequest : DTSRequest
    {
        public CloseSessionRequest(IKernel kernel, DTSProtocol ownerProtocol)
            : base("CloseSession", eDTSService.CloseSession, kernel, ownerProtocol)
        {
        }

        public override object[] Execute(params object[] arguments)
        {
            dtsProtocol.AbortHeartBeat = arguments != null && arguments.Length > 0 && arguments[0] is bool && (bool)arguments[0];
            dtsProtocol.StopHeartBeatSevice();
            object[] result = base.Execute(arguments);
            dtsProtocol.SessionOpen = false;
            dtsProtocol.SetSessionId(0);
            return result;
        }

        protected override byte[] EncodeData(object[] arguments)
        {
            return new byte[0];
        }

        protected override object[] DecodeData(eResponseCode code, byte[] data)
        {
            return new object[] { code == eResponseCode.OK };
        }
    }
}
