using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using DriveTransportServices.DriveTransportTypes;

namespace RENLAVO.DTSProtocol.Requests.Config_Access
{
    /// <summary>Deletes the saved configuration whose index is the argument. Answers { true } when deleted.</summary>
    [WriteOperation]
    public class DeleteSavedConfigRequest : DTSRequest
    {
        public DeleteSavedConfigRequest(IKernel kernel, DTSProtocol ownerProtocol)
            : base("DeleteSavedConfig", eDTSService.DeleteSavedConfig, kernel, ownerProtocol)
        {
        }

        protected override byte[] EncodeData(object[] arguments)
        {
            if (arguments.Length == 0)
            {
                return null;
            }
            return new[] { System.Convert.ToByte(arguments[0]) };
        }

        protected override object[] DecodeData(eResponseCode code, byte[] data)
        {
            return new object[] { code == eResponseCode.OK };
        }
    }
}
