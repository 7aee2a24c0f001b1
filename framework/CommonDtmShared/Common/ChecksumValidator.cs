using System.Collections.Generic;
using System.IO;
using DllCheckSumManager;

namespace CommonDtmShared.Common
{
    /// <summary>
    /// Checks a native library against the hashes accepted for it before the interpreters load it.
    /// </summary>
    public static class ChecksumValidator
    {
        /// <summary>
        /// True when the file exists and its SHA-256 is one of the possible keys. The interpreters
        /// build Windows paths ("folder\file"), read with the platform's separator.
        /// </summary>
        public static bool ValidateChecksum(string filePath, List<byte[]> possibleHashKeys)
        {
            return new ValidateDllCheckSum().ValidateChecksum(filePath?.Replace('\\', Path.DirectorySeparatorChar), possibleHashKeys);
        }
    }
}
