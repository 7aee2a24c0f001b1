using System.Collections.Generic;

namespace Ats48PlusChecksumManager
{
    /// <summary>
    /// The SHA-256 hashes accepted for the zip tool (minizip.exe) the ATS48Plus DTM runs to pack
    /// and unpack configuration packages. No build of that tool comes with this code, so no hash
    /// is listed and every check refuses the file.
    /// </summary>
    public static class Ats48PlusChecksumManager
    {
        public static List<byte[]> PossibleExeHashKeys = new List<byte[]>();
    }
}
