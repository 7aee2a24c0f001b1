// Part of the stand-in for the certificate manager library (DD.CertificateManager): the kinds of
// certificate a DTM holds.
namespace DD.CertificateManager.PersistenceManagement
{
    public enum CertificateTypes
    {
        /// <summary>The binary client certificate pair of the secure handshake (.bcert files).</summary>
        BCert
    }
}
