using System.Linq;
using Ats48PlusCommandServices;
using Xunit;

namespace Dtm.Tests.Parts
{
    public class Ats48PlusCommandServicesTests
    {
        private const string ForcedLocalPath = "MDL#Environment|CFG#ATVCommandState|PRM#State_LocalForcingActive|ATB#command.state";

        /// <summary>
        /// The drive grants the command and the lock, and reports its status word: bit 9 (local
        /// command active) set, no network or remote command.
        /// </summary>
        private static byte[] Drive(byte[] frame)
        {
            switch (frame[0])
            {
                case 0x0E: return new byte[] { frame[0], 0, 1 };
                case 0x03: return new byte[] { frame[0], 0, 1, 0, 4, 0, 0, 0x02, 0 };
                default: return new byte[] { frame[0], 0 };
            }
        }

        /// <summary>The control word of the last command the drive received (service 0x0B, code 0x01, sub code 0x02).</summary>
        private static byte[] LastControlWord(DriveModuleKernel kernel)
        {
            byte[] frame = kernel.Frames.Last(f => f[0] == 0x0B);
            return frame.Skip(frame.Length - 2).ToArray();
        }

        [Fact]
        public void OrdersReachTheDriveOnTheBackgroundCycleAndFaultResetIsSentOnce()
        {
            using (var kernel = new DriveModuleKernel(DriveModuleKernel.DeviceParameters(), DriveModuleKernel.DeviceParameters(), string.Empty,
                       DriveModuleKernel.Services(typeof(ConnectCommandService), typeof(RunCommandService), typeof(ResetCommandService),
                           typeof(StopCommandService), typeof(CommandBackGroundService)), Drive))
            {
                Assert.Equal(new object[] { true }, kernel.Drive.ExecuteSynchronousDeviceService(ConnectCommandService.ServiceId));
                kernel.Drive.ExecuteSynchronousDeviceService(RunCommandService.ServiceId);
                kernel.Drive.ExecuteSynchronousDeviceService(ResetCommandService.ServiceId);
                Assert.Empty(kernel.Frames.Where(f => f[0] == 0x0B));

                Assert.Equal(new object[] { true }, kernel.Drive.ExecuteSynchronousDeviceService("CommandBackgroundService"));
                Assert.Equal(new byte[] { 0x00, 0x03 }, LastControlWord(kernel));
                // The status word read on the cycle shows the drive forced to local command.
                Assert.True(kernel.SystemDevice.ExtraDataParametersManager.GetAttribute(ForcedLocalPath).AsBoolean());

                kernel.Drive.ExecuteSynchronousDeviceService("CommandBackgroundService");
                Assert.Equal(new byte[] { 0x00, 0x01 }, LastControlWord(kernel));

                kernel.Drive.ExecuteSynchronousDeviceService(StopCommandService.ServiceId);
                kernel.Drive.ExecuteSynchronousDeviceService("CommandBackgroundService");
                Assert.Equal(new byte[] { 0x00, 0x00 }, LastControlWord(kernel));
            }
        }
    }
}
