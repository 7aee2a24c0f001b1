using ArchitectureLayer.Architecture;
using FMP.FileTransfert;
using RENLAVO.DTSProtocol;

namespace FMP.Manager
{
    /// <summary>Opens a directory (its path). Answers { true, handle } or { false, null }.</summary>
    public class OpenDirectory : FileRequest
    {
        public OpenDirectory(IKernel kernel, DTSProtocol ownerProtocol, FileManager fileManager)
            : base(FileManagerRequest.OpenDirectory, kernel, ownerProtocol, fileManager)
        {
        }

        protected override byte[] EncodeFields(object[] arguments)
        {
            return Path(arguments, 0);
        }

        protected override object[] DecodeFields(byte[] data)
        {
            return OpenedHandle(data);
        }
    }
}
