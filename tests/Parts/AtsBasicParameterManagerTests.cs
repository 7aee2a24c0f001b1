using System;
using System.IO;
using System.Xml;
using ArchitectureLayer.Kernel;
using AtsBasicParameterManager;
using CommonParametersManager;
using CommonTools.IO;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>
    /// The AtsBasic device parameters manager (138) as the kernel loads it for the drive module:
    /// its brick reads the model, starts its handlers and offers the DTM parameters port. The
    /// parameter library it drives is not installed, so the values stay those of the model.
    /// </summary>
    [Collection("ArchitectureKernel")]
    public class AtsBasicParameterManagerTests
    {
        private const string Model =
            "<Model id='DeviceParameters'><Configuration id='RAM'>" +
            "<Parameter id='ACC'><Attribute id='Value' type='Int16' value='30' range='+[0;100]'/><Attribute id='Saved' type='Int16' value='0'/><Attribute id='Mnemo' value='ACC'/></Parameter>" +
            "<Parameter id='LCR'><Attribute id='Value' type='Int16' value='0' range='+[0;100]'/><Attribute id='Mnemo' value='LCR'/></Parameter>" +
            "</Configuration>" +
            "<Group id='MonitoringParameterList'><ParameterRef path='CFG#RAM|PRM#LCR'/></Group>" +
            "<Group id='MyMenu' persistent='true'/></Model>";

        private const string RamPath = "MDL#DeviceParameters|CFG#RAM|";

        private static void WithBrick(Action<ArchitectureKernel, AtlasParameterManagerBrick> test)
        {
            string modelFile = Path.Combine(Path.GetTempPath(), "atsbasic-pm-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(modelFile, Model);
            var kernel = new ArchitectureKernel("DOM", ".", new FilesManager("AtsBasicParameterManagerTests", null));
            try
            {
                var modules = new XmlDocument();
                modules.LoadXml(
                    "<Modules><Module id='DEV#Drive'><Brick id='DeviceModule.CD.ParameterModel' type='AtsBasicParameterManager.AtlasParameterManagerBrick'>" +
                    "<BrickDefinition><Model file='" + modelFile + "'/><Ps3PamDll file='ATS_GP.dll'/></BrickDefinition></Brick></Module></Modules>");
                kernel.LoadModules(modules, null);
                test(kernel, kernel.ElementsProvider.GetElement<ParametersManagerBrick>("DOM#DEV#Drive#DeviceModule.CD.ParameterModel") as AtlasParameterManagerBrick);
            }
            finally
            {
                kernel.Release();
                File.Delete(modelFile);
            }
        }

        [Fact]
        public void DriveModelSavesAndRestoresItsConfigurationThroughTheDtmPortUntilReleased()
        {
            AtlasParameterManagerBrick released = null;
            WithBrick((kernel, brick) =>
            {
                var port = Assert.IsAssignableFrom<IDtmParametersManagerPort>(brick.parameterManagerPort);
                Assert.Equal("ATS_GP.dll", brick.GpDllFilePath);
                Assert.False(port.Released);
                IAttribute value = port.GetAttribute(RamPath + "PRM#ACC|ATB#Value");

                port.CopyConfiguration("Saved");
                Assert.Equal("30", port.GetAttribute(RamPath + "PRM#ACC|ATB#Saved").AsString());
                Assert.True(value.ChangeFrom(this, (short)80, true));
                port.RestoreConfiguration("Saved");

                Assert.Equal("30", value.AsString());
                released = brick;
            });
            Assert.True(released.Released);
        }

        [Fact]
        public void ConsistencyLeftOnByADisableDuringProjectLoadingIsEnabledAfterIt()
        {
            WithBrick((kernel, brick) =>
            {
                var port = (IDtmParametersManagerPort)brick.parameterManagerPort;
                var projectLoading = typeof(AtlasParameterManagerBrick).GetProperty("ProjectLoadingInProgress");

                projectLoading.SetValue(brick, true);
                Assert.True(port.DisableConsistency());
                projectLoading.SetValue(brick, false);

                Assert.True(port.EnableConsistency());
            });
        }

        [Fact]
        public void MonitoredValuesTakeWhatTheDriveSendsWhileSettingsKeepTheirRange()
        {
            WithBrick((kernel, brick) =>
            {
                var port = (IDtmParametersManagerPort)brick.parameterManagerPort;

                Assert.True(port.GetAttribute(RamPath + "PRM#LCR|ATB#Value").ChangeFrom(this, (short)500, true));
                Assert.False(port.GetAttribute(RamPath + "PRM#ACC|ATB#Value").ChangeFrom(this, (short)500, true));

                var menu = port.GetModel("DeviceParameters").GetGroup("MyMenu");
                menu.AddParameter(port.GetModel("DeviceParameters").GetConfiguration("RAM").GetParameter("ACC"));
                Assert.True(menu.Persisted);
            });
        }
    }
}
