using ArchitectureLayer.Kernel;
using AtsBasicDtm.Kernel;
using Dtm.Tests.Kernel;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using RENLAVO.SysDev.Architecture;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>The AtsBasic system services (143) on the system device of the AtsBasic kernel.</summary>
    [Collection("TechnoLayer.config.xml")]
    public class AtsBasicSystemServicesTests
    {
        private const string DriveTemp = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|";

        [Theory]
        [InlineData("0", @"data\Drive.V1")]
        [InlineData("1", @"data\Drive.V2")]
        public void DeviceModuleToLoad_FollowsTheDrivesVgp_AndTheAppliedTopologyLoadsItWithTheServiceModule(string vgp, string module)
        {
            ArchitectureKernel kernel = FrameStartTests.KernelOf(FrameStartTests.StartedKernel(new AtsBasicDtmKernel()));
            SystemDeviceBrick system = kernel.ElementsProvider.GetElement<SystemDeviceBrick>("AtsBasic#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice");
            system.ParametersManager.GetAttribute(DriveTemp + "PRM#Drive_Identification|ATB#Drive_VGP").ChangeFromString(this, vgp, true);

            Assert.Equal(new object[] { true }, system.ExecuteSynchronousDeviceService("GetDevicesModulesToLoad"));
            Assert.Equal(module, system.ParametersManager.GetAttribute(DriveTemp + "ATB#DeviceModuleToLoad").AsString());
            Assert.Equal(@"data\AtsBasicDtm.ServiceModule", system.ParametersManager.GetAttribute(DriveTemp + "CFG#Services_Temp|ATB#DeviceModuleToLoad").AsString());

            system.ApplyTopology(true);
            Assert.NotNull(kernel.ElementsProvider.GetElement<DeviceBrick>("AtsBasic#DEV#Drive#DeviceModule.DD.Device"));
            Assert.NotNull(kernel.ElementsProvider.GetElement<DeviceBrick>("AtsBasic#DEV#Drive$DEV#Services#ServiceModule.DD.Device"));
        }

        [Fact]
        public void DeviceModuleToLoad_ForAnUnknownVgpOrAnExpertDrive_NamesNoDriveModule()
        {
            ArchitectureKernel kernel = FrameStartTests.KernelOf(FrameStartTests.StartedKernel(new AtsBasicDtmKernel()));
            SystemDeviceBrick system = kernel.ElementsProvider.GetElement<SystemDeviceBrick>("AtsBasic#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice");
            IAttribute vgp = system.ParametersManager.GetAttribute(DriveTemp + "PRM#Drive_Identification|ATB#Drive_VGP");

            vgp.ChangeFromString(this, "7", true);
            system.ExecuteSynchronousDeviceService("GetDevicesModulesToLoad");
            Assert.Equal(string.Empty, system.ParametersManager.GetAttribute(DriveTemp + "ATB#DeviceModuleToLoad").AsString());

            // An empty standard mode becomes "NO"; a drive in standard mode ("YES") has no drive module.
            vgp.ChangeFromString(this, "1", true);
            system.ParametersManager.GetAttribute(DriveTemp + "PRM#Drive_Identification|ATB#Drive_IsStandardMode").ChangeFromString(this, "YES", true);
            system.ExecuteSynchronousDeviceService("GetDevicesModulesToLoad");
            Assert.Equal(string.Empty, system.ParametersManager.GetAttribute(DriveTemp + "ATB#DeviceModuleToLoad").AsString());
        }

        [Fact]
        public void CompareCurrentInstanceData_InAProjectCompare_StoresTheComparedProjectsName()
        {
            ArchitectureKernel kernel = FrameStartTests.KernelOf(FrameStartTests.StartedKernel(new AtsBasicDtmKernel()));
            ParametersManagerBrick extraData = kernel.ElementsProvider.GetElement<ParametersManagerBrick>("AtsBasic#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel");

            // The arguments as the system device's CompareInstanceData passes them: data, mode, project name, time-out flag.
            kernel.ServicesManager.ExecuteInternalService("CompareCurrentInstanceData", "<DTM id='" + kernel.DomainId + "'/>", "PROJECT_COMPARE", "Pump station", 0);

            Assert.Equal("Pump station", ((IAttribute)extraData.GetElement("MDL#Environment|CFG#ConfigurationCompare|PRM#ConfigurationCompare|ATB#ProjectName")).AsString());
        }

        [Fact]
        public void GetCurrentInstanceData_HoldsEachDriveWithItsOwnTopology()
        {
            BriraTixTests.EachDeviceHoldsItsOwnTopology("AtsBasicSystemServices.Compare.AtsBasicGetCurrentInstanceData");
        }
    }
}
