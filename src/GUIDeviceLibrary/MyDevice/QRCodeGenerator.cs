using System;
using System.Drawing;

namespace GUIDeviceLibrary.MyDevice
{
    /// <summary>
    /// The QR-code encoder the device panels draw their product link with, handed on to the QRCoder
    /// package: CreateQrCode encodes the text at an error-correction level, and the code's
    /// GetGraphic draws it as a black and white bitmap.
    /// </summary>
    public class QRCodeGenerator
    {
        /// <summary>The error-correction levels: about 7, 15, 25 and 30 percent of the code may be lost.</summary>
        public enum ECCLevel
        {
            L,
            M,
            Q,
            H
        }

        public QRCode CreateQrCode(string plainText, ECCLevel eccLevel)
        {
            using (var generator = new QRCoder.QRCodeGenerator())
            {
                var level = (QRCoder.QRCodeGenerator.ECCLevel)Enum.Parse(typeof(QRCoder.QRCodeGenerator.ECCLevel), eccLevel.ToString());
                return new QRCode(generator.CreateQrCode(plainText, level));
            }
        }

        /// <summary>An encoded QR code.</summary>
        public class QRCode
        {
            private readonly QRCoder.QRCodeData data;

            internal QRCode(QRCoder.QRCodeData data)
            {
                this.data = data;
            }

            /// <summary>The number of modules on a side, quiet zone included.</summary>
            public int ModuleCount => data.ModuleMatrix.Count;

            /// <summary>The code drawn with each module a square of that many pixels.</summary>
            public Bitmap GetGraphic(int pixelsPerModule)
            {
                using (var code = new QRCoder.QRCode(data))
                    return code.GetGraphic(pixelsPerModule);
            }
        }
    }
}
