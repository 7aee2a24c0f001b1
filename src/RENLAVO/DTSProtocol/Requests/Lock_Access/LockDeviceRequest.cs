using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using DriveTransportServices.DriveTransportTypes;

namespace RENLAVO.DTSProtocol.Requests.Lock_Access
{
    /// <summary>Takes the device's command (local forcing) for this session. Answers { true } when the device grants it.</summary>
    [WriteOperation]
    public class LockDeviceRequest : DTSRequest
    {
        public LockDeviceRequest(IKernel kernel, DTSProtocol ownerProtocol)
            : base("LockDevice", eDTSService.LockDevice, kernel, ownerProtocol)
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
