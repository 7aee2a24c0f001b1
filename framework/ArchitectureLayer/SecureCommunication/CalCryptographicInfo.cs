using DD.CertificateManager.PersistenceManagement;

namespace ArchitectureLayer.SecureCommunication
{
    /// <summary>
    /// What the secure handshake needs, shared through the kernel's elements under
    /// "CalCryptographicInfo": the cipher suites offered and the client certificate.
    /// </summary>
    public class CalCryptographicInfo
    {
        public CalCryptographicInfo(CipherSuiteInfo cipherSuiteInfo, ICertificateInfo certificateInfo)
        {
            CipherSuiteInfo = cipherSuiteInfo;
            CertificateInfo = certificateInfo;
        }

        public CipherSuiteInfo CipherSuiteInfo { get; private set; }

        public ICertificateInfo CertificateInfo { get; private set; }
    }
}
