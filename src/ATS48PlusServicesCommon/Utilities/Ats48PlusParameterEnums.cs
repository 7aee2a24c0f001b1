/*
 * Nested enums give names to numeric parameter codes, so raw values can be compared or cast by
 * name. Each number is the code itself, not a position. Members are listed alphabetically, gaps
 * are common, and some enums give one value two names. An int that no member holds casts to an
 * unnamed value, which Enum.IsDefined reports as false.
 */
namespace ATS48PlusServicesCommon.Utilities
{
    public class Ats48PlusParameterEnums
    {
        /// <summary>
        /// Has no state. The enums are reached through the type name, as in
        /// Ats48PlusParameterEnums.PsaParameterValues.NO.
        /// </summary>
        public Ats48PlusParameterEnums() { }

        /// <summary>Tab pages of the device view, as its active tab attribute names them.</summary>
        public enum ActivePageEnumValues
        {
            /// <summary>
            /// This sole member has value 0, so it is also the enum's default.
            /// </summary>
            MonitoringTabPage
        }

        /// <summary>
        /// No member is 0, so default(HmisParameterEnumValues) has no name here.
        /// </summary>
        public enum HmisParameterEnumValues
        {
            ACC = 5,
            BRL = 65,
            BYP = 64,
            CLA = 68,
            CLI = 7,
            DCP = 25,
            DEC = 6,
            DEMO = 70,
            EP = 22,
            FA = 20,
            FLT = 23,
            /// <summary>
            /// FaultSource and FLT both equal 23. Enum.Parse accepts either name, but ToString on
            /// 23 gives only one of them, so compare values rather than names.
            /// </summary>
            FaultSource = FLT, // The name the protocol services (013) give it.
            FWUP = 36,
            HEA = 63,
            NLP = 11,
            NST = 3,
            OK = 21,
            RDY = 2,
            RUN = 4,
            SST = 69,
            ST = 19,
            STB = 67,
            STO = 30,
            TBS = 66,
            TC = 18,
        }

        /// <summary>
        /// Default 0 is NOF. Every code fits in a byte, the highest being CPSF at 224.
        /// </summary>
        public enum LftParameterEnumValues
        {
            BYF = 67,
            CFF = 3,
            CFF2 = 219,
            CFI = 4,
            CFI2 = 77,
            CLF = 15,
            CNF = 7,
            COF = 34,
            COLF = 49,
            CPSF = 224,
            CSF = 99,
            DWF = 41,
            EEF1 = 2,
            EEF2 = 30,
            EPF1 = 8,
            EPF2 = 38,
            FDR2 = 201,
            FRF = 18,
            FWER = 152,
            FWMC = 218,
            FWPF = 214,
            HCF = 73,
            ILF = 6,
            INF1 = 26,
            INF3 = 28,
            INF4 = 29,
            INF6 = 68,
            INF8 = 40,
            INFA = 52,
            INFE = 69,
            INFF = 151,
            INFL = 149,
            INFP = 154,
            INFZ = 215,
            INH = 1,
            LCF = 64,
            LRF = 12,
            NOF = 0,
            /// <summary>
            /// Shares 0 with NOF, so ToString on 0 may give either name.
            /// </summary>
            NstEnd = NOF, // The name the protocol services (013) give it.
            OCF = 9,
            OHF = 16,
            OLC = 101,
            OLF = 17,
            PHF1 = 35,
            PHF2 = 14,
            PHF3 = 20,
            PHF4 = 21,
            PIF = 11,
            SCF3 = 32,
            SLF1 = 5,
            SLF2 = 42,
            SLF3 = 45,
            SMPF = 217,
            SPFC = 211,
            SPTF = 216,
            T1CF = 188,
            TH1F = 187,
            TLSF = 148,
            ULF = 100,
            USF = 22,
        }

        /// <summary>
        /// OCO (401) and OTR (402) exceed a byte. NO at 0 is the default.
        /// </summary>
        public enum PsaParameterValues
        {
            AI1 = 1,
            CAN = 167,
            LCC = 163,
            MDB = 164,
            NET = 169,
            NO = 0,
            OCO = 401,
            OCR = 129,
            OPR = 139,
            OTR = 402,
            TER = 159,
            THR = 140,
        }

        /// <summary>
        /// Listed out of numeric order. NO at 0 is the default.
        /// </summary>
        public enum CsaParameterValues
        {
            AIFLOC = 163,
            TH1S = 350,
            AO1 = 1,
            NO = 0,
        }

        /// <summary>
        /// DO1, DO2, R1 to R3 and the LI members are below 256, while CSCA through STOP use codes
        /// from 403 to 410.
        /// </summary>
        public enum CslParameterValues
        {
            CSCA = 405,
            DO1 = 161,
            DO2 = 228,
            FFSA = 403,
            LICCS = 40,
            LIETF = 27,
            LIFLO = 17,
            LIINH = 41,
            LILES = 61,
            LIRSF = 18,
            LIS = 406,
            NO = 0,
            PRHA = 407,
            R1 = 145,
            R2 = 146,
            R3 = 147,
            RSFT = 404,
            RUN = 410,
            STOP = 409,
        }

        /// <summary>
        /// the PSL - 14 value set
        /// </summary>
        public enum PslParameterValues
        {
            /// <summary>
            /// CD00 to CD15 and C100 to C315 form one unbroken run from 160 to 223, with each group
            /// of sixteen following the last. For example, C2nn is 192 plus nn, so C205 is 197. CD1
            /// (98) and CD2 (99) are separate from CD01 (161) and CD02 (162).
            /// </summary>
            AG1 = 80,
            AG2 = 81,
            AG3 = 82,
            AG4 = 492,
            AG5 = 493,
            AS2 = 406,
            BMP = 42,
            BPS = 408,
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
            CD1 = 98,
            CD10 = 170,
            CD11 = 171,
            CD12 = 172,
            CD13 = 173,
            CD14 = 174,
            CD15 = 175,
            CD2 = 99,
            CNF0 = 48,
            EFA = 87,
            FLT = 1,
            INH = 399,
            ISOL = 409,
            LI1 = 129,
            LI2 = 130,
            LI3 = 131,
            LI4 = 132,
            LLC = 73,
            NO = 0,
            OLA = 22,
            OLMA = 402,
            RDY = 127,
            RUN = 2,
            STT = 496,
            TAD = 14,
            THA = 91,
            TP1A = 485,
            TS1A = 474,
            ULA = 21,
            USA = 88,
            YES = 128,
        }

    }
}
