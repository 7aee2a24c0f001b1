// Stand-in for the certificate manager library's public key persistence manager
// (DD.CertificateManager.PersistenceManagement), outside code that cannot be had. A DTM's public
// key files lie in its folder as "identifier.KeyType.key", kept as the key file of
// CertificatePersistenceManager is. Only the members the DTM calls are here.
namespace DD.CertificateManager.PersistenceManagement
{
    using System.IO;

    public class PublicKeyPersistenceManager
    {
        private readonly CertificatePersistenceManager keyFiles = new CertificatePersistenceManager();
        private string identifier;
        private string folderPath;

        /// <summary>Binds the manager to a driver's identifier and its folder; false when the folder is missing.</summary>
        public bool Initialize(string identifier, string folderPath)
        {
            this.identifier = identifier;
            this.folderPath = folderPath;
            return keyFiles.Initialize(identifier, folderPath);
        }

        /// <summary>The decrypted public key file of a KeyType (given as its number); null when it is missing or does not decrypt.</summary>
        public byte[] DecryptPublicKeyFile(int keyType)
        {
            if (identifier == null || folderPath == null)
            {
                return null;
            }
            return keyFiles.DecryptKeyFile(Path.Combine(folderPath, identifier + "." + (KeyType)keyType + ".key"));
        }
    }
}
