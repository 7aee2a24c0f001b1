using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using ArchitectureLayer.Kernel;
using CommonTools.IO;
using Dtm.Tests.Renlavo;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>
    /// A kernel loaded as a product's modules: the system device with its parameters, its
    /// environment and the protocols manager on the DTS chain to a simulated drive, and the device
    /// "Drive" (module DEV#Drive) with its own parameters, each holding the services given.
    /// </summary>
    public sealed class DriveModuleKernel : IDisposable
    {
        public const string EnvironmentModel =
            "<Model id='Environment'>" +
            "<Configuration id='States'><Configuration id='ApplicativeStates'>" +
            "<Parameter id='Synchronized'><Attribute id='value' value='YES'/></Parameter></Configuration></Configuration>" +
            "<Configuration id='ATVCommandState'><Parameter id='State_LocalForcingActive'>" +
            "<Attribute id='command.state' type='Boolean' value='false'/></Parameter></Configuration></Model>";

        private readonly string folder = Path.Combine(Path.GetTempPath(), "DriveModule" + Guid.NewGuid().ToString("N"));

        /// <summary>The frames the drive received, in order.</summary>
        public readonly List<byte[]> Frames = new List<byte[]>();

        public DriveModuleKernel(string systemModel, string deviceModel, string systemServices, string deviceServices, Func<byte[], byte[]> drive = null,
                                 string environmentModel = null, string subDeviceModules = null)
        {
            string protocols = Path.Combine(folder, "Protocols");
            Directory.CreateDirectory(protocols);
            foreach (Type type in new[] { typeof(ProtocolsManagerBrick), typeof(DtsTestLinkProtocol) })
            {
                File.Copy(type.Assembly.Location, Path.Combine(protocols, Path.GetFileName(type.Assembly.Location)));
            }
            File.WriteAllText(Path.Combine(folder, "system.xml"), systemModel);
            File.WriteAllText(Path.Combine(folder, "environment.xml"), environmentModel ?? EnvironmentModel);
            File.WriteAllText(Path.Combine(folder, "device.xml"), deviceModel);
            // The drive opens session 1 and answers the other services as given.
            DtsTestLinkProtocol.Drive = frame =>
            {
                Frames.Add(frame);
                return frame[0] == 0x06 ? new byte[] { frame[0], 0, 1, 1 } : drive?.Invoke(frame) ?? new byte[] { frame[0], 1 };
            };

            XmlDocument modules = new XmlDocument();
            modules.LoadXml(
                "<Modules><DatabaseValue key='Protocols\\Chains'><Chains><Chain><Protocol id='dts'/><Protocol id='" + DtsTestLinkProtocol.LinkId + "'/></Chain></Chains></DatabaseValue>" +
                "<Module id='SystemDeviceModule'>" +
                "<Brick id='ProtocolsManager' type='RENLAVO.ProtMgr.Architecture.ProtocolsManagerBrick'><BrickDefinition><LoadProtocolFolder folder='Protocols'/></BrickDefinition></Brick>" +
                Model("PM", "system.xml") + Model("ExtraPM", "environment.xml") +
                "<Brick id='SystemDevice' type='RENLAVO.SysDev.Architecture.SystemDeviceBrick'>" +
                "<ConsumedPort id='ParametersManager' provider='SystemDeviceModule#PM'/>" +
                "<ConsumedPort id='ExtraDataParametersManager' provider='SystemDeviceModule#ExtraPM' port='ParametersManager'/>" +
                "<ConsumedPort id='ProtocolsManager' provider='SystemDeviceModule#ProtocolsManager'/>" + systemServices + "</Brick></Module>" +
                "<Module id='DEV#Drive'>" + Model("DeviceModule.CD.ParameterModel", "device.xml") +
                "<Brick id='Device' type='RENLAVO.SysDev.Architecture.DeviceBrick'>" +
                "<ConsumedPort id='ParametersManager' provider='DEV#Drive#DeviceModule.CD.ParameterModel'/>" +
                "<ConsumedPort id='ProtocolsManager' provider='SystemDeviceModule#ProtocolsManager'/>" + deviceServices + "</Brick></Module>" + subDeviceModules + "</Modules>");
            XmlDocument savedData = new XmlDocument();
            savedData.LoadXml("<SavedData><Element id='DOM#SystemDeviceModule#ProtocolsManager'/></SavedData>");
            Kernel = new ArchitectureKernel("DOM", folder, new FilesManager("PartsTests", new object[] { false }));
            Kernel.LoadModules(modules, savedData);
            SystemDevice = Kernel.ElementsProvider.GetElement<SystemDeviceBrick>("DOM#SystemDeviceModule#SystemDevice");
            Drive = Kernel.ElementsProvider.GetElement<DeviceBrick>("DOM#DEV#Drive#Device");
            Assert.True(SystemDevice.ProtocolsManager.SetWorkingPhysicalProtocol(DtsTestLinkProtocol.LinkId));
        }

        public ArchitectureKernel Kernel { get; }

        public SystemDeviceBrick SystemDevice { get; }

        public DeviceBrick Drive { get; }

        public static string Services(params Type[] serviceTypes)
        {
            string services = string.Empty;
            foreach (Type type in serviceTypes)
            {
                services += "<Service type='" + type.FullName + "'/>";
            }
            return services;
        }

        /// <summary>A model of one configuration "RAM" holding a parameter with a Value attribute per entry.</summary>
        public static string DeviceParameters(params string[] parameters)
        {
            string model = "<Model id='DeviceParameters'><Configuration id='RAM'>";
            foreach (string parameter in parameters)
            {
                model += "<Parameter id='" + parameter.Split('=')[0] + "'><Attribute id='Value' " + parameter.Split(new[] { '=' }, 2)[1] + "/></Parameter>";
            }
            return model + "</Configuration></Model>";
        }

        private string Model(string id, string file)
        {
            return "<Brick id='" + id + "' type='ParametersManager.Architecture.ParametersManagerBrick'><BrickDefinition><Model file='" +
                   Path.Combine(folder, file) + "'/></BrickDefinition></Brick>";
        }

        public void Dispose()
        {
            Kernel.Release();
            Directory.Delete(folder, true);
        }
    }
}
