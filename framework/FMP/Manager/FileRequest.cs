using System.Text;
using ArchitectureLayer.Architecture;
using DriveTransportServices.DriveTransportTypes;
using FMP.FileTransfert;
using RENLAVO.DTSProtocol;
using RENLAVO.DTSProtocol.Requests;

namespace FMP.Manager
{
    /// <summary>
    /// A file manager request, carried by the DTS file manager service: its data is the request
    /// type, then the request's own fields.
    /// </summary>
    public abstract class FileRequest : DTSRequest
    {
        protected readonly FileManager fileManager;
        private readonly FileManagerRequest requestType;

        protected FileRequest(FileManagerRequest requestType, IKernel kernel, DTSProtocol ownerProtocol, FileManager fileManager)
            : base(requestType.ToString(), eDTSService.FileManager, kernel, ownerProtocol)
        {
            this.requestType = requestType;
            this.fileManager = fileManager;
        }

        protected override byte[] EncodeData(object[] arguments)
        {
            byte[] fields = EncodeFields(arguments);
            if (fields == null)
            {
                return null;
            }
            byte[] data = new byte[1 + fields.Length];
            data[0] = (byte)requestType;
            fields.CopyTo(data, 1);
            return data;
        }

        protected override object[] DecodeData(eResponseCode code, byte[] data)
        {
            return code == eResponseCode.OK ? DecodeFields(data) : new object[] { false, null };
        }

        /// <summary>The request's fields; null when the arguments do not make a request.</summary>
        protected abstract byte[] EncodeFields(object[] arguments);

        /// <summary>The answer to a request the device served: { true, ... } or { false, null }.</summary>
        protected virtual object[] DecodeFields(byte[] data)
        {
            return new object[] { true, null };
        }

        protected static byte[] Path(object[] arguments, int index)
        {
            string path = arguments.Length > index ? arguments[index] as string : null;
            return string.IsNullOrEmpty(path) ? null : Encoding.UTF8.GetBytes(path);
        }

        protected static byte[] Handle(object[] arguments)
        {
            return arguments.Length > 0 && arguments[0] is byte ? new[] { (byte)arguments[0] } : null;
        }

        /// <summary>The handle the device gave to an opened file or directory.</summary>
        protected static object[] OpenedHandle(byte[] data)
        {
            return data.Length == 1 ? new object[] { true, data[0] } : new object[] { false, null };
        }
    }
}
