// Part of the stand-in for the certificate manager library (DD.CertificateManager): the persistence
// manager as the DTM's certificate manager service sees it.
namespace DD.CertificateManager.PersistenceManagement
{
    public interface ICertificatePersistenceManager
    {
        bool Initialize(string identifier, string folderPath);

        byte[] DecryptCertificateFile(string certificateFilePath, bool isPrivateCertificate);
    }
}
