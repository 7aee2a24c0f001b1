/*
 * Describes the fixed byte layout of the HMI user-menu variable file as two parallel enums. One
 * enum gives each field's size in bytes. The other gives each field's offset, which is the
 * previous field's offset plus that field's size. The encoder passes both enums to its base class
 * as generic arguments and reads single members as constants to find the name, the menu count and
 * the menu positions.
 */
using Ats48PlusVariableFileEncoder;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Files;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations;
using ParametersManager.Architecture;

namespace CfgHmiParamUserMenuCustomVarFileEncoder
{
    /// <summary>
    /// Holds only the nested layout enums and has no instance state.
    /// </summary>
    public class CfgHmiParamUserMenuCustomVar
    {
        #region enum list preparation

        /// <summary>
        /// The offsets are chained, so resizing or inserting a field moves every later offset. Each
        /// member also needs a size entry of the same name. With the sizes below, the chain starts
        /// GSP=1, SUP=2, SBP1=4, SBP2=6, MP1=8 and reaches MP5=16.
        /// </summary>
        public enum CfgHmiParamUserMenuCustomVarBytePosition
        {
            /// <summary>
            /// The first field starts at byte 0 of the buffer.
            /// </summary>
            MDT = 0,
            GSP = MDT + (int)CfgHmiParamUserMenuCustomVarByteSize.MDT,
            SUP = GSP + (int)CfgHmiParamUserMenuCustomVarByteSize.GSP,
            SBP1 = SUP + (int)CfgHmiParamUserMenuCustomVarByteSize.SUP,
            SBP2 = SBP1 + (int)CfgHmiParamUserMenuCustomVarByteSize.SBP1,
            MP1 = SBP2 + (int)CfgHmiParamUserMenuCustomVarByteSize.SBP2,
            MP2 = MP1 + (int)CfgHmiParamUserMenuCustomVarByteSize.MP1,
            MP3 = MP2 + (int)CfgHmiParamUserMenuCustomVarByteSize.MP2,
            MP4 = MP3 + (int)CfgHmiParamUserMenuCustomVarByteSize.MP3,
            MP5 = MP4 + (int)CfgHmiParamUserMenuCustomVarByteSize.MP4,
            IAD1 = MP5 + (int)CfgHmiParamUserMenuCustomVarByteSize.MP5,
            IAD2 = IAD1 + (int)CfgHmiParamUserMenuCustomVarByteSize.IAD1,
            IAD3 = IAD2 + (int)CfgHmiParamUserMenuCustomVarByteSize.IAD2,
            IAD4 = IAD3 + (int)CfgHmiParamUserMenuCustomVarByteSize.IAD3,
            /// <summary>
            /// FAD1 is 26 because IAD1 to IAD4 take two bytes each, starting from 18.
            /// </summary>
            FAD1 = IAD4 + (int)CfgHmiParamUserMenuCustomVarByteSize.IAD4,
            FAD2 = FAD1 + (int)CfgHmiParamUserMenuCustomVarByteSize.FAD1,
            FAD3 = FAD2 + (int)CfgHmiParamUserMenuCustomVarByteSize.FAD2,
            FAD4 = FAD3 + (int)CfgHmiParamUserMenuCustomVarByteSize.FAD3,
            EMDT = FAD4 + (int)CfgHmiParamUserMenuCustomVarByteSize.FAD4,
            KLCK = EMDT + (int)CfgHmiParamUserMenuCustomVarByteSize.EMDT,
            BCKL = KLCK + (int)CfgHmiParamUserMenuCustomVarByteSize.KLCK,
            /// <summary>
            /// UserMenuLabel is 34, after KLCK (31, 2 bytes) and BCKL (33, 1 byte).
            /// </summary>
            UserMenuLabel = BCKL + (int)CfgHmiParamUserMenuCustomVarByteSize.BCKL,
            /// <summary>
            /// NbUserMenuElements is 52 (34 + 18). The encoder writes the menu entry count into
            /// this single byte.
            /// </summary>
            NbUserMenuElements = UserMenuLabel + (int)CfgHmiParamUserMenuCustomVarByteSize.UserMenuLabel,
            /// <summary>
            /// UserMenuElements is 53. Its 50 bytes run through 102, which puts PVIS at 103.
            /// </summary>
            UserMenuElements = NbUserMenuElements + (int)CfgHmiParamUserMenuCustomVarByteSize.NbUserMenuElements,
            PVIS = UserMenuElements + (int)CfgHmiParamUserMenuCustomVarByteSize.UserMenuElements,
            /// <summary>
            /// ProductApplicationName is 104. Its 16 bytes (104 to 119) receive the reversed bytes
            /// of the PAN parameters.
            /// </summary>
            ProductApplicationName = PVIS + (int)CfgHmiParamUserMenuCustomVarByteSize.PVIS,
            ProductSerialNumber = ProductApplicationName + (int)CfgHmiParamUserMenuCustomVarByteSize.ProductApplicationName,
            ServiceMsgLine1 = ProductSerialNumber + (int)CfgHmiParamUserMenuCustomVarByteSize.ProductSerialNumber,
            ServiceMsgLine2 = ServiceMsgLine1 + (int)CfgHmiParamUserMenuCustomVarByteSize.ServiceMsgLine1,
            ServiceMsgLine3 = ServiceMsgLine2 + (int)CfgHmiParamUserMenuCustomVarByteSize.ServiceMsgLine2,
            ServiceMsgLine4 = ServiceMsgLine3 + (int)CfgHmiParamUserMenuCustomVarByteSize.ServiceMsgLine3,
            ServiceMsgLine5 = ServiceMsgLine4 + (int)CfgHmiParamUserMenuCustomVarByteSize.ServiceMsgLine4,
            /// <summary>
            /// QRCodeNo is 247, after five 23-byte service lines that start at 132.
            /// </summary>
            QRCodeNo = ServiceMsgLine5 + (int)CfgHmiParamUserMenuCustomVarByteSize.ServiceMsgLine5,
            QRCode1Lbl = QRCodeNo + (int)CfgHmiParamUserMenuCustomVarByteSize.QRCodeNo,
            QRCode1Add = QRCode1Lbl + (int)CfgHmiParamUserMenuCustomVarByteSize.QRCode1Lbl,
            QRCode2Lbl = QRCode1Add + (int)CfgHmiParamUserMenuCustomVarByteSize.QRCode1Add,
            QRCode2Add = QRCode2Lbl + (int)CfgHmiParamUserMenuCustomVarByteSize.QRCode2Lbl,
            QRCode3Lbl = QRCode2Add + (int)CfgHmiParamUserMenuCustomVarByteSize.QRCode2Add,
            QRCode3Add = QRCode3Lbl + (int)CfgHmiParamUserMenuCustomVarByteSize.QRCode3Lbl,
            QRCode4Lbl = QRCode3Add + (int)CfgHmiParamUserMenuCustomVarByteSize.QRCode3Add,
            /// <summary>
            /// QRCode4Add is the last field at 770. With its 154 bytes, the whole layout spans 924
            /// bytes.
            /// </summary>
            QRCode4Add = QRCode4Lbl + (int)CfgHmiParamUserMenuCustomVarByteSize.QRCode4Lbl,
        }

        /// <summary>
        /// Size in bytes of each field. These values drive the offsets above. QR code label and
        /// data fields are written as ASCII text placed into a zero-filled buffer of this size.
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
            EMDT = 1,
            KLCK = 2,
            BCKL = 1,
            UserMenuLabel = 18,
            NbUserMenuElements = 1,
            /// <summary>
            /// Room for the menu positions. The encoder copies at most this many bytes of Position
            /// values.
            /// </summary>
            UserMenuElements = 50,
            PVIS = 1,
            /// <summary>
            /// Sixteen bytes, handled by the encoder as eight two-byte parameters (PanCounter = 16
            /// / 2).
            /// </summary>
            ProductApplicationName = 16,
            ProductSerialNumber = 12,
            ServiceMsgLine1 = 23,
            ServiceMsgLine2 = 23,
            ServiceMsgLine3 = 23,
            ServiceMsgLine4 = 23,
            ServiceMsgLine5 = 23,
            QRCodeNo = 1,
            QRCode1Lbl = 15,
            QRCode1Add = 154,
            QRCode2Lbl = 15,
            QRCode2Add = 154,
            QRCode3Lbl = 15,
            QRCode3Add = 154,
            QRCode4Lbl = 15,
            QRCode4Add = 154,
        }

        #endregion enum list preparation
    }
}
