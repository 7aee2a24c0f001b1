// Part of the stand-in for the certificate manager library (DD.CertificateManager): the public key
// files a DTM holds, one for each use.
namespace DD.CertificateManager.PersistenceManagement
{
    public enum KeyType
    {
        /// <summary>The key that checks firmware update packages.</summary>
        FirmwareUpdate,

        /// <summary>The key that protects the profile passwords.</summary>
        ProfilePassword
    }
}
