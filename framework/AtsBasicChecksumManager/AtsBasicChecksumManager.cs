using System.Collections.Generic;
using CommonDtmShared.Common;

namespace AtsBasicChecksumManager
{
    /// <summary>
    /// The SHA-256 hashes accepted for the native files the AtsBasic DTM loads or runs: the
    /// parameter library (G), its wrapper (W) and the zip tool (Exe): those of the parameter
    /// engine files and of the zip tool this build ships (EngineFileHashes).
    /// </summary>
    public static class AtsBasicChecksumManager
    {
        public static List<byte[]> PossibleGHashKeys = EngineFileHashes.Of("ATS_GP.dll");

        public static List<byte[]> PossibleWHashKeys = EngineFileHashes.Of("AtlasWrapper.dll");

        public static List<byte[]> PossibleExeHashKeys = EngineFileHashes.Of("minizip.exe");
    }
}
