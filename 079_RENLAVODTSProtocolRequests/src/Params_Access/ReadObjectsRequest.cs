using ArchitectureLayer.Architecture;
using DriveTransportServices.DriveTransportTypes;

namespace RENLAVO.DTSProtocol.Requests.Params_Access
{
    /// <summary>
    /// Reads objects (the arguments are their ids): count, then each id. The device answers, for
    /// each, its status, length and bytes. Answers { true, ReadObjectResult[] } in the order asked,
    /// or { false, null }.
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
                results[i] = new ReadObjectResult { result = (eReadWriteObj)data[index], value = new byte[data[index + 1]] };
                System.Array.Copy(data, index + 2, results[i].value, 0, results[i].value.Length);
                index += 2 + results[i].value.Length;
            }
            return new object[] { true, results };
        }
    }
}
