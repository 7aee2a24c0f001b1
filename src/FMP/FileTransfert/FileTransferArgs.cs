namespace FMP.FileTransfert
{
    /// <summary>
    /// A file transfer with the device: the file, its open mode ("r" to upload it from the device,
    /// "w" to download DataToTransfer to it), the bytes moved so far, and whether the transfer
    /// stopped before its end.
    /// </summary>
    public class FileTransferArgs
    {
        public string FilePath { get; set; }

        public string FileOpenMode { get; set; }

        public byte[] DataToTransfer { get; set; }

        public uint NumberOfByteTransferred { get; set; }

        public bool OperationAborted { get; set; }
    }
}
