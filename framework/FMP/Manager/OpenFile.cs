using ArchitectureLayer.Architecture;
using FMP.FileTransfert;
using RENLAVO.DTSProtocol;

namespace FMP.Manager
{
    /// <summary>Opens a file (path, then mode "r" or "w"). Answers { true, handle } or { false, null }.</summary>
    public class OpenFile : FileRequest
    {
        public OpenFile(IKernel kernel, DTSProtocol ownerProtocol, FileManager fileManager)
            : base(FileManagerRequest.OpenFile, kernel, ownerProtocol, fileManager)
        {
        }

        protected override byte[] EncodeFields(object[] arguments)
        {
            byte[] path = Path(arguments, 0);
            string mode = arguments.Length > 1 ? arguments[1] as string : null;
            if (path == null || (mode != "r" && mode != "w"))
            {
                return null;
            }
            byte[] fields = new byte[1 + path.Length];
            fields[0] = (byte)mode[0];
            path.CopyTo(fields, 1);
            return fields;
        }

        protected override object[] DecodeFields(byte[] data)
        {
            return OpenedHandle(data);
        }
    }
}
