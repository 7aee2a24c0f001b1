/*
 * Describes the fixed byte layout of one variable file record as two parallel enums: one gives
 * each field's size in bytes, the other its start offset. Every offset is computed from the
 * previous field's offset plus that field's size, so the two enums must keep identical member
 * names and order. The encoder uses both enums as the generic arguments of its base class.
 */
#region using

using ParametersManager.Valorizations.Files;
using CfgHmiParamUserMenuCustomVarFileEncoder;
using ParametersManager.Valorizations.Types;
using ParametersManager.Valorizations.Parameters;
using AtsBasicVariableFileEncoder;

#endregion
namespace CfgHmiParamUserMenuCustomVarFileEncoder
{
    public class CfgHmiParamUserMenuCustomVar
    {
        /// <summary>
        /// Offsets are chained, so changing any size in the size enum moves every later field; the
        /// trailing numbers show the current results and are not checked by the compiler.
        /// </summary>
        public enum CfgHmiParamUserMenuCustomVarBytePosition
        {
            MDT = 0, //0

            GSP = MDT + (int)CfgHmiParamUserMenuCustomVarByteSize.MDT, //1

            SUP = GSP + (int)CfgHmiParamUserMenuCustomVarByteSize.GSP, //2

            SBP1 = SUP + (int)CfgHmiParamUserMenuCustomVarByteSize.SUP, //4

            SBP2 = SBP1 + (int)CfgHmiParamUserMenuCustomVarByteSize.SBP1, //6

            MP1 = SBP2 + (int)CfgHmiParamUserMenuCustomVarByteSize.SBP2, //8

            MP2 = MP1 + (int)CfgHmiParamUserMenuCustomVarByteSize.MP1, //10

            MP3 = MP2 + (int)CfgHmiParamUserMenuCustomVarByteSize.MP2, //12

            MP4 = MP3 + (int)CfgHmiParamUserMenuCustomVarByteSize.MP3, //14

            MP5 = MP4 + (int)CfgHmiParamUserMenuCustomVarByteSize.MP4, //16

            IAD1 = MP5 + (int)CfgHmiParamUserMenuCustomVarByteSize.MP5, //18

            IAD2 = IAD1 + (int)CfgHmiParamUserMenuCustomVarByteSize.IAD1, //20

            IAD3 = IAD2 + (int)CfgHmiParamUserMenuCustomVarByteSize.IAD2, //22

            IAD4 = IAD3 + (int)CfgHmiParamUserMenuCustomVarByteSize.IAD3, //24

            FAD1 = IAD4 + (int)CfgHmiParamUserMenuCustomVarByteSize.IAD4, //26

            FAD2 = FAD1 + (int)CfgHmiParamUserMenuCustomVarByteSize.FAD1, //27

            FAD3 = FAD2 + (int)CfgHmiParamUserMenuCustomVarByteSize.FAD2, //28

            FAD4 = FAD3 + (int)CfgHmiParamUserMenuCustomVarByteSize.FAD3, //29

            KLCK = FAD4 + (int)CfgHmiParamUserMenuCustomVarByteSize.FAD4, //30

            BCKL = KLCK + (int)CfgHmiParamUserMenuCustomVarByteSize.KLCK, //32

            /// <summary>
            /// Example: BCKL starts at 32 and is 1 byte long, so the label starts at 32 + 1 = 33;
            /// its 18 bytes then put the element count at 51.
            /// </summary>
            UserMenuLabel = BCKL + (int)CfgHmiParamUserMenuCustomVarByteSize.BCKL, //33
            NbUserMenuElements = UserMenuLabel + (int)CfgHmiParamUserMenuCustomVarByteSize.UserMenuLabel, //51
            UserMenuElements = NbUserMenuElements + (int)CfgHmiParamUserMenuCustomVarByteSize.NbUserMenuElements, //52
            /// <summary>
            /// The 50-byte menu area starts at 52 and ends just before 102, where PVIS starts.
            /// </summary>
            PVIS = UserMenuElements + (int)CfgHmiParamUserMenuCustomVarByteSize.UserMenuElements, //102
            ProductApplicationName = PVIS + (int)CfgHmiParamUserMenuCustomVarByteSize.PVIS, //103
            ProductSerialNumber = ProductApplicationName + (int)CfgHmiParamUserMenuCustomVarByteSize.ProductApplicationName, //119
            ServiceMsgLine1 = ProductSerialNumber + (int)CfgHmiParamUserMenuCustomVarByteSize.ProductSerialNumber, //131
            ServiceMsgLine2 = ServiceMsgLine1 + (int)CfgHmiParamUserMenuCustomVarByteSize.ServiceMsgLine1, //154
            ServiceMsgLine3 = ServiceMsgLine2 + (int)CfgHmiParamUserMenuCustomVarByteSize.ServiceMsgLine2, //177
            ServiceMsgLine4 = ServiceMsgLine3 + (int)CfgHmiParamUserMenuCustomVarByteSize.ServiceMsgLine3, //200
            /// <summary>
            /// The last field spans bytes 223 to 245, so a complete record is 246 bytes long.
            /// </summary>
            ServiceMsgLine5 = ServiceMsgLine4 + (int)CfgHmiParamUserMenuCustomVarByteSize.ServiceMsgLine4 //223
        }

        /// <summary>
        /// Sizes in bytes, looked up by the same member name as the offsets; a new field needs an
        /// entry in both enums, placed in the same order.
        /// </summary>
        public enum CfgHmiParamUserMenuCustomVarByteSize
        {
            MDT = 1,

            GSP = 1,

            SUP = 2,

            SBP1 = 2,

            SBP2 = 2,

            MP1 = 2,

            MP2 = 2,

            MP3 = 2,

            MP4 = 2,

            MP5 = 2,

            IAD1 = 2,

            IAD2 = 2,

            IAD3 = 2,

            IAD4 = 2,

            FAD1 = 1,

            FAD2 = 1,

            FAD3 = 1,

            FAD4 = 1,

            KLCK = 2,

            BCKL = 1,

            UserMenuLabel = 18, //18
            NbUserMenuElements = 1,
            /// <summary>
            /// Room for 25 two-byte menu positions, matching the 25 * 2 buffer the encoder uses.
            /// </summary>
            UserMenuElements = 50, //50
            PVIS = 1,
            /// <summary>
            /// Sixteen bytes, filled by the encoder from eight two-byte parameter values.
            /// </summary>
            ProductApplicationName = 16, //16
            ProductSerialNumber = 12, // 12
            ServiceMsgLine1 = 23,
            ServiceMsgLine2 = 23,
            ServiceMsgLine3 = 23,
            ServiceMsgLine4 = 23,
            ServiceMsgLine5 = 23
        }
    }
}
