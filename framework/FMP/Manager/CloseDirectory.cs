using ArchitectureLayer.Architecture;
using FMP.FileTransfert;
using RENLAVO.DTSProtocol;

namespace FMP.Manager
{
    /// <summary>Closes the directory whose handle is given. Answers { true, null } or { false, null }.</summary>
    public class CloseDirectory : FileRequest
    {
        public CloseDirectory(IKernel kernel, DTSProtocol ownerProtocol, FileManager fileManager)
            : base(FileManagerRequest.CloseDirectory, kernel, ownerProtocol, fileManager)
        {
        }

        protected override byte[] EncodeFields(object[] arguments)
        {
            return Handle(arguments);
        }
    }
}
