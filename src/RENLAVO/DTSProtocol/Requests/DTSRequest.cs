using ArchitectureLayer.Architecture;
using DriveTransportServices.DriveTransportTypes;
using RENLAVO.ProtMgr.Communication;

namespace RENLAVO.DTSProtocol.Requests
{
    /// <summary>A request whose one argument goes as a byte and whose answer is { true } when the device did it.</summary>
    public abstract class DTSByteCommandRequest : DTSRequest
    {
        protected DTSByteCommandRequest(string requestId, eDTSService service, IKernel kernel, DTSProtocol ownerProtocol)
            : base(requestId, service, kernel, ownerProtocol)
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

    /// <summary>
    /// A request of one DTS service: its data goes after the header with the protocol's session
    /// id and requester, and its reply is decoded once the response code is read.
    /// </summary>
    public abstract class DTSRequest : Request
    {
        protected readonly DTSProtocol dtsProtocol;
        private readonly eDTSService service;

        protected DTSRequest(string requestId, eDTSService service, IKernel kernel, DTSProtocol ownerProtocol)
            : base(requestId, ownerProtocol, kernel)
        {
            dtsProtocol = ownerProtocol;
            this.service = service;
        }

        /// <summary>Null when the arguments do not make a request: nothing is sent.</summary>
        public override byte[] EncodeInNativeFormat(params object[] arguments)
        {
            byte[] data = EncodeData(arguments ?? new object[0]);
            return data == null ? null
                : DriveTransportServices.DriveTransportServices.EncodeRequestInNativeFormat(service, SessionId(), dtsProtocol.RequesterId, data);
        }

        public override object[] DecodeFromNativeFormat(byte[] response)
        {
            byte[] data;
            eResponseCode code = DriveTransportServices.DriveTransportServices.DecodeResponseFromNativeFormat(service, response, out data);
            return DecodeData(code, data);
        }

        /// <summary>The session the request is made in; opening one first when a reset is required.</summary>
        protected virtual byte SessionId()
        {
            return dtsProtocol.GetSessionId();
        }

        protected abstract byte[] EncodeData(object[] arguments);

        protected abstract object[] DecodeData(eResponseCode code, byte[] data);

        /// <summary>An address or object id given as any integer type; negative 16-bit values keep their bits.</summary>
        protected static ushort ToWord(object value)
        {
            return unchecked((ushort)System.Convert.ToInt32(value));
        }

        /// <summary>The arguments as a count, then each one as a 16-bit word, high byte first; null for none or too many.</summary>
        protected static byte[] EncodeCountedWords(object[] arguments)
        {
            if (arguments.Length == 0 || arguments.Length > byte.MaxValue)
            {
                return null;
            }
            byte[] data = new byte[1 + 2 * arguments.Length];
            data[0] = (byte)arguments.Length;
            for (int i = 0; i < arguments.Length; i++)
            {
                ushort word = ToWord(arguments[i]);
                data[1 + 2 * i] = (byte)(word >> 8);
                data[2 + 2 * i] = (byte)word;
            }
            return data;
        }
    }
}
