// Stand-in for the certificate manager library's hash key utility
// (DD.CertificateManager.PersistenceManagement.Utility), outside code that cannot be had: the hash
// key of a file is its SHA-256.
namespace DD.CertificateManager.PersistenceManagement.Utility
{
    using System.IO;
    using System.Security.Cryptography;

    public class GenerateHashKey
    {
        /// <summary>The SHA-256 of the file; null when it is missing.</summary>
        public byte[] CreateHashKey(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return null;
            }
            using (SHA256 sha = SHA256.Create())
            using (FileStream stream = File.OpenRead(filePath))
            {
                return sha.ComputeHash(stream);
            }
        }
    }
}
