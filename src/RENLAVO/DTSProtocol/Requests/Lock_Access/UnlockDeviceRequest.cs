using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using DriveTransportServices.DriveTransportTypes;

namespace RENLAVO.DTSProtocol.Requests.Lock_Access
{
    /// <summary>Gives the device's command back. Answers { true } when the device releases it.</summary>
    [WriteOperation]
    public class UnlockDeviceRequest : DTSRequest
    {
        public UnlockDeviceRequest(IKernel kernel, DTSProtocol ownerProtocol)
            : base("UnlockDevice", eDTSService.UnlockDevice, kernel, ownerProtocol)
        {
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
