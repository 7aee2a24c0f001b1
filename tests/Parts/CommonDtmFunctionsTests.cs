using System.Linq;
using CommonDtmFunctions.Protection;
using CommonDtmShared.Protection;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>
    /// The common device functions (023) run on the drive of a kernel: the relock of a
    /// password-protected drive and the motor running check.
    /// </summary>
    [Collection("ArchitectureKernel")]
    public class CommonDtmFunctionsTests
    {
        private const byte ExecuteService = 0x0B;

        private static DriveModuleKernel Kernel(string protectionState, System.Func<byte[], byte[]> drive = null)
        {
            return new DriveModuleKernel(DriveModuleKernel.DeviceParameters(),
                DriveModuleKernel.DeviceParameters("PSST=value='" + protectionState + "'", "COD=value='1234'"),
                string.Empty, DriveModuleKernel.Services(typeof(RelockDevice)) +
                "<Service type='CommonDtmFunctions.MotorRunningStatus.CheckMotorRunningStatusService'/>",
                drive ?? (frame => frame[0] == ExecuteService ? new byte[] { ExecuteService, 0, 0, 0 } : null));
        }

        /// <summary>A locked drive given its password gets the LockUnlock request (service 0x16, sub code 2) in a session.</summary>
        [Fact]
        public void TheRelockSendsTheLockedDrivesPasswordToIt()
        {
            using (var kernel = Kernel("2"))
            {
                Assert.Equal(new object[] { true }, kernel.Drive.ExecuteSynchronousDeviceService("ProtectionRelock", ProtectionUtilities.ToSecureString("1234")));

                byte[] request = kernel.Frames.Single(f => f[0] == ExecuteService);
                Assert.Equal(new byte[] { 0x16, 0x02 }, request.Skip(5).Take(2));
                Assert.Equal(0x07, kernel.Frames.Last()[0]);
            }
        }

        /// <summary>A wrong password, or a drive that is not locked, sends nothing to the drive.</summary>
        [Theory]
        [InlineData("2", "4321")]
        [InlineData("1", "1234")]
        public void TheRelockRefusesAWrongPasswordOrAnUnlockedDrive(string protectionState, string password)
        {
            using (var kernel = Kernel(protectionState))
            {
                Assert.Equal(new object[] { false }, kernel.Drive.ExecuteSynchronousDeviceService("ProtectionRelock", ProtectionUtilities.ToSecureString(password)));
                Assert.Empty(kernel.Frames);
            }
        }

        /// <summary>The motor runs when bit 4 of the drive's state word (address 3206) is set.</summary>
        [Fact]
        public void TheMotorRunsWhenItsStateWordHasBit4()
        {
            // ReadParamsNonCons (0x01): one value, 0x0013.
            using (var kernel = Kernel("0", frame => frame[0] == 0x01 ? new byte[] { 0x01, 0, 1, 0, 0x00, 0x13 } : null))
            {
                Assert.Equal(new object[] { true, true }, kernel.Drive.ExecuteSynchronousDeviceService("CheckMotorRunningStatusService"));
                byte[] request = kernel.Frames.Single(f => f[0] == 0x01);
                Assert.Equal(new byte[] { 1, 0x0C, 0x86 }, request.Skip(request.Length - 3));
            }
        }
    }
}
