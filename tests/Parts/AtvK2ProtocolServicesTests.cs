using System.Collections.Generic;
using AtvK2ProtocolServices.Connect;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>The ATVK2 drive's pause and continue of its connected-mode services around a transfer (149).</summary>
    public class AtvK2ProtocolServicesTests
    {
        private static DriveModuleKernel Kernel(bool pollOnTheDrive)
        {
            string poll = DriveModuleKernel.Services(typeof(GetSessionInfoService), typeof(GetSessionInfoServiceLauncher));
            return new DriveModuleKernel(DriveModuleKernel.DeviceParameters(), DriveModuleKernel.DeviceParameters(), pollOnTheDrive ? string.Empty : poll,
                (pollOnTheDrive ? poll : string.Empty) + DriveModuleKernel.Services(typeof(PauseDtmServices), typeof(ContinueDtmServices)));
        }

        /// <summary>Registered by the drive, the pause and continue services run as the system device's.</summary>
        private static List<string> Pause(DriveModuleKernel kernel)
        {
            object[] result = kernel.SystemDevice.ExecuteSynchronousDeviceService("PauseDtmServices");
            return (List<string>)result[0];
        }

        /// <summary>The drive's running session poll is paused and reported, then continued from that report.</summary>
        [Fact]
        public void PauseAndContinue_TheDrivesRunningSessionPoll()
        {
            using (var kernel = Kernel(true))
            {
                Assert.True((bool)kernel.Drive.ExecuteSynchronousDeviceService("GetSessionInfoServiceLauncher")[0]);
                List<string> paused = Pause(kernel);
                Assert.Equal(new[] { "GetSessionInfoService" }, paused);
                Assert.NotNull(kernel.SystemDevice.ExecuteSynchronousDeviceService("ContinueDtmServices", paused));
                Assert.True(kernel.Kernel.ServicesManager.IsRunning("GetSessionInfoService"));
                kernel.Drive.EndSynchronousDeviceService("GetSessionInfoServiceLauncher");
            }
        }

        /// <summary>A service that does not run is not paused, and one of another device is paused but not reported as the drive's.</summary>
        [Theory]
        [InlineData(true, false)]
        [InlineData(false, true)]
        public void Pause_ReportsOnlyTheDrivesOwnRunningServices(bool pollOnTheDrive, bool launched)
        {
            using (var kernel = Kernel(pollOnTheDrive))
            {
                if (launched)
                {
                    kernel.SystemDevice.ExecuteSynchronousDeviceService("GetSessionInfoServiceLauncher");
                }
                Assert.Empty(Pause(kernel));
                if (launched)
                {
                    kernel.SystemDevice.EndSynchronousDeviceService("GetSessionInfoServiceLauncher");
                }
            }
        }
    }
}
