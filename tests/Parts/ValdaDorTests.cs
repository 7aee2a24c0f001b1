using UIMessagesLibrary.UISpecificMessages;
using ValdaDor.Resolver;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>The Fortis digital encoder presenter (113) answering its panel from the drive's parameters.</summary>
    [Collection("ArchitectureKernel")]
    public class ValdaDorTests
    {
        private static bool ShowFres(string firmware, string c1ct)
        {
            using (var kernel = new DriveModuleKernel(DriveModuleKernel.DeviceParameters(),
                DriveModuleKernel.DeviceParameters("VGP=value='" + firmware + "'", "C1CT=value='" + c1ct + "'"), string.Empty, string.Empty))
            {
                var presenter = new DigitalEncoderResolverBusiness();
                presenter.SetKernel(kernel.Kernel);
                presenter.InitializePresenter("DigitalEncoderPanel");
                var response = (GetInfoRsp)presenter.TreatCurrentRequest(new GetInfoRqst("DigitalEncoderPanel") { InfoId = "ShowFRESControl" });
                return (bool)response.Value;
            }
        }

        [Fact]
        public void TheFresControlShowsOnlyBeforeFirmwareOneAndWithoutTheShadowMotorType()
        {
            Assert.True(ShowFres("0", "12"));
            Assert.False(ShowFres("2", "12"));
            Assert.False(ShowFres("0", "76"));
            // A firmware value that does not read as a number counts as 0.
            Assert.True(ShowFres("V1.2", "12"));
        }
    }
}
