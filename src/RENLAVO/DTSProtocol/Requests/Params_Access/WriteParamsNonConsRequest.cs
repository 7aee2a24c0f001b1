using System.Collections.Generic;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using DriveTransportServices.DriveTransportTypes;

namespace RENLAVO.DTSProtocol.Requests.Params_Access
{
    /// <summary>
    /// Writes parameters at any addresses, given as a dictionary of address and value: count, then
    /// each address, its word count (2 for 32-bit types) and its value, high byte first (a swapped
    /// double word low word first). Answers
    /// { true, eReadWriteParam[] } with the device's status of each write, or { false, null }.
    /// </summary>
    [WriteOperation]
    public class WriteParamsNonConsRequest : DTSRequest
    {
        public WriteParamsNonConsRequest(IKernel kernel, DTSProtocol ownerProtocol)
            : base("WriteParamsNonCons", eDTSService.WriteParamsNonCons, kernel, ownerProtocol)
        {
        }

        protected override byte[] EncodeData(object[] arguments)
        {
            var parameters = arguments.Length > 0 ? arguments[0] as IDictionary<ushort, WriteParamArgs> : null;
            if (parameters == null || parameters.Count == 0 || parameters.Count > byte.MaxValue)
            {
                return null;
            }
            var data = new List<byte> { (byte)parameters.Count };
            foreach (var parameter in parameters)
            {
                bool swapped = parameter.Value.type == eType.writeDwordSwapped;
                int words = parameter.Value.type == eType.INT32 || parameter.Value.type == eType.UINT32 || swapped ? 2 : 1;
                uint value = swapped ? (parameter.Value.value << 16) | (parameter.Value.value >> 16) : parameter.Value.value;
                data.Add((byte)(parameter.Key >> 8));
                data.Add((byte)parameter.Key);
                data.Add((byte)words);
                for (int shift = 16 * words - 8; shift >= 0; shift -= 8)
                {
                    data.Add((byte)(value >> shift));
                }
            }
            return data.ToArray();
        }

        protected override object[] DecodeData(eResponseCode code, byte[] data)
        {
            if (code != eResponseCode.OK || data.Length < 1 || data.Length != 1 + data[0])
            {
                return new object[] { false, null };
            }
            var results = new eReadWriteParam[data[0]];
            for (int i = 0; i < results.Length; i++)
            {
                results[i] = (eReadWriteParam)data[1 + i];
            }
            return new object[] { true, results };
        }
    }
}
