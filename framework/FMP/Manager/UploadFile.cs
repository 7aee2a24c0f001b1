using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using FMP.FileTransfert;
using RENLAVO.DTSProtocol;

namespace FMP.Manager
{
    /// <summary>Uploads a whole file from the device (its FileTransferArgs). Answers { true, the file's bytes, null } or { false, null, the reason }.</summary>
    public class UploadFile : FileRequest
    {
        public UploadFile(IKernel kernel, DTSProtocol ownerProtocol, FileManager fileManager)
            : base(FileManagerRequest.UploadFile, kernel, ownerProtocol, fileManager)
        {
        }

        public override object[] Execute(params object[] arguments)
        {
            var args = arguments != null && arguments.Length > 0 ? arguments[0] as FileTransferArgs : null;
            return fileManager.Upload(args);
        }

        /// <summary>A whole transfer is made of the file requests; it has no frame of its own.</summary>
        protected override byte[] EncodeFields(object[] arguments)
        {
            return null;
        }
    }
}
