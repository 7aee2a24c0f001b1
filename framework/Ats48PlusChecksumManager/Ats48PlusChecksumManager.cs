using System.Collections.Generic;
using CommonDtmShared.Common;

namespace Ats48PlusChecksumManager
{
    /// <summary>
    /// The SHA-256 hashes accepted for the zip tool (minizip.exe) the ATS48Plus DTM runs to pack
    /// and unpack configuration packages: that of the file this build ships (EngineFileHashes), so
    /// a changed file fails the check.
    /// </summary>
    public static class Ats48PlusChecksumManager
    {
        public static List<byte[]> PossibleExeHashKeys = EngineFileHashes.Of("minizip.exe");
    }
}
