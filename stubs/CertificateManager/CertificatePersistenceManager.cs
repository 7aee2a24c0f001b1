// Stand-in for the certificate manager library's persistence manager
// (DD.CertificateManager.PersistenceManagement), outside code that cannot be had. It decrypts a
// DTM's key file: AES-256-CBC under the SHA-256 of the driver's identifier. A file holds a record for
// each driver sharing it: the SHA-256 of that key, the 16-byte IV, the ciphertext's length (4 bytes,
// big-endian) and the ciphertext.
// Only the members the DTM calls are here.
namespace DD.CertificateManager.PersistenceManagement
{
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;

    public class CertificatePersistenceManager : ICertificatePersistenceManager
    {
        private const int IV_LENGTH = 16;
        private const int HASH_LENGTH = 32;
        private string identifier;

        /// <summary>Binds the manager to a driver's identifier and its folder; false when the folder is missing.</summary>
        public bool Initialize(string identifier, string folderPath)
        {
            this.identifier = identifier;
            return !string.IsNullOrEmpty(identifier) && Directory.Exists(folderPath);
        }

        /// <summary>A certificate file's decrypted content; the private and the public certificates are kept the same way as the key file.</summary>
        public byte[] DecryptCertificateFile(string certificateFilePath, bool isPrivateCertificate)
        {
            return DecryptKeyFile(certificateFilePath);
        }

        /// <summary>The DTM's essential key, kept in the folder as the key file "identifier.key".</summary>
        public byte[] DecryptDTMEssentialKey(string folderPath, string identifier)
        {
            return identifier == this.identifier ? DecryptKeyFile(Path.Combine(folderPath, identifier + ".key")) : null;
        }

        /// <summary>The key file's decrypted content; null when the manager is not initialised or the file is missing or does not decrypt.</summary>
        public byte[] DecryptKeyFile(string keyFilePath)
        {
            if (this.identifier == null || !File.Exists(keyFilePath))
            {
                return null;
            }
            byte[] content = File.ReadAllBytes(keyFilePath);
            using (Aes aes = Aes.Create())
            using (SHA256 sha = SHA256.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(this.identifier));
                byte[] keyHash = sha.ComputeHash(aes.Key);
                // The records side by side: the SHA-256 of the key, the IV, the ciphertext's length and the ciphertext.
                for (int at = 0; at + HASH_LENGTH + IV_LENGTH + 4 <= content.Length;)
                {
                    int start = at + HASH_LENGTH + IV_LENGTH + 4;
                    int length = (content[start - 4] << 24) | (content[start - 3] << 16) | (content[start - 2] << 8) | content[start - 1];
                    if (length <= 0 || start + length > content.Length)
                    {
                        return null;
                    }
                    if (keyHash.SequenceEqual(content.Skip(at).Take(HASH_LENGTH)))
                    {
                        aes.IV = content.Skip(at + HASH_LENGTH).Take(IV_LENGTH).ToArray();
                        try
                        {
                            using (ICryptoTransform decryptor = aes.CreateDecryptor())
                            {
                                return decryptor.TransformFinalBlock(content, start, length);
                            }
                        }
                        catch (CryptographicException)
                        {
                            return null;
                        }
                    }
                    at = start + length;
                }
                return null;
            }
        }
    }
}
