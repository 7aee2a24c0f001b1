/*
 * Describes the byte layout of a compatibility record of ten parameters, each 1 or 2 bytes long,
 * packed from offset 0x00 to 0x11 (18 bytes). Parameters are identified by member name, so the
 * same name across these enums links an offset, a size and an index.
 */
using System;

namespace AtsBasicCfgCheckCompatNotFactVarFileEncoder
{
    public class CfgCheckCompatNotFactVar
    {
        public CfgCheckCompatNotFactVar()
        {
        }
        // File Info params
        public enum CommonNotFactVarFileInfoOffset :
            int
        {
            /// <summary>
            /// Start offsets; each equals the previous offset plus the previous size, so NCD and
            /// SCAL are single bytes at 0x0E and 0x0F.
            /// </summary>
            VGP = 0x00,
            VFD = 0x02,
            C1CT = 0x04,
            C1SV = 0x06,
            C1SB = 0x08,
            C1HV = 0x0A,
            CTVU = 0x0C,
            NCD = 0x0E,
            SCAL = 0x0F,
            PWVU = 0x10
        }
        public enum CommonNotFactVarFileInfoSize :
            int
        {
            VGP = 0x02,
            VFD = 0x02,
            C1CT = 0x02,
            C1SV = 0x02,
            C1SB = 0x02,
            C1HV = 0x02,
            CTVU = 0x02,
            NCD = 0x01,
            SCAL = 0x01,
            PWVU = 0x02
        }

        // File Index
        public enum ParamsOFCommonNotFactVarFile :
          int
        {
            /// <summary>
            /// Order 0 to 9 of the parameters; the encoder takes their names via nameof.
            /// </summary>
            VGP = 0x00,
            VFD = 0x01,
            C1CT = 0x02,
            C1SV = 0x03,
            C1SB = 0x04,
            C1HV = 0x05,
            CTVU = 0x06,
            NCD = 0x07,
            SCAL = 0x08,
            PWVU = 0x09
        }

        // Byte Position
        public enum CfgCheckCompatNotFactVarBytePosition :
            int
        {
            /// <summary>
            /// Repeats the offsets above with a Check prefix for the encoder's generic base.
            /// </summary>
            CheckVGP = 0x00,
            CheckVFD = 0x02,
            CheckC1CT = 0x04,
            CheckC1SV = 0x06,
            CheckC1SB = 0x08,
            CheckC1HV = 0x0A,
            CheckCTVU = 0x0C,
            CheckNCD = 0x0E,
            CheckSCAL = 0x0F,
            CheckPWVU = 0x10
        }
        public enum CfgCheckCompatNotFactVarByteSize :
            int
        {
            CheckVGP = 0x02,
            CheckVFD = 0x02,
            CheckC1CT = 0x02,
            CheckC1SV = 0x02,
            CheckC1SB = 0x02,
            CheckC1HV = 0x02,
            CheckCTVU = 0x02,
            CheckNCD = 0x01,
            CheckSCAL = 0x01,
            CheckPWVU = 0x02
        }
    }
}
