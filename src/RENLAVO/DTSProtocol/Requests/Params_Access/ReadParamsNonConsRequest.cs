using ArchitectureLayer.Architecture;
using DriveTransportServices.DriveTransportTypes;

namespace RENLAVO.DTSProtocol.Requests.Params_Access
{
    /// <summary>
    /// Reads parameters at any addresses (the arguments): count, then each address. The device
    /// answers, for each, its status and 16-bit value. Answers { true, ReadParamResult[] } in the
    /// order asked, or { false, null }.
    /// </summary>
    public class ReadParamsNonConsRequest : DTSRequest
    {
        public ReadParamsNonConsRequest(IKernel kernel, DTSProtocol ownerProtocol)
            : base("ReadParamsNonCons", eDTSService.ReadParamsNonCons, kernel, ownerProtocol)
        {
        }

        protected override byte[] EncodeData(object[] arguments)
        {
            return EncodeCountedWords(arguments);
        }

        protected override object[] DecodeData(eResponseCode code, byte[] data)
        {
            if (code != eResponseCode.OK || data.Length < 1 || data.Length != 1 + 3 * data[0])
            {
                return new object[] { false, null };
            }
            var results = new ReadParamResult[data[0]];
            for (int i = 0; i < results.Length; i++)
            {
                results[i] = new ReadParamResult
                {
                    result = (eReadWriteParam)data[1 + 3 * i],
                    value = (uint)((data[2 + 3 * i] << 8) | data[3 + 3 * i]),
                    type = eType.UINT16
                };
            }
            return new object[] { true, results };
        }
    }
}
