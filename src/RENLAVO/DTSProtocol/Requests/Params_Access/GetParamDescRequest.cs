using ArchitectureLayer.Architecture;
using DriveTransportServices.DriveTransportTypes;

namespace RENLAVO.DTSProtocol.Requests.Params_Access
{
    /// <summary>
    /// Reads the description of the parameter at the address given. Answers { true, the
    /// description's bytes as the device gives them }, or { false, null }.
    /// </summary>
    public class GetParamDescRequest : DTSRequest
    {
        public GetParamDescRequest(IKernel kernel, DTSProtocol ownerProtocol)
            : base("GetParamDesc", eDTSService.GetParamDesc, kernel, ownerProtocol)
        {
        }

        protected override byte[] EncodeData(object[] arguments)
        {
            if (arguments.Length == 0)
            {
                return null;
            }
            ushort address = ToWord(arguments[0]);
            return new[] { (byte)(address >> 8), (byte)address };
        }

        protected override object[] DecodeData(eResponseCode code, byte[] data)
        {
            return code == eResponseCode.OK ? new object[] { true, data } : new object[] { false, null };
        }
    }
}
