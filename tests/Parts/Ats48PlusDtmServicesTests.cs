using System;
using System.IO;
using System.Linq;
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

        /// <summary>
        /// The fault history is read in pairs of objects; a pair whose first object the drive
        /// refuses still writes the second object's record to its own slot.
        /// </summary>
        [Fact]
        public void AFaultPairWithARefusedFirstObjectStillWritesTheSecondRecord()
        {
            string[] slot2 = { "DP2=type='UInt32' value='0'", "HS2=type='UInt32' value='0'", "EP2=type='Int16' value='0'", "IP2=type='Int16' value='0'",
                               "CMP2=type='Int16' value='0'", "LCP2=type='Int16' value='0'", "OTP2=type='Int16' value='0'", "RTP2=type='Int16' value='0'",
                               "THP2=type='Int16' value='0'", "DCC2=type='Int16' value='0'", "TSP2=type='Int16' value='0'", "AGP2=type='Int16' value='0'" };
            string device = DriveModuleKernel.DeviceParameters(slot2).Replace("</Model>",
                "<Configuration id='FaultTimestamp'><Parameter id='FaultTime2'><Attribute id='Value' value=''/></Parameter></Configuration></Model>");
            var record = new byte[60];
            record[59] = 5;
            // Objects 4610 and 4612: the first refused, the second a record of alarm group 5.
            Func<byte[], byte[]> drive = frame => frame[0] == 0x03 && frame[frame.Length - 4] == 0x12 && frame[frame.Length - 3] == 0x02
                ? new byte[] { 0x03, 0, 2, 1, 0, 0, 60 }.Concat(record).ToArray() : null;
            using (var kernel = new DriveModuleKernel(DriveModuleKernel.DeviceParameters(), device, string.Empty,
                       DriveModuleKernel.Services(typeof(Ats48PlusDtmServices.Fault.FaultContextDataService)), drive))
            {
                kernel.Drive.ExecuteSynchronousDeviceService("FaultContextDataService", "HMIS", "FLT");

                Assert.Equal("5", kernel.Drive.ParametersManager.GetAttribute("MDL#DeviceParameters|CFG#RAM|PRM#AGP2|ATB#Value").AsString());
            }
        }

        private static string Model(string id, string folder, string file)
        {
            return "<Brick id='" + id + "' type='ParametersManager.Architecture.ParametersManagerBrick'><BrickDefinition><Model file='" +
                   Path.Combine(folder, file) + "'/></BrickDefinition></Brick>";
        }
    }
}
