using System.Threading;
using ArchitectureLayer.Kernel;
using AtsBasicDtm.Kernel;
using AtsBasicDtmServices.MonitoringParameterGridService;
using Dtm.Tests.Kernel;
using ParametersManager.Valorizations.Attributes;
using RENLAVO.SysDev.Architecture;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>The AtsBasic drive services (135) as the AtsBasic kernel joins them: the monitoring grid's loop on the drive.</summary>
    [Collection("TechnoLayer.config.xml")]
    public class AtsBasicDtmServicesTests
    {
        private const string MonitoringParamGrid = "MDL#Environment|CFG#AdditionnalStates|CFG#MonitoringParamGrid|ATB#";

        private class SteppedMonitorParametersService : MonitorParametersService
        {
            public SteppedMonitorParametersService(IDeviceBrick drive) : base(drive) { }
            public void Step() => DoOneStep();
        }

        private static DeviceBrick StartedDrive(out ArchitectureKernel kernel)
        {
            kernel = FrameStartTests.KernelOf(FrameStartTests.StartedKernel(new AtsBasicDtmKernel()));
            kernel.ElementsProvider.GetElement<SystemDeviceBrick>("AtsBasic#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice").ApplyTopology(true);
            return kernel.ElementsProvider.GetElement<DeviceBrick>("AtsBasic#DEV#Drive#DeviceModule.DD.Device");
        }

        [Fact]
        public void MonitoringLauncher_RunsTheLoopFromTheMonitoringTabOn_KeepsItPausedOnOtherTabs_AndStopsItAtTheEnd()
        {
            DeviceBrick drive = StartedDrive(out ArchitectureKernel kernel);
            IAttribute activeTab = drive.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ActiveTab");
            IAttribute refreshed = drive.ExtraDataParametersManager.GetAttribute(MonitoringParamGrid + "MoniteredParamRefereshed");
            drive.ExtraDataParametersManager.GetAttribute(MonitoringParamGrid + "LastSelectedMoniteringParamGroup").ChangeFromString(this, "DISP_Monitoring", true);
            activeTab.ChangeFromString(this, "ParametersTabPage", true);

            // Another tab open: the launcher only waits for the monitoring tab.
            Assert.Equal(new object[] { true }, drive.ExecuteSynchronousDeviceService("MonitorParameterServiceLauncher"));
            Assert.False(kernel.ServicesManager.IsRunning("MonitorParametersService"));

            activeTab.ChangeFromString(this, "MonitoringTabPage", true);
            Assert.True(kernel.ServicesManager.IsRunning("MonitorParametersService"));
            Assert.True(SpinWait.SpinUntil(() => refreshed.AsBoolean(), 5000));

            // Leaving the tab pauses the loop; it is not stopped.
            activeTab.ChangeFromString(this, "OperateTab", true);
            Assert.True(kernel.ServicesManager.IsRunning("MonitorParametersService"));

            drive.EndSynchronousDeviceService("MonitorParameterServiceLauncher");
            Assert.True(SpinWait.SpinUntil(() => !kernel.ServicesManager.IsRunning("MonitorParametersService"), 5000));
            // Once ended, a tab change starts nothing.
            activeTab.ChangeFromString(this, "MonitoringTabPage", true);
            Assert.False(kernel.ServicesManager.IsRunning("MonitorParametersService"));
        }

        [Fact]
        public void ConfigurationStateLauncher_RunsTheDrivesStateLoopOnItsModel_UntilItEnds()
        {
            DeviceBrick drive = StartedDrive(out ArchitectureKernel kernel);

            Assert.Equal(new object[] { true }, drive.ExecuteSynchronousDeviceService("DeviceConfigStateServiceLauncher"));
            Assert.True(kernel.ServicesManager.IsRunning("DeviceConfigurationStateService"));
            drive.EndSynchronousDeviceService("DeviceConfigStateServiceLauncher");
            Assert.True(SpinWait.SpinUntil(() => !kernel.ServicesManager.IsRunning("DeviceConfigurationStateService"), 5000));
        }

        [Fact]
        public void MonitoringStep_RefreshesOnlyWhileAGroupOfTheDrivesModelIsSelected()
        {
            DeviceBrick drive = StartedDrive(out _);
            IAttribute refreshed = drive.ExtraDataParametersManager.GetAttribute(MonitoringParamGrid + "MoniteredParamRefereshed");
            IAttribute selectedGroup = drive.ExtraDataParametersManager.GetAttribute(MonitoringParamGrid + "LastSelectedMoniteringParamGroup");
            var service = new SteppedMonitorParametersService(drive);
            Assert.True(service.BeforeRun());

            foreach (string group in new[] { "", "NoSuchGroup" })
            {
                selectedGroup.ChangeFromString(this, group, true);
                service.Step();
                Assert.False(refreshed.AsBoolean(), group);
            }

            // Selecting a group reloads its parameters; each step then tells the grid.
            selectedGroup.ChangeFromString(this, "MonitoringParameterList", true);
            service.Step();
            Assert.True(refreshed.AsBoolean());
            service.AfterRun(false);
        }
    }
}
