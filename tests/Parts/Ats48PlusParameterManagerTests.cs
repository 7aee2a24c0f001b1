using System;
using System.IO;
using System.Xml;
using ArchitectureLayer.Kernel;
using Ats48PlusParameterManager;
using CommonParametersManager;
using CommonTools.IO;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>
    /// The ATS48Plus device parameters manager (012) as the kernel loads it for the drive module,
    /// and its parameter interpreter (010), whose native libraries are not installed.
    /// </summary>
    [Collection("ArchitectureKernel")]
    public class Ats48PlusParameterManagerTests
    {
        private const string Model =
            "<Model id='DeviceParameters'><Configuration id='RAM'>" +
            "<Parameter id='ACC'><Attribute id='Value' type='Int16' value='30' range='+[0;100]'/><Attribute id='Saved' type='Int16' value='0'/></Parameter>" +
            "<Parameter id='ADD'><Attribute id='Value' type='Int16' value='7'/><Attribute id='Saved' type='Int16' value='0'/></Parameter>" +
            "</Configuration>" +
            "<Group id='SaveRestoreExcludedParams'><ParameterRef path='CFG#RAM|PRM#ADD'/></Group>" +
            "<Group id='RestoreExcludeGroup'><ParameterRef path='CFG#RAM|PRM#ADD'/></Group></Model>";

        private const string RamPath = "MDL#DeviceParameters|CFG#RAM|";

        [Fact]
        public void DriveModelSavesItsConfigurationWithoutTheExcludedParametersAndRestoresIt()
        {
            string folder = Path.Combine(Path.GetTempPath(), "ats48plus-pm-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "device.xml"), Model);
            File.WriteAllText(Path.Combine(folder, "system.xml"), "<Model id='Topology'/>");
            File.WriteAllText(Path.Combine(folder, "environment.xml"), "<Model id='Environment'/>");
            var kernel = new ArchitectureKernel("DOM", folder, new FilesManager("Ats48PlusParameterManagerTests", null));
            AtlasParameterManagerBrick brick;
            try
            {
                // The drive's brick beside the system device whose models it reads, as the DTM's modules place them.
                var modules = new XmlDocument();
                modules.LoadXml(
                    "<Modules><Module id='SystemDeviceModule'>" + Brick("SystemDeviceModule.CD.ParameterModel", "ParametersManager.Architecture.ParametersManagerBrick", "system.xml", folder) +
                    Brick("SystemDeviceModule.CD.ExtraData.ParameterModel", "ParametersManager.Architecture.ParametersManagerBrick", "environment.xml", folder) +
                    "<Brick id='SystemDeviceModule.DD.SystemDevice' type='RENLAVO.SysDev.Architecture.SystemDeviceBrick'>" +
                    "<ConsumedPort id='ParametersManager' provider='SystemDeviceModule#SystemDeviceModule.CD.ParameterModel'/>" +
                    "<ConsumedPort id='ExtraDataParametersManager' provider='SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel' port='ParametersManager'/></Brick></Module>" +
                    "<Module id='DEV#Drive'>" + Brick("DeviceModule.CD.ParameterModel", "Ats48PlusParameterManager.AtlasParameterManagerBrick", "device.xml", folder) + "</Module></Modules>");
                kernel.LoadModules(modules, null);
                brick = Assert.IsType<AtlasParameterManagerBrick>(kernel.ElementsProvider.GetElement<ParametersManagerBrick>("DOM#DEV#Drive#DeviceModule.CD.ParameterModel"));
                var port = Assert.IsAssignableFrom<IDtmParametersManagerPort>(brick.parameterManagerPort);
                Assert.Equal("ATS48P_GP.dll", brick.GpDllFilePath);
                Assert.False(port.Released);

                port.CopyConfiguration("Saved");
                Assert.Equal("30", port.GetAttribute(RamPath + "PRM#ACC|ATB#Saved").AsString());
                // The parameters of the exclusion groups keep what they held, both ways.
                Assert.Equal("0", port.GetAttribute(RamPath + "PRM#ADD|ATB#Saved").AsString());

                IAttribute value = port.GetAttribute(RamPath + "PRM#ACC|ATB#Value");
                Assert.True(value.ChangeFrom(this, (short)80, true));
                port.RestoreConfiguration("Saved");
                Assert.Equal("30", value.AsString());
                Assert.Equal("7", port.GetAttribute(RamPath + "PRM#ADD|ATB#Value").AsString());
            }
            finally
            {
                kernel.Release();
                Directory.Delete(folder, true);
            }
            Assert.True(brick.Released);
        }

        private static string Brick(string id, string type, string modelFile, string folder)
        {
            string gpDll = type.StartsWith("Ats48Plus") ? "<Ps3PamDll file='ATS48P_GP.dll'/>" : string.Empty;
            return "<Brick id='" + id + "' type='" + type + "'><BrickDefinition><Model file='" + Path.Combine(folder, modelFile) + "'/>" + gpDll + "</BrickDefinition></Brick>";
        }
    }
}
