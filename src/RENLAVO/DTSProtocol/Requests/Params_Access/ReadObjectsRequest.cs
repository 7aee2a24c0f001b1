using ArchitectureLayer.Architecture;
using DriveTransportServices.DriveTransportTypes;

namespace RENLAVO.DTSProtocol.Requests.Params_Access
{
    /// <summary>
    /// Reads objects (the arguments are their ids): count, then each id. The device answers, for
    /// each, its status, length and bytes. Answers { true, ReadObjectResult[] } in the order asked
    /// (an object the device refuses has no value, null), or { false, null }.
    /// </summary>
    public class ReadObjectsRequest : DTSRequest
    {
        public ReadObjectsRequest(IKernel kernel, DTSProtocol ownerProtocol)
            : base("ReadObjects", eDTSService.ReadObjects, kernel, ownerProtocol)
        {
        }

        protected override byte[] EncodeData(object[] arguments)
        {
            return EncodeCountedWords(arguments);
        }

        protected override object[] DecodeData(eResponseCode code, byte[] data)
        {
            if (code != eResponseCode.OK || data.Length < 1)
            {
                return new object[] { false, null };
            }
            var results = new ReadObjectResult[data[0]];
            int index = 1;
            for (int i = 0; i < results.Length; i++)
            {
                if (index + 2 > data.Length || index + 2 + data[index + 1] > data.Length)
                {
                    return new object[] { false, null };
                }
                var value = new byte[data[index + 1]];
                System.Array.Copy(data, index + 2, value, 0, value.Length);
                results[i] = new ReadObjectResult { result = (eReadWriteObj)data[index], value = data[index] == (byte)eReadWriteObj.OK ? value : null };
                index += 2 + value.Length;
            }
            return new object[] { true, results };
        }
    }
}
