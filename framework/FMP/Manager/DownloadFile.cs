using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using FMP.FileTransfert;
using RENLAVO.DTSProtocol;

namespace FMP.Manager
{
    /// <summary>Downloads DataToTransfer to a file of the device (its FileTransferArgs). Answers { true, null } or { false, the reason }.</summary>
    [WriteOperation]
    public class DownloadFile : FileRequest
    {
        public DownloadFile(IKernel kernel, DTSProtocol ownerProtocol, FileManager fileManager)
            : base(FileManagerRequest.DownloadFile, kernel, ownerProtocol, fileManager)
        {
        }

        public override object[] Execute(params object[] arguments)
        {
            var args = arguments != null && arguments.Length > 0 ? arguments[0] as FileTransferArgs : null;
            return fileManager.Download(args);
        }

        /// <summary>A whole transfer is made of the file requests; it has no frame of its own.</summary>
        protected override byte[] EncodeFields(object[] arguments)
        {
            return null;
        }
    }
}
