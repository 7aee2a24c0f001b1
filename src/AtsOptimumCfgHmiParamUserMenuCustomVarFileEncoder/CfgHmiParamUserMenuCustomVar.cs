namespace AtsOptimumCfgHmiParamUserMenuCustomVarFileEncoder
{
    public class CfgHmiParamUserMenuCustomVar
    {
        public CfgHmiParamUserMenuCustomVar()
        {
        } 
        /// <summary>
        /// Offsets of each field in the file, in bytes from its start. Each offset must equal the
        /// previous offset plus that field's size in the size enum, e.g. UserMenuElements 52 + 50 =
        /// PVIS 102.
        /// </summary>
        public enum CfgHmiParamUserMenuCustomVarBytePosition
        {
            /// <summary>
            /// Field sizes give no gap here, yet SUP starts at 2 after GSP at 1 with size 1, so
            /// each 2-byte field from SUP onward begins on an even offset.
            /// </summary>
            MDT = 000,
            GSP = 1, //Speed unit
            SUP = 2, // Parking speed setting
            SBP1 = 4,
            SBP2 = 6,
            MP1 = 8,
            MP2 = 10,
            MP3 = 12,
            MP4 = 14,
            MP5 = 16,
            IAD1 = 18, // Display destination index 1
            IAD2 = 20, // Display destination index 2
            IAD3 = 22,
            IAD4 = 24,
            FAD1 = 26, // Display destination name 1
            FAD2 = 27, // Display destination name 2
            FAD3 = 28,
            FAD4 = 29,
            KLCK = 30, // Parameters/Words/bites options (Unlock, clutch and reverse gear)
            BCKL = 32,
            UserMenuLabel = 33,
            NbUserMenuElements = 51,
            /// <summary>
            /// Fifty bytes hold up to 25 two-byte menu positions, after a one-byte count at 51.
            /// </summary>
            UserMenuElements = 52,
            PVIS = 102,        // Voice/Screen Options
            ProductApplicationName = 103,
            ProductSerialNumber = 119,
            ServiceMsgLine1 = 131,
            ServiceMsgLine2 = 154,
            ServiceMsgLine3 = 177,
            ServiceMsgLine4 = 200,
            ServiceMsgLine5 = 223,
            QRCodeNo = 246, // Number of QR codes
            /// <summary>
            /// Each QR code takes a 15-byte label then a 154-byte data field, so the next label
            /// sits 169 bytes later: 247 + 169 = 416.
            /// </summary>
            QRCode1Lbl = 247, // Label to be displayed on HMI page of QR Code 1
            QRCode1Add = 262, // Data to be encoded in QR Code 1
            QRCode2Lbl = 416,
            QRCode2Add = 431,
            QRCode3Lbl = 585,
            QRCode3Add = 600,
            QRCode4Lbl = 754,
            QRCode4Add = 769,
        }
        /// <summary>
        /// Byte count of each field, keyed by the same names as the position enum, so the two enums
        /// must be changed together.
        /// </summary>
        public enum CfgHmiParamUserMenuCustomVarByteSize
        {
            MDT = 1,
            GSP = 1, //Speed unit
            SUP = 2, // Parking speed setting
            SBP1 = 2,
            SBP2 = 2,
            MP1 = 2,
            MP2 = 2,
            MP3 = 2,
            MP4 = 2,
            MP5 = 2,
            IAD1 = 2, // Display destination index 1
            IAD2 = 2, // Display destination index 2
            IAD3 = 2,
            IAD4 = 2,
            FAD1 = 1, // Display destination name 1
            FAD2 = 1, // Display destination name 2
            FAD3 = 1,
            FAD4 = 1,
            KLCK = 2, // Parameters/Words/bites options (Unlock, clutch and reverse gear)
            BCKL = 1,
            UserMenuLabel = 18,
            NbUserMenuElements = 1,
            UserMenuElements = 50,
            PVIS = 1,        // Voice/Screen Options
            ProductApplicationName = 16,
            ProductSerialNumber = 12,
            ServiceMsgLine1 = 23,
            ServiceMsgLine2 = 23,
            ServiceMsgLine3 = 23,
            ServiceMsgLine4 = 23,
            ServiceMsgLine5 = 23,
            QRCodeNo = 1, // Number of QR codes
            QRCode1Lbl = 15, // Label to be displayed on HMI page of QR Code 1
            QRCode1Add = 154, // Data to be encoded in QR Code 1
            QRCode2Lbl = 15,
            QRCode2Add = 154,
            QRCode3Lbl = 15,
            QRCode3Add = 154,
            QRCode4Lbl = 15,
            QRCode4Add = 154,
        }
    }
}
