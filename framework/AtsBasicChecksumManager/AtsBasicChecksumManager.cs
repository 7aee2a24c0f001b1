using System.Collections.Generic;

namespace AtsBasicChecksumManager
{
    /// <summary>
    /// The SHA-256 hashes accepted for the native files the AtsBasic DTM loads or runs: the
    /// parameter library (G), its wrapper (W) and the zip tool (Exe). No build of those files
    /// comes with this code, so no hash is listed and every check refuses the file.
    /// </summary>
    public static class AtsBasicChecksumManager
    {
        public static List<byte[]> PossibleGHashKeys = new List<byte[]>();

        public static List<byte[]> PossibleWHashKeys = new List<byte[]>();

        public static List<byte[]> PossibleExeHashKeys = new List<byte[]>();
    }
}
