using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using DriveTransportServices.DriveTransportTypes;

namespace RENLAVO.DTSProtocol.Requests.Fdr_Access
{
    /// <summary>Runs the fast device replacement operation whose code is the argument. Answers { true } when the device ran it.</summary>
    [WriteOperation]
    public class ExecuteManualFdrRequest : DTSByteCommandRequest
    {
        public ExecuteManualFdrRequest(IKernel kernel, DTSProtocol ownerProtocol)
            : base("ExecuteManualFdr", eDTSService.ExecuteManualFdr, kernel, ownerProtocol)
        {
        }
    }
}
