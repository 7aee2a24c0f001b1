/*
 * Reads a file from the device through the protocols manager's "UploadFile" communication service
 * and returns its bytes, or null when the link is in timeout, the service fails or any exception
 * occurs.
 */
using FMP.FileTransfert;
using RENLAVO.ProtMgr.Architecture;

namespace AtsOptimumServicesCommon.Utilities
{
    /// <summary>
    /// Utility class for uploading a file
    /// </summary>
    public class UploadFileUtility
    {
        private readonly IProtocolsManagerPort _protocolsManagerPort;

        public UploadFileUtility(IProtocolsManagerPort protocolsManager)
        {
            _protocolsManagerPort = protocolsManager;
        }

        /// <summary>
        /// Uploads the configuration package file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>uploaded file content in byte[] format</returns>
        public byte[] UploadConfPackageFile(string filePath)
        {
            byte[] uploadedFileContent = null;
            try
            {
                bool operationSucceeded = false;
                object[] serviceOutputObjects = null;
                var fileTransferArgs = new FileTransferArgs() { FileOpenMode = "r", FilePath = filePath, OperationAborted = false };
                // No request is sent while the protocols manager reports a timeout, so the result
                // stays null.
                if (!_protocolsManagerPort.IsInTimeout())
                {
                    serviceOutputObjects = _protocolsManagerPort.ExecuteCommunicationService("UploadFile", new object[] { fileTransferArgs });
                }
                // The reply must hold more than two items. Item 0 is parsed as a success flag, and
                // item 1 is taken as the content only if it is a byte array.
                if (serviceOutputObjects != null && serviceOutputObjects.Length > 2)
                {
                    bool.TryParse(serviceOutputObjects[0].ToString(), out operationSucceeded);
                    if (operationSucceeded)
                    {
                        uploadedFileContent = serviceOutputObjects[1] as byte[];
                    }
                }
            }
            catch (System.Exception)
            {
            }
            return uploadedFileContent;
        }
    }
}
