using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using DriveTransportServices.DriveTransportTypes;

namespace RENLAVO.DTSProtocol.Requests.Config_Access
{
    /// <summary>Deletes the saved configuration whose index is the argument. Answers { true } when deleted.</summary>
    [WriteOperation]
    public class DeleteSavedConfigRequest : DTSByteCommandRequest
    {
        public DeleteSavedConfigRequest(IKernel kernel, DTSProtocol ownerProtocol)
            : base("DeleteSavedConfig", eDTSService.DeleteSavedConfig, kernel, ownerProtocol)
        {
        }
    }
}
