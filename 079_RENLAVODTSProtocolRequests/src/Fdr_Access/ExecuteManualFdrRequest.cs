using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using DriveTransportServices.DriveTransportTypes;

namespace RENLAVO.DTSProtocol.Requests.Fdr_Access
{
    /// <summary>Runs the fast device replacement operation whose code is the argument. Answers { true } when the device ran it.</summary>
    [WriteOperation]
    public class ExecuteManualFdrRequest : DTSRequest
    {
        public ExecuteManualFdrRequest(IKernel kernel, DTSProtocol ownerProtocol)
            : base("ExecuteManualFdr", eDTSService.ExecuteManualFdr, kernel, ownerProtocol)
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
