using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml;
using ArchitectureLayer.Kernel;
using ArchitectureLayer.Services;
using CommonTools.IO;
using ParametersManager.Valorizations.Attributes;
using RENLAVO.FM.Architecture;
using RENLAVO.SysDev.Architecture;
using RENLAVO.SysDev.System;
using Xunit;

namespace Dtm.Tests.Renlavo
{
    /// <summary>The topology data a product's service registers: the drive module of a VGP version.</summary>
    public class DriveModulesToLoad : GetDevicesModulesToLoad
    {
        public const string VgpPath = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_VGP";
        public const string DriveModulePath = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|ATB#DeviceModuleToLoad";

        /// <summary>The module folder (under data) that the VGP version "1" loads.</summary>
        public static string SecondVersionModule;

        public DriveModulesToLoad(IDeviceBrick serviceOwner) : base(serviceOwner) { }

        protected override void RegisterTopologyData()
        {
            topologyModulesList.Add(new TopologyModule("Drive.V1", DriveModulePath, Version("0")));
            topologyModulesList.Add(new TopologyModule(SecondVersionModule, DriveModulePath, Version("1")));
        }

        private static TopologyConfiguration Version(string vgp)
        {
            return new TopologyConfiguration(new List<TopologyParameter> { new TopologyParameter(VgpPath, new List<string> { vgp }) });
        }
    }

    public class SystemDeviceTests : IDisposable
    {
        private const string TopologyModel =
            "<Model id='Topology'><Configuration id='System_Temp'><Configuration id='Drive_Temp'>" +
            "<Attribute id='DeviceModuleToLoad' type='ListOfStrings'/>" +
            "<Parameter id='Drive_Identification'><Attribute id='Drive_VGP' value='1'/></Parameter>" +
            "</Configuration></Configuration></Model>";

        private const string EnvironmentModel =
            "<Model id='Environment'>" +
            "<Configuration id='States'><Configuration id='ApplicativeStates'>" +
            "<Attribute id='TopologyCreated' type='Boolean' value='false'/><Attribute id='CompareMode' value='NONE'/>" +
            "<Parameter id='Synchronized'><Attribute id='value' value='YES'/></Parameter>" +
            "<Parameter id='CommandPanelUses'><Attribute id='Name' value='None'/></Parameter>" +
            "</Configuration></Configuration>" +
            "<Configuration id='ApplicativeStates'><Parameter id='ConnexionStatus'><Attribute id='value' value='OFFLINE'/></Parameter></Configuration>" +
            "WARNING</Model>";

        private const string FirstActivationWarningShown =
            "<Configuration id='WarningStates'><Attribute id='IsFirstActivationWarningDialogShown' type='Boolean' value='true'/></Configuration>";

        private readonly string folder = Path.Combine(Path.GetTempPath(), "RenlavoSystemDevice" + Guid.NewGuid().ToString("N"));
        private readonly List<string> moduleFolders = new List<string>();
        private readonly List<ArchitectureKernel> kernels = new List<ArchitectureKernel>();

        /// <summary>Loads a system module like the product's: its two parameters models, its functions manager and the system device with its services.</summary>
        private SystemDeviceBrick LoadSystemDevice(bool firstActivationWarningShown, params string[] services)
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "topology.xml"), TopologyModel);
            File.WriteAllText(Path.Combine(folder, "environment.xml"), EnvironmentModel.Replace("WARNING", firstActivationWarningShown ? FirstActivationWarningShown : string.Empty));
            string serviceElements = string.Empty;
            foreach (string service in services)
            {
                serviceElements += "<Service type='" + service + "'/>";
            }
            XmlDocument modules = new XmlDocument();
            modules.LoadXml(
                "<Modules><Module id='SystemDeviceModule'>" +
                "<Brick id='PM' type='ParametersManager.Architecture.ParametersManagerBrick'><BrickDefinition><Model file='" + Path.Combine(folder, "topology.xml") + "'/></BrickDefinition></Brick>" +
                "<Brick id='ExtraPM' type='ParametersManager.Architecture.ParametersManagerBrick'><BrickDefinition><Model file='" + Path.Combine(folder, "environment.xml") + "'/></BrickDefinition></Brick>" +
                "<Brick id='FM' type='RENLAVO.FM.Architecture.FunctionsManagerBrick'><Context><FunctionsManagerDatas><DatasModelDatas modelId='FunctionsDatas'/>" +
                "<UseContext userProfilePath='UserProfile' operationPhasePath='OperationPhase'/></FunctionsManagerDatas></Context></Brick>" +
                "<Brick id='DependenciesEngine' type='DependenciesEngine.DependenciesEngineBrick'/>" +
                "<Brick id='SystemDevice' type='RENLAVO.SysDev.Architecture.SystemDeviceBrick'>" +
                "<ConsumedPort id='ParametersManager' provider='SystemDeviceModule#PM'/>" +
                "<ConsumedPort id='ExtraDataParametersManager' provider='SystemDeviceModule#ExtraPM' port='ParametersManager'/>" +
                serviceElements + "</Brick></Module></Modules>");
            ArchitectureKernel kernel = new ArchitectureKernel("DOM", folder, new FilesManager("RenlavoTests", new object[] { false }));
            kernels.Add(kernel);
            kernel.LoadModules(modules);
            kernel.Start();
            return kernel.ElementsProvider.GetElement<SystemDeviceBrick>("DOM#SystemDeviceModule#SystemDevice");
        }

        private class Launcher : IAsynchronousServiceLauncher
        {
            public readonly ManualResetEvent Finished = new ManualResetEvent(false);
            public object[] Result;

            public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner serviceOwner, object[] result)
            {
                Result = result;
                Finished.Set();
            }
        }

        [Fact]
        public void SutServiceProviderDispose_WithNoProxyYet_SendsTheQueuedItems()
        {
            var provider = new RENLAVO.SysDev.src.System.SutServiceProvider();
            JaldeMex.SutBrick.SutConnect sut = provider.SutConnectInstance;
            for (int i = 0; i < 3; i++)
            {
                sut.SetProductValue(null, "Counter" + i, "1");
            }

            provider.Dispose();

            Assert.True(sut.QueueIsEmpty());
        }

        [Fact]
        public void ConnectIsRefusedWhenCheckIsServiceAuthorizedRefusesIt()
        {
            // No first activation warning was accepted and no dialog box can ask for it: refused.
            SystemDeviceBrick systemDevice = LoadSystemDevice(false, typeof(CheckIsServiceAuthorized).FullName, "RENLAVO.SysDev.System.ConnectService");
            Assert.Equal(ServiceResult.ServiceRejected, systemDevice.ExecuteSynchronousDeviceService("CheckIsServiceAuthorized", "Connect", null)[1]);

            Launcher launcher = new Launcher();
            ServiceResult result;
            Assert.False(systemDevice.functionManager.ExecuteFunctionId("Connect", launcher, out result));
            Assert.Equal(ServiceResult.ServiceRejected, result);
            Assert.False(systemDevice.Kernel.ServicesManager.IsRunning("Connect"));
            Assert.False(launcher.Finished.WaitOne(200));

            // Once the warning was accepted the same request runs the connect function, which
            // finds the device already synchronized and starts no synchronization service.
            systemDevice = LoadSystemDevice(true, typeof(CheckIsServiceAuthorized).FullName, "RENLAVO.SysDev.System.ConnectService");
            launcher = new Launcher();
            Assert.True(systemDevice.functionManager.ExecuteFunctionId("Connect", launcher, out result));
            Assert.Equal(ServiceResult.ServiceAccepted, result);
            Assert.True(launcher.Finished.WaitOne(5000));
            Assert.Equal(new object[] { false }, launcher.Result);
        }

        [Fact]
        public void ModulesListFromGetDevicesModulesToLoadBecomesTheDevicesOfTheAppliedTopology()
        {
            string module = "RenlavoDrive" + Guid.NewGuid().ToString("N");
            DriveModulesToLoad.SecondVersionModule = module;
            SystemDeviceBrick systemDevice = LoadSystemDevice(false, typeof(DriveModulesToLoad).FullName);

            // The VGP version "1" matches the second module only.
            Assert.Equal(new object[] { true }, systemDevice.ExecuteSynchronousDeviceService("GetDevicesModulesToLoad"));
            ListOfStringsAttribute modulesToLoad = (ListOfStringsAttribute)systemDevice.ParametersManager.GetAttribute(DriveModulesToLoad.DriveModulePath);
            Assert.Equal(new[] { "data\\" + module }, modulesToLoad.Values);

            // Running it again lists the modules anew rather than adding to the list.
            systemDevice.ExecuteSynchronousDeviceService("GetDevicesModulesToLoad");
            Assert.Equal(new[] { "data\\" + module }, modulesToLoad.Values);

            // A VGP that no module supports leaves nothing to load.
            systemDevice.ParametersManager.GetAttribute(DriveModulesToLoad.VgpPath).ChangeFrom(this, "7", true);
            Assert.Equal(new object[] { false }, systemDevice.ExecuteSynchronousDeviceService("GetDevicesModulesToLoad"));
            Assert.Empty(modulesToLoad.Values);

            // Applying the listed module loads the device "Drive" under the system device.
            systemDevice.ParametersManager.GetAttribute(DriveModulesToLoad.VgpPath).ChangeFrom(this, "1", true);
            systemDevice.ExecuteSynchronousDeviceService("GetDevicesModulesToLoad");
            string moduleFolder = Path.Combine(Path.GetDirectoryName(typeof(FilesManager).Assembly.Location), "data", module);
            moduleFolders.Add(moduleFolder);
            Directory.CreateDirectory(moduleFolder);
            File.WriteAllText(Path.Combine(moduleFolder, "modules.config.xml"),
                "<Modules><Module id='Drive'><Brick id='Device' type='RENLAVO.SysDev.Architecture.DeviceBrick'/></Module></Modules>");
            int applied = 0;
            systemDevice.TopologyApplied += () => applied++;
            systemDevice.PrepareForEditTopology(true);
            systemDevice.ApplyTopology(true);

            Assert.Equal(1, applied);
            Assert.True(systemDevice.TopologyCreated);
            IDeviceBrick drive = systemDevice.SubDevices["Drive"];
            Assert.Equal("DEV#Drive", ((DeviceBrick)drive).ModuleId);
            Assert.Same(systemDevice, drive.ParentDevice);

            // A topology without the drive unloads it.
            modulesToLoad.Clear();
            systemDevice.PrepareForEditTopology(false);
            systemDevice.ApplyTopology(false);
            Assert.Empty(systemDevice.SubDevices);
            Assert.Equal(1, applied);
        }

        public void Dispose()
        {
            kernels.ForEach(kernel => kernel.Release());
            foreach (string moduleFolder in moduleFolders)
            {
                Directory.Delete(moduleFolder, true);
            }
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
