// Part of the stand-in for the certificate manager library (DD.CertificateManager): the binary
// client certificate pair.
namespace DD.CertificateManager.PersistenceManagement
{
    public class BCertCertificateInfo : ICertificateInfo
    {
        public BCertCertificateInfo()
        {
        }

        public BCertCertificateInfo(byte[] privateCertificateBytes, byte[] publicCertificateBytes)
        {
            PrivateCertificateBytes = privateCertificateBytes;
            PublicCertificateBytes = publicCertificateBytes;
        }

        public byte[] PrivateCertificateBytes { get; set; }

        public byte[] PublicCertificateBytes { get; set; }
    }
}
