using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using DriveTransportServices.DriveTransportTypes;

namespace RENLAVO.DTSProtocol.Requests.Config_Access
{
    /// <summary>Deletes the preset configuration whose index is the argument. Answers { true } when deleted.</summary>
    [WriteOperation]
    public class DeletePresetConfigRequest : DTSByteCommandRequest
    {
        public DeletePresetConfigRequest(IKernel kernel, DTSProtocol ownerProtocol)
            : base("DeletePresetConfig", eDTSService.DeletePresetConfig, kernel, ownerProtocol)
        {
        }
    }
}
