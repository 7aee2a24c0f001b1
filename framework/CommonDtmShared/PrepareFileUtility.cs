using System.IO;
using FMP.FileTransfert;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;

namespace CommonDtmShared
{
    /// <summary>
    /// Moves a file between the drive and the disk through the device's protocols manager (its
    /// system device's when it has none): "UploadFile" brings the drive's file to the disk,
    /// "DownloadFile" sends a file of the disk to the drive.
    /// </summary>
    public class PrepareFileUtility
    {
        private readonly IDeviceBrick _deviceBrick;

        public PrepareFileUtility(IDeviceBrick deviceBrick)
        {
            _deviceBrick = deviceBrick;
        }

        /// <summary>
        /// Writes the drive's file at drivePath to localPath (into it, under the drive file's
        /// name, when localPath is a folder); the reason of a failure goes to errorMessage.
        /// </summary>
        public bool UploadFileToDisk(string drivePath, string localPath, out string errorMessage)
        {
            errorMessage = null;
            object[] outputs = Execute("UploadFile", new FileTransferArgs { FileOpenMode = "r", FilePath = drivePath }, out errorMessage);
            if (outputs == null)
            {
                return false;
            }
            if (!(outputs.Length > 1 && outputs[0] is bool succeeded && succeeded && outputs[1] is byte[] content))
            {
                errorMessage = outputs.Length > 2 ? outputs[2] as string : null;
                return false;
            }
            if (Directory.Exists(localPath))
            {
                localPath = Path.Combine(localPath, Path.GetFileName(drivePath));
            }
            File.WriteAllBytes(localPath, content);
            return true;
        }

        /// <summary>
        /// Sends the disk's file at localPath to the drive as drivePath; the reason of a failure
        /// goes to errorMessage.
        /// </summary>
        public bool DownloadFileToDevice(string drivePath, string localPath, out string errorMessage)
        {
            errorMessage = null;
            if (!File.Exists(localPath))
            {
                errorMessage = "No file " + localPath;
                return false;
            }
            var args = new FileTransferArgs { FileOpenMode = "w", FilePath = drivePath, DataToTransfer = File.ReadAllBytes(localPath) };
            object[] outputs = Execute("DownloadFile", args, out errorMessage);
            if (outputs == null)
            {
                return false;
            }
            if (outputs.Length > 0 && outputs[0] is bool succeeded && succeeded)
            {
                return true;
            }
            errorMessage = outputs.Length > 1 ? outputs[1] as string : null;
            return false;
        }

        private object[] Execute(string serviceId, FileTransferArgs args, out string errorMessage)
        {
            errorMessage = null;
            IProtocolsManagerPort protocolsManager = _deviceBrick?.ProtocolsManager ?? _deviceBrick?.ParentDevice?.ProtocolsManager;
            if (protocolsManager == null || protocolsManager.IsInTimeout())
            {
                errorMessage = "The drive is not connected";
                return null;
            }
            return protocolsManager.ExecuteCommunicationService(serviceId, args);
        }
    }
}
