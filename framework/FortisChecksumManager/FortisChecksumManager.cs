using System.Collections.Generic;
using CommonDtmShared.Common;

namespace FortisChecksumManager
{
    /// <summary>
    /// The SHA-256 hashes accepted for the files the Fortis services open or run: its help files
    /// (CHM, and the programming manual and online help footprints by language key) and the zip
    /// tool (Exe). No Fortis help file is shipped, so no help hash is listed and each help check
    /// refuses the file; the zip tool is the one the build ships beside the binaries.
    /// </summary>
    public static class FortisChecksumManager
    {
        public static List<byte[]> PossibleCHMHashKeys = new List<byte[]>();

        public static Dictionary<string, string> ProgrammingManualHashKeys = new Dictionary<string, string>();

        public static Dictionary<string, string> OnlineHelpHashKeys = new Dictionary<string, string>();

        public static List<byte[]> PossibleExeHashKeys = EngineFileHashes.Of("minizip.exe");
    }
}
