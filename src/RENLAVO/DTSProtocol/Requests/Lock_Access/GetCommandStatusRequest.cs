using ArchitectureLayer.Architecture;
using DriveTransportServices.DriveTransportTypes;

namespace RENLAVO.DTSProtocol.Requests.Lock_Access
{
    /// <summary>Answers { true } when the device's command can be taken (no other session holds it).</summary>
    public class GetCommandStatusRequest : DTSRequest
    {
        public GetCommandStatusRequest(IKernel kernel, DTSProtocol ownerProtocol)
            : base("GetCommandStatus", eDTSService.GetCommandStatus, kernel, ownerProtocol)
        {
        }

        protected override byte[] EncodeData(object[] arguments)
        {
            return new byte[0];
        }

        protected override object[] DecodeData(eResponseCode code, byte[] data)
        {
            return new object[] { code == eResponseCode.OK && data.Length >= 1 && data[0] != 0 };
        }
    }
}
