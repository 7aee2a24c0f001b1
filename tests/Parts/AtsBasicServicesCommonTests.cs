using System.Collections.Generic;
using System.Threading;
using ArchitectureLayer.Kernel;
using ArchitectureLayer.Services;
using AtsBasicDtm.Kernel;
using AtsBasicServicesCommon.ServicesHandlers;
using CommonParametersManager;
using Dtm.Tests.Kernel;
using ParametersManager.Valorizations.Attributes;
using RENLAVO.SysDev.Architecture;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>The AtsBasic services common (141) as the AtsBasic kernel joins them: its drive module's operate monitoring.</summary>
    [Collection("TechnoLayer.config.xml")]
    public class AtsBasicServicesCommonTests
    {
        private const string States = "MDL#Environment|CFG#States|";
        private const string CommunicationMode = States + "CFG#AdditionnalStates|CFG#CommunicationMode|PRM#";

        private static ArchitectureKernel StartedWithDrive()
        {
            ArchitectureKernel kernel = FrameStartTests.KernelOf(FrameStartTests.StartedKernel(new AtsBasicDtmKernel()));
            kernel.ElementsProvider.GetElement<SystemDeviceBrick>("AtsBasic#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice").ApplyTopology(true);
            return kernel;
        }

        [Fact]
        public void OperateLauncher_RunsTheMonitoringOnTheOperateTabOnly_AndStartsItAgainAfterAStop()
        {
            ArchitectureKernel kernel = StartedWithDrive();
            DeviceBrick drive = kernel.ElementsProvider.GetElement<DeviceBrick>("AtsBasic#DEV#Drive#DeviceModule.DD.Device");
            IAttribute activeTab = drive.ExtraDataParametersManager.GetAttribute(States + "CFG#ApplicativeStates|ATB#ActiveTab");
            activeTab.ChangeFromString(this, "OperateTab", true);

            Assert.Equal(new object[] { true }, drive.ExecuteSynchronousDeviceService("AtsBasicOperateMonitoringServiceLauncher"));
            Assert.True(kernel.ServicesManager.IsRunning("OperateMonitoringService"));

            Assert.True(drive.EndSynchronousDeviceService("AtsBasicOperateMonitoringServiceLauncher"));
            Assert.True(SpinWait.SpinUntil(() => !kernel.ServicesManager.IsRunning("OperateMonitoringService"), 5000));

            // A stopped service is not started by a tab change any more, but by the launcher run again.
            drive.ExecuteSynchronousDeviceService("AtsBasicOperateMonitoringServiceLauncher");
            Assert.True(kernel.ServicesManager.IsRunning("OperateMonitoringService"));
            drive.EndSynchronousDeviceService("AtsBasicOperateMonitoringServiceLauncher");
        }

        [Fact]
        public void UploadCompatibility_DownloadOnlyAndInconsistentDrivesBlockTheUpload_OthersPass()
        {
            ArchitectureKernel kernel = StartedWithDrive();
            SystemDeviceBrick system = kernel.ElementsProvider.GetElement<SystemDeviceBrick>("AtsBasic#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice");
            var handler = new UploadCompatibilityHandler(system, kernel.ElementsProvider.GetElement<DeviceBrick>("AtsBasic#DEV#Drive#DeviceModule.DD.Device").ParametersManager as IDtmParametersManagerPort);
            var errors = new List<string>();
            ((ServicesManager)kernel.ServicesManager).ErrorNotified += (level, message) => errors.Add(message);
            void Set(string parameter, object value) => system.ExtraDataParametersManager.GetAttribute(CommunicationMode + parameter + "|ATB#value").ChangeFromString(this, value.ToString(), true);

            Assert.True(handler.CheckForFirmwareCompatibility());
            Set("DowngradedCom", true);
            Set("DowngradedMode", "DOWNLOAD_ONLY");
            Assert.False(handler.CheckForFirmwareCompatibility());
            Assert.Contains(errors, e => e.StartsWith("FW version in the drive is lower"));

            Set("DowngradedMode", "");
            foreach (string mode in new[] { "DRIVE_SUP", "DRIVE_LESS", "DEVICE_INCONSISTENT" })
            {
                Set("CompatibilityMode", mode);
                Assert.True(handler.CheckForFirmwareCompatibility(), mode);
            }
            Set("CompatibilityMode", "DRIVE_INCONSISTENT");
            Assert.False(handler.CheckForFirmwareCompatibility());
        }

        /// <summary>The zip tool's arguments keep a working folder whose path holds braces as it is.</summary>
        [Fact]
        public void PackageArguments_KeepAFolderPathWithBraces()
        {
            string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "{0}");
            string arguments = new AtsBasicServicesCommon.BaseTransferService.AtsBasicBaseTransferHelper()
                .GetProcessArguments(System.IO.Path.Combine(folder, "ConfPackage.cfg"), folder).ToString();

            Assert.EndsWith("\"" + System.IO.Path.Combine(folder, "Conf.pck") + "\" ", arguments);
        }
    }
}
