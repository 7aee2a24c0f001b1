using System;
using System.Collections.Generic;
using System.Linq;

namespace CommonDtmShared.Common
{
    /// <summary>
    /// The SHA-256 of the parameter engine files this build ships beside the binaries (the wrapper
    /// libraries and device descriptions of stubs/ParameterEngine) and of its zip tool
    /// (minizip.exe), by file name. The build
    /// computes them into EngineFileHashes.g.cs, so a changed or unknown file matches none.
    /// </summary>
    public static partial class EngineFileHashes
    {
        /// <summary>The hashes of the named files, as the checksum lists hold them.</summary>
        public static List<byte[]> Of(params string[] fileNames)
        {
            return fileNames.Where(Sha256.ContainsKey).Select(name => ToBytes(Sha256[name])).ToList();
        }

        private static byte[] ToBytes(string hex)
        {
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }
    }
}
