using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GUIDeviceLibrary.MyDevice;
using HMIDeviceLibraryV2.IdentifyPanel;
using KernelInterfaces.Techno;
using UIMessagesLibrary.UISpecificMessages;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>The identification panel (018) drawing the QR code of the product link its business side sends.</summary>
    public class HMIDeviceLibraryV2Tests
    {
        private const string Link = "http://qrlink.example/ref=ATS480D17Y";

        [Fact]
        public void IdentificationPanelDrawsTheQrCodeOfTheLinkItIsSent()
        {
            using (var panel = new IdentifyInformationPanel())
            {
                var presenter = (IdentifyInformationPresenter)panel.CreateHMIPresenter("Identify");
                presenter.SetMessagesFromExternal(new UiEventMessage[] { new EventInfo("Identify") { InfoId = "UpdateQRCodeLink", Value = Link } });

                var image = (Bitmap)panel.Controls.Find("pbQRCode", true).OfType<PictureBox>().Single().Image;
                int modules = new QRCodeGenerator().CreateQrCode(Link, QRCodeGenerator.ECCLevel.Q).ModuleCount;
                Assert.Equal(modules * 20, image.Width);
                // A quiet zone of four white modules, then the dark corner of the finder pattern.
                Assert.Equal(Color.White.ToArgb(), image.GetPixel(10, 10).ToArgb());
                Assert.Equal(Color.Black.ToArgb(), image.GetPixel(4 * 20 + 10, 4 * 20 + 10).ToArgb());

                // An empty link clears the picture.
                panel.SetQrCodeImage(string.Empty);
                Assert.Null(panel.Controls.Find("pbQRCode", true).OfType<PictureBox>().Single().Image);
            }
        }

    }
}
