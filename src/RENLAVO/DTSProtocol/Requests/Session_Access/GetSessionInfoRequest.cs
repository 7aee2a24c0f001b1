using ArchitectureLayer.Architecture;
using DriveTransportServices.DriveTransportTypes;

namespace RENLAVO.DTSProtocol.Requests.Session_Access
{
    /// <summary>Answers { session id, whether the device allows this session to modify it }, or null.</summary>
    public class GetSessionInfoRequest : DTSRequest
    {
        public GetSessionInfoRequest(IKernel kernel, DTSProtocol ownerProtocol)
            : base("GetSessionInfo", eDTSService.GetSessionInfo, kernel, ownerProtocol)
        {
        }

        protected override byte[] EncodeData(object[] arguments)
        {
            return new byte[0];
        }

        protected override object[] DecodeData(eResponseCode code, byte[] data)
        {
            if (code != eResponseCode.OK || data.Length < 2)
            {
                return null;
            }
            return new object[] { data[0], data[1] != 0 };
        }
    }
}
