using CommonDtmShared.Common.Cryptographic;
using CommonDtmShared.Common;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Atv71Interpreter
{
    /// <summary>
    /// Holds the lists of accepted hashes that the interpreter and wrapper libraries are checked
    /// against before any native code is loaded.
    /// </summary>
    public class Atv71ChecksumManager
    {
        #region public attributes

        /// <summary>
        /// A file passes when its hash matches any entry, so adding an entry accepts another build
        /// without removing the old one.
        /// </summary>
        public static List<byte[]> PossibleGHashKeys = new List<byte[]>
        {
        new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 }
        };
        public static List<byte[]> PossibleWHashKeys = new List<byte[]>
        {
        new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 }

        };
        
        
        #endregion public attributes
    }
}
