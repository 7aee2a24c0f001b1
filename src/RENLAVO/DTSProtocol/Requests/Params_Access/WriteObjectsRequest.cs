using System.Collections.Generic;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using DriveTransportServices.DriveTransportTypes;

namespace RENLAVO.DTSProtocol.Requests.Params_Access
{
    /// <summary>
    /// Writes objects, given as a dictionary of id and bytes: count, then each id, length and
    /// bytes. Answers { true, eReadWriteObj[] } with the device's status of each write, or
    /// { false, null }.
    /// </summary>
    [WriteOperation]
    public class WriteObjectsRequest : DTSRequest
    {
        public WriteObjectsRequest(IKernel kernel, DTSProtocol ownerProtocol)
            : base("WriteObjects", eDTSService.WriteObjects, kernel, ownerProtocol)
        {
        }

        protected override byte[] EncodeData(object[] arguments)
        {
            var objects = arguments.Length > 0 ? arguments[0] as IDictionary<ushort, byte[]> : null;
            if (objects == null || objects.Count == 0 || objects.Count > byte.MaxValue)
            {
                return null;
            }
            var data = new List<byte> { (byte)objects.Count };
            foreach (var item in objects)
            {
                if (item.Value == null || item.Value.Length > byte.MaxValue)
                {
                    return null;
                }
                data.Add((byte)(item.Key >> 8));
                data.Add((byte)item.Key);
                data.Add((byte)item.Value.Length);
                data.AddRange(item.Value);
            }
            return data.ToArray();
        }

        protected override object[] DecodeData(eResponseCode code, byte[] data)
        {
            if (code != eResponseCode.OK || data.Length < 1 || data.Length != 1 + data[0])
            {
                return new object[] { false, null };
            }
            var results = new eReadWriteObj[data[0]];
            for (int i = 0; i < results.Length; i++)
            {
                results[i] = (eReadWriteObj)data[1 + i];
            }
            return new object[] { true, results };
        }
    }
}
