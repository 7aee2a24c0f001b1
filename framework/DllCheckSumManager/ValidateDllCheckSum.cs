using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace DllCheckSumManager
{
    /// <summary>
    /// Integrity checks of the files the DTM runs or loads from outside: a file's SHA-256 must be
    /// one of the keys known for it.
    /// </summary>
    public class ValidateDllCheckSum
    {
        /// <summary>
        /// The third-party libraries the DTM ships beside its binaries, with the SHA-256 of the
        /// released file (Newtonsoft.Json 13.0.4, DotNetZip 1.16.0, JetBrains.Annotations 2026.2.0).
        /// </summary>
        private static readonly Dictionary<string, string> ThirdPartyDllHashes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "Newtonsoft.Json.dll", "f0c07af0e84d4dd4da4bd7823ba4535bc0481b3bf623ed40b659b68147a6bb75" },
            { "DotNetZip.dll", "8e9c0362e9bfb3c49af59e1b4d376d3e85b13aed0fbc3f5c0e1ebc99c07345f3" },
            { "JetBrains.Annotations.dll", "62966c7c73eaa1736b20cbb2fcc75cebb77ecf1e23bd52f3ce693f1663dcec4c" }
        };

        /// <summary>
        /// True when every known third-party library found in the folder is the released file;
        /// one that was changed fails the check. A library not shipped in the folder is not loaded
        /// and not checked.
        /// </summary>
        public bool ValidateThirdPartyDll(string binFolderPath)
        {
            foreach (KeyValuePair<string, string> dll in ThirdPartyDllHashes)
            {
                string path = Path.Combine(binFolderPath, dll.Key);
                if (File.Exists(path) && !string.Equals(ToHex(ComputeHash(path)), dll.Value, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>True when the library of that file name is one whose released file is known.</summary>
        public bool IsKnownDLL(string dllName)
        {
            return dllName != null && ThirdPartyDllHashes.ContainsKey(dllName);
        }

        /// <summary>True when the file is the released file of the known library of that name.</summary>
        public bool ValidateDllChecksum(string filePath, string dllName)
        {
            return IsKnownDLL(dllName) && File.Exists(filePath)
                && string.Equals(ToHex(ComputeHash(filePath)), ThirdPartyDllHashes[dllName], StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>True when the file exists and its SHA-256 is one of the possible keys.</summary>
        public bool ValidateChecksum(string filePath, List<byte[]> possibleHashKeys)
        {
            if (possibleHashKeys == null || !File.Exists(filePath))
            {
                return false;
            }
            byte[] hash = ComputeHash(filePath);
            return possibleHashKeys.Any(key => key != null && key.SequenceEqual(hash));
        }

        private static byte[] ComputeHash(string filePath)
        {
            using (SHA256 sha = SHA256.Create())
            using (FileStream stream = File.OpenRead(filePath))
            {
                return sha.ComputeHash(stream);
            }
        }

        private static string ToHex(byte[] bytes)
        {
            return BitConverter.ToString(bytes).Replace("-", string.Empty);
        }
    }
}
