// Part of the stand-in for the certificate manager library (DD.CertificateManager): the client
// certificate that the secure handshake presents, as the DTM's secure communication reads it.
namespace DD.CertificateManager.PersistenceManagement
{
    public interface ICertificateInfo
    {
        byte[] PrivateCertificateBytes { get; set; }

        byte[] PublicCertificateBytes { get; set; }
    }
}
