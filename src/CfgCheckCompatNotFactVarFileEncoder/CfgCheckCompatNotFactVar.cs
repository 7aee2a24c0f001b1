/*
 * Describes one fixed byte layout as parallel enums: the ten parameter labels, an offset enum and
 * a size enum for them, and a second offset/size pair that repeats those fields with a Check
 * prefix and adds three more. The encoder turns a parameter Id into an offset and a size with
 * Enum.Parse, so member names must match the Ids and stay the same across each offset/size pair.
 */
namespace CfgCheckCompatNotFactVarFileEncoder
{
    public class CfgCheckCompatNotFactVar
    {
        public enum ParamsOFCommonNotFactVarFile
        {
            VGP, VFD, C1CT, C1SV, C1SB, C1HV, CTVU, NCD, SCAL, PWVU
        }
        /// <summary>
        /// Each offset is the previous offset plus the previous size: NCD at 14 with size 1 puts
        /// SCAL at 15, and PWVU at 16 with size 2 ends the block at byte 18.
        /// </summary>
        public enum CommonNotFactVarFileInfoOffset
        {
            VGP = 0,    //0
            VFD = 2,    //2
            C1CT = 4,   //4
            C1SV = 6,   //6
            C1SB = 8,   //8
            C1HV = 10,  //10
            CTVU = 12,  //12
            NCD = 14,   //14
            SCAL = 15,   //15
            PWVU = 16,   //16
        }
        public enum CommonNotFactVarFileInfoSize
        {
            VGP = 2,    //0
            VFD = 2,    //2
            C1CT = 2,   //4
            C1SV = 2,   //6
            C1SB = 2,   //8
            C1HV = 2,   //10
            CTVU = 2,   //12
            NCD = 1,   //14
            SCAL = 1,   //15
            PWVU = 2,   //16
        }

        /// <summary>
        /// The first ten offsets repeat the block above; CO1G takes 18 to 19 and CO1C takes byte
        /// 20, while OCCT sits at 24, so no named field covers bytes 21 to 23.
        /// </summary>
        public enum CfgCheckCompatNotFactVarBytePosition
        {
            CheckVGP = 0,    //0
            CheckVFD = 2,    //2
            CheckC1CT = 4,   //4
            CheckC1SV = 6,   //6
            CheckC1SB = 8,   //8
            CheckC1HV = 10,  //10
            CheckCTVU = 12,  //12
            CheckNCD = 14,   //14
            CheckSCAL = 15,   //15
            CheckPWVU = 16,   //16
            CO1G = 18,   //18
            CO1C = 20,   //20
            OCCT = 24,   //24           
        }

        public enum CfgCheckCompatNotFactVarByteSize
        {
            CheckVGP = 2,    //0
            CheckVFD = 2,    //2
            CheckC1CT = 2,   //4
            CheckC1SV = 2,   //6
            CheckC1SB = 2,   //8
            CheckC1HV = 2,   //10
            CheckCTVU = 2,   //12
            CheckNCD = 1,   //14
            CheckSCAL = 1,   //15
            CheckPWVU = 2,   //16
            CO1G = 2,   //18
            CO1C = 1,   //20
            OCCT = 1,   //24           
        }
    }
}
