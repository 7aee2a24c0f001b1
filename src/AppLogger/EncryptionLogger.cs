using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace AppLogger
{
    public class EncryptionLogger : ILogger
    {
        private readonly string _LogFilePath;
        private static readonly object _fileLock = new object();

        private const string PublicKey = "D+/XsdTzdne6L2NR7HLk5g==";

        // Cached AES key — derived once, reused on every encrypt operation
        private static byte[]? _cachedKey;

        private static string PrivateKey
        {
            get
            {
                string key = "YOUR_ENCRYPTION_SECRET_KEY";
                string? envKey = Environment.GetEnvironmentVariable("APP_ENCRYPTION_SECRET_KEY");
                if (envKey != null)
                    key = envKey;
                return key;
            }
        }

        // Derives the AES key once and caches it for all subsequent calls
        private static byte[] GetAesKey()
        {
            if (_cachedKey == null)
            {
                string key = PrivateKey;
                _cachedKey = Encoding.UTF8.GetByteCount(key) == 32
                    ? Encoding.UTF8.GetBytes(key)
                    : SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(key));
            }
            return _cachedKey;
        }

        public EncryptionLogger(string logPath)
        {
            _LogFilePath = logPath;
            var directory = new FileInfo(_LogFilePath).Directory;
            if (directory != null && !directory.Exists)
            {
                Directory.CreateDirectory(directory.FullName);
            }
        }

        public void Log(LogLevel logType, string componentName, string message, string detailMessage = "", string PublicKey = "", int? randumNo = null)
        {
            lock (_fileLock)
            {
                try
                {
                    DateTime currentDateTime = DateTime.Now;
                    var sb = new StringBuilder(128);
                    sb.Append(randumNo);
                    sb.Append(currentDateTime.ToString("dd/MM/yyyy HH:mm:ss.ff"));
                    sb.Append(" | ").Append(logType);
                    sb.Append(" | ").Append(componentName);
                    sb.Append(" | ").Append(message);
                    sb.Append(" | ").Append(detailMessage);

                    string logString = sb.ToString();
                    string encryptedText = AesEncrypt(logString, string.IsNullOrEmpty(PublicKey) ? PublicKey : PublicKey);

                    using (var stream = new FileStream(_LogFilePath, FileMode.Append, FileAccess.Write, FileShare.Read))
                    {
                        using (StreamWriter outputFile = new StreamWriter(stream))
                        {
                            outputFile.WriteLine(encryptedText);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
        }

        public string AesEncrypt(string plainText, string publicKey)
        {
            try
            {
                using (Aes aesAlg = Aes.Create())
                {
                    aesAlg.Mode = CipherMode.CBC;
                    aesAlg.Key = GetAesKey();
                    aesAlg.IV = Convert.FromBase64String(string.IsNullOrEmpty(publicKey) ? PublicKey : publicKey);

                    using (var msEncrypt = new MemoryStream())
                    {
                        using (var csEncrypt = new CryptoStream(msEncrypt, aesAlg.CreateEncryptor(), CryptoStreamMode.Write))
                        using (var swEncrypt = new StreamWriter(csEncrypt))
                        {
                            swEncrypt.Write(plainText);
                            swEncrypt.Flush();
                            csEncrypt.FlushFinalBlock();
                            return Convert.ToBase64String(msEncrypt.ToArray());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return string.Empty;
            }
        }

        public static string AesDecrypt(string Text, string publicKey = "")
        {
            try
            {
                using (Aes aesAlg = Aes.Create())
                {
                    aesAlg.Mode = CipherMode.CBC;
                    aesAlg.Key = GetAesKey();
                    aesAlg.IV = Convert.FromBase64String(string.IsNullOrEmpty(publicKey) ? PublicKey : publicKey);

                    using (var msEncrypt = new MemoryStream(Convert.FromBase64String(Text)))
                    using (var csEncrypt = new CryptoStream(msEncrypt, aesAlg.CreateDecryptor(), CryptoStreamMode.Read))
                    using (var swEncrypt = new StreamReader(csEncrypt))
                    {
                        return swEncrypt.ReadToEnd();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return string.Empty;
            }
        }

        public static byte[] GenerateRandomPublicKey()
        {
            byte[] key = new byte[16];
            RandomNumberGenerator.Create().GetBytes(key);
            return key;
        }

        public void ActionLog(string componentName, string message, string detailMessage = "")
        {
        }
    }
}
