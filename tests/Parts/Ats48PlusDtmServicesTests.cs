using System;
using System.IO;
using System.Threading;
using System.Xml;
using Ats48PlusDtmServices.MonitoringParameterGridService;
using ArchitectureLayer.Kernel;
using CommonTools.IO;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using RENLAVO.SysDev.Architecture;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>The ATS48 Plus device services (008) on a drive module and the system's environment model.</summary>
    [Collection("ArchitectureKernel")]
    public class Ats48PlusDtmServicesTests
    {
        /// <summary>
        /// The monitoring launcher runs the parameter monitoring loop while the device view shows
        /// the monitoring tab, and stops it when the launcher ends.
        /// </summary>
        [Fact]
        public void TheMonitoringLoopRunsOnceTheMonitoringTabIsShownAndStopsWithItsLauncher()
        {
            string folder = Path.Combine(Path.GetTempPath(), "ats48plus-services-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "environment.xml"),
                "<Model id='Environment'><Configuration id='States'><Configuration id='ApplicativeStates'>" +
                "<Attribute id='ActiveTab' value='ParametersTabPage'/></Configuration></Configuration></Model>");
            File.WriteAllText(Path.Combine(folder, "device.xml"), DriveModuleKernel.DeviceParameters());
            var kernel = new ArchitectureKernel("DOM", folder, new FilesManager("Ats48PlusDtmServicesTests", null));
            try
            {
                var modules = new XmlDocument();
                modules.LoadXml(
                    "<Modules><Module id='SystemDeviceModule'>" + Model("SystemDeviceModule.CD.ExtraData.ParameterModel", folder, "environment.xml") +
                    "</Module><Module id='DEV#Drive'>" + Model("DeviceModule.CD.ParameterModel", folder, "device.xml") +
                    "<Brick id='Device' type='RENLAVO.SysDev.Architecture.DeviceBrick'>" +
                    "<ConsumedPort id='ParametersManager' provider='DEV#Drive#DeviceModule.CD.ParameterModel'/>" +
                    DriveModuleKernel.Services(typeof(MonitorParameterServiceLauncher), typeof(MonitorParametersService)) +
                    "</Brick></Module></Modules>");
                kernel.LoadModules(modules, null);
                var drive = kernel.ElementsProvider.GetElement<DeviceBrick>("DOM#DEV#Drive#Device");
                IAttribute activeTab = kernel.ElementsProvider.GetElement<ParametersManagerBrick>("DOM#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel")
                    .parameterManagerPort.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ActiveTab");

                drive.ExecuteSynchronousDeviceService("MonitorParameterServiceLauncher");
                Assert.False(kernel.ServicesManager.IsRunning("MonitorParametersService"));

                activeTab.ChangeFromString(this, "MonitoringTabPage");
                Assert.True(kernel.ServicesManager.IsRunning("MonitorParametersService"));

                drive.EndSynchronousDeviceService("MonitorParameterServiceLauncher");
                // The loop ends after its current step.
                Assert.True(SpinWait.SpinUntil(() => !kernel.ServicesManager.IsRunning("MonitorParametersService"), 5000));
            }
            finally
            {
                kernel.Release();
                Directory.Delete(folder, true);
            }
        }

        private static string Model(string id, string folder, string file)
        {
            return "<Brick id='" + id + "' type='ParametersManager.Architecture.ParametersManagerBrick'><BrickDefinition><Model file='" +
                   Path.Combine(folder, file) + "'/></BrickDefinition></Brick>";
        }
    }
}
