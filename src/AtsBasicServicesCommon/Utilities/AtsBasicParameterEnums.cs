/*
 * Holds the integer codes this device uses for selector parameters, fault codes and HMIS status,
 * as nested enums so that raw values read from the device can be cast to named members. The status
 * handlers cast HMIS readings to HmisParameterEnumValues and fault readings to
 * LftParameterEnumValues. Members are not listed in numeric order, and a value with no member
 * still casts to an unnamed enum value.
 */
namespace AtsBasicServicesCommon.Utilities
{
    public class AtsBasicParameterEnums
    {
        /// <summary>
        /// The same number can mean different members in different enums. For example, 163 is
        /// AIFLOC here, LCC in PsaParameterValues and CD03 in PslParameterValues, so each enum must
        /// be read on its own.
        /// </summary>
        public enum CsaParameterValues : int
        {
            NO = 0,
            AO1 = 1,
            AIFLOC = 163,
            TH1S = 350,
        }

        /// <summary>
        /// Each selector enum starts with NO = 0, which is also the default value of any enum field
        /// of this type.
        /// </summary>
        public enum CslParameterValues : int
        {
            NO = 0,
            LIRUN = 1,
            LIFRD = 2,
            LINST = 12,
            LIFLO = 17,
            LIRSF = 18,
            LIETF = 27,
            LICCS = 40,
            LIINH = 41,
            LILES = 61,
            LIBSTE = 101,
            R1 = 145,
            R2 = 146,
            PRHA = 407,
        }

        public enum PsaParameterValues : int
        {
            NO = 0,
            AI1 = 1,
            OCR = 129,
            OPR = 139,
            THR = 140,
            TER = 159,
            LCC = 163,
            MDB = 164,
            CAN = 167,
            NET = 169,
            OCO = 401,
            OTR = 402,
            IQRW = 403,
        }

        /// <summary>
        /// Values inside this enum are all distinct, so each code casts back to exactly one name.
        /// </summary>
        public enum PslParameterValues : int
        {
            NO = 0,
            LI1 = 129,
            LI2 = 130,
            LI3 = 131,
            LI4 = 132,
            LLC = 73,
            YES = 128,
            FLT = 1,
            ERN = 26,
            RUN = 2,

            CNF0 = 48,
            RDY = 127,
            ULA = 21,
            OLA = 22,
            THA = 91,
            USA = 88,
            TAD = 14,
            CD1 = 98,
            CD2 = 99,

            TEMP= 389,

            INH = 399,

            TDLY= 390,

            HMI = 391,

            BMP = 42,

            EFA = 87,

            BPS = 408,
            ILBA = 426,

            PHF = 421,
            
            OPF = 422,
            
            ULBA = 424,
            
            OSA = 423,

            AG1 = 80,
            AG2 = 81,
            AG3 = 82,
            AG4 = 492,
            AG5 = 493,

            /// <summary>
            /// CD00 to CD15 occupy 160 to 175 consecutively, so a member's value is 160 plus its
            /// two-digit suffix; for example, CD09 = 169.
            /// </summary>
            CD00 = 160,
            CD01 = 161,
            CD02 = 162,
            CD03 = 163,
            CD04 = 164,
            CD05 = 165,
            CD06 = 166,
            CD07 = 167,
            CD08 = 168,
            CD09 = 169,
            CD10 = 170,
            CD11 = 171,
            CD12 = 172,
            CD13 = 173,
            CD14 = 174,
            CD15 = 175,

            /// <summary>
            /// C100 to C115, C200 to C215 and C300 to C315 continue in blocks of 16. Each value is
            /// 176 + 16 × (first digit − 1) + the last two digits; for example, C207 = 176 + 16 + 7
            /// = 199.
            /// </summary>
            C100 = 176,
            C101 = 177,
            C102 = 178,
            C103 = 179,
            C104 = 180,
            C105 = 181,
            C106 = 182,
            C107 = 183,
            C108 = 184,
            C109 = 185,
            C110 = 186,
            C111 = 187,
            C112 = 188,
            C113 = 189,
            C114 = 190,
            C115 = 191,

            C200 = 192,
            C201 = 193,
            C202 = 194,
            C203 = 195,
            C204 = 196,
            C205 = 197,
            C206 = 198,
            C207 = 199,
            C208 = 200,
            C209 = 201,
            C210 = 202,
            C211 = 203,
            C212 = 204,
            C213 = 205,
            C214 = 206,
            C215 = 207,

            C300 = 208,
            C301 = 209,
            C302 = 210,
            C303 = 211,
            C304 = 212,
            C305 = 213,
            C306 = 214,
            C307 = 215,
            C308 = 216,
            C309 = 217,
            C310 = 218,
            C311 = 219,
            C312 = 220,
            C313 = 221,
            C314 = 222,
            C315 = 223,

            OLMA = 402,
            TS1A = 474,
            TP1A = 485,
            STT = 496,
        } 

        /// <summary>
        /// NOF and NoFault share 0, so both names parse to the same value; every other member has
        /// its own distinct code.
        /// </summary>
        public enum LftParameterEnumValues : int
        {
            NOF = 0,
            NoFault = NOF, // The name the protocol services (139) give it.
            EEF1 = 2,
            CFF = 3,
            CFI = 4,
            SLF1 = 5,
            ILF = 6,
            EPF1 = 8,
            OCF = 9,
            PIF = 11,
            MDDF = 14,
            CLF = 15,
            OHF = 16,
            OLF = 17,
            FRF = 18,
            OSF = 19,
            OPF = 20,
            PHF = 21,
            USF = 22,
            INF1 = 26,
            INF3 = 28,
            INF4 = 29,
            EEF2 = 30,
            SDF = 35,
            SLF2 = 42,
            SLF3 = 45,
            TJF = 54,
            INFB = 53,
            INFE = 69,
            LCF = 64,
            CFI2 = 77,
            FFDF = 80,
            INF8 = 40,
            ULF =100,
            OLC =101,
            TLSF=148,
            INFL=149,
            TH1F = 187,
            T1CF=188,
            INFP=154,
            INFF=151,
            FWER=152,
            SCF3=32,
            SPFC=211,
            INFZ=215,
            SPTF=216,
            SMPF=217,
            FWMC=218,
            BYF1=222,
            BYF2=223,
            CPSF=224,
            BYF3=225,
            INF5=227,
            BYF4=233,
            FWPF=214,
            
            INFQ=229,
            NOSF=231,
            
            LCCF=232,
        }

        /// <summary>
        /// ControlPanelOpsStatusHandler tests readings against STO (30) in IsDeviceAtSto and
        /// against ACC (5) and DEC (6) in RunOperation. The int underlying type holds any ushort
        /// reading without loss.
        /// </summary>
        public enum HmisParameterEnumValues : int
        {
            RDY=2,
            NST=3,
            RUN=4,
            ACC=5,
            DEC=6,
            CLI=7,
            FA=20,
            OK=21,
            EP=22,
            FLT=23,
            DCP= 25,
            ST=19,
            TC=18,
            FWUP = 36,
            HEA = 63,
            BYP=64,
            
            STO=30,
            BRL=65,

            
            NLP=11,
            TBS=66,
            SST=69,
            CLA = 68
        }
    }
}
