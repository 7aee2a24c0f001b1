using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using FMP.FileTransfert;
using RENLAVO.DTSProtocol;

namespace FMP.Manager
{
    /// <summary>
    /// Deletes a file: given its transfer arguments, through the file manager; given its path,
    /// on the device. Answers { true } when deleted.
    /// </summary>
    [WriteOperation]
    public class DeleteFile : FileRequest
    {
        public DeleteFile(IKernel kernel, DTSProtocol ownerProtocol, FileManager fileManager)
            : base(FileManagerRequest.DeleteFile, kernel, ownerProtocol, fileManager)
        {
        }

        public override object[] Execute(params object[] arguments)
        {
            var args = arguments != null && arguments.Length > 0 ? arguments[0] as FileTransferArgs : null;
            return args != null ? fileManager.Delete(args) : base.Execute(arguments);
        }

        protected override byte[] EncodeFields(object[] arguments)
        {
            return Path(arguments, 0);
        }
    }
}
