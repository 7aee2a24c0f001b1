using ArchitectureLayer.Architecture;
using FMP.FileTransfert;
using RENLAVO.DTSProtocol;

namespace FMP.Manager
{
    /// <summary>Closes the file whose handle is given. Answers { true, null } or { false, null }.</summary>
    public class CloseFile : FileRequest
    {
        public CloseFile(IKernel kernel, DTSProtocol ownerProtocol, FileManager fileManager)
            : base(FileManagerRequest.CloseFile, kernel, ownerProtocol, fileManager)
        {
        }

        protected override byte[] EncodeFields(object[] arguments)
        {
            return Handle(arguments);
        }
    }
}
