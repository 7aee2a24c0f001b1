using FMP.FileTransfert;
using RENLAVO.ProtMgr.Architecture;

namespace CommonDtmShared
{
    /// <summary>Uploads a file of the drive through its protocols manager ("UploadFile").</summary>
    public class UploadFileUtility
    {
        private readonly IProtocolsManagerPort _protocolsManagerPort;

        public UploadFileUtility(IProtocolsManagerPort protocolsManager)
        {
            _protocolsManagerPort = protocolsManager;
        }

        /// <summary>
        /// The content of the drive's file at filePath; null when the drive is not reachable,
        /// refuses the upload or sends no content.
        /// </summary>
        public byte[] UploadConfPackageFile(string filePath)
        {
            if (_protocolsManagerPort == null || _protocolsManagerPort.IsInTimeout())
            {
                return null;
            }
            var fileTransferArgs = new FileTransferArgs { FileOpenMode = "r", FilePath = filePath, OperationAborted = false };
            object[] outputs = _protocolsManagerPort.ExecuteCommunicationService("UploadFile", fileTransferArgs);
            return outputs != null && outputs.Length > 1 && outputs[0] is bool succeeded && succeeded ? outputs[1] as byte[] : null;
        }
    }
}
