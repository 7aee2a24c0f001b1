/*
 * Reads a device file through the protocols manager's UploadFile service and returns its bytes, or
 * null when nothing usable comes back.
 */
using RENLAVO.ProtMgr.Architecture;
using FMP.FileTransfert;
using System;

namespace ATS48PlusServicesCommon.Utilities
{
    public class UploadFileUtility
    {
        private readonly IProtocolsManagerPort _protocolsManagerPort;

        public UploadFileUtility(IProtocolsManagerPort protocolsManager)
        {
            _protocolsManagerPort = protocolsManager;
        }

        public byte[] UploadConfPackageFile(string filePath)
        {
            byte[] fileData = null;
            try
            {
                bool successfulUpload = false;
                string reason = null;
                object[] returnAnswers = null;
                FileTransferArgs args = new FileTransferArgs
                {
                    FileOpenMode = "r",
                    FilePath = filePath,
                    OperationAborted = false,
                };
                // While the manager is in timeout no request is sent, returnAnswers stays null,
                // and the method returns null.
                if (!_protocolsManagerPort.IsInTimeout())
                {
                    returnAnswers = _protocolsManagerPort.ExecuteCommunicationService("UploadFile", new object[] { args });
                }
                if (returnAnswers != null && returnAnswers.Length > 2)
                {
                    // The reply needs at least three elements. Element 0's text must parse as
                    // true, in any letter case, and element 1 must be a byte array; otherwise the
                    // result is null. Any exception also yields null.
                    Boolean.TryParse(returnAnswers[0].ToString(), out successfulUpload);
                    if (successfulUpload)
                    {
                        fileData = returnAnswers[1] as byte[];
                    }
                    else
                    {
                        reason = returnAnswers[2] as string;
                    }
                }
            }
            catch (Exception)
            {
            }

            return fileData;
        }
    }
}
