/*
 * Lists the file-manager request kinds, with None as zero, and the contract each request exposes:
 * its kind and a method that wraps a frame in a parent header.
 */
namespace FMP.FileTransfert
{
    /// <summary>
    /// Requests types.
    /// </summary>
    public enum FileManagerRequest
    {
        None = 0,
        FMPNegotiate,
        OpenFile,
        OpenDirectory,
        CloseFile,
        CloseDirectory,
        ReadFile,
        WriteFile,
        UploadFile,
        DownloadFile,
        DeleteFile
    }

    public interface IFileManagerRequest
    {
        FileManagerRequest RequestType { get; }

        byte[] EncapsulateInParentHeaderFrame(byte[] frameToEncapsulate);
    }

}
