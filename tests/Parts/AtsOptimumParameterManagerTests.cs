using System;
using System.IO;
using System.Xml;
using ArchitectureLayer.Kernel;
using CommonParametersManager;
using CommonTools.IO;
using ParametersManager.Architecture;
using RENLAVO.FM.Architecture;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>
    /// The AtsOptimum device parameters manager (055) as the kernel loads it for the drive module,
    /// beside the system device whose environment it reads and the user functions it switches. Its
    /// parameter library is not installed, so the values stay those of the model.
    /// </summary>
    [Collection("ArchitectureKernel")]
    public class AtsOptimumParameterManagerTests
    {
        private const string RamPath = "MDL#DeviceParameters|CFG#RAM|";

        private const string Functions =
            "<FunctionsModel><Functions name='Device' label='Device' help=''>" +
            "<Function name='ImportService' label='Import' help=''><Status checked='false' enabled='true' hidden='false' separator='false'/></Function>" +
            "<Function name='ExportService' label='Export' help=''><Status checked='false' enabled='true' hidden='false' separator='false'/></Function>" +
            "<Function name='EditTopologyDialog' label='Edit topology' help=''><Status checked='false' enabled='true' hidden='false' separator='false'/></Function>" +
            "</Functions></FunctionsModel>";

        private static void WithBrick(Action<ArchitectureKernel, IDtmParametersManagerPort> test)
        {
            string folder = Path.Combine(Path.GetTempPath(), "atsoptimum-pm-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The drive's name in the PAN words, two characters a word: "AB", "C".
            string pan = string.Empty;
            for (int i = 0; i < 8; i++)
            {
                pan += "<Parameter id='PAN" + i + "'><Attribute id='Value' type='UInt16' value='" + (i == 0 ? 0x4142 : i == 1 ? 0x4300 : 0) + "'/></Parameter>";
            }
            File.WriteAllText(Path.Combine(folder, "device.xml"), "<Model id='DeviceParameters'><Configuration id='RAM'>" +
                "<Parameter id='ACC'><Attribute id='Value' type='Int16' value='30' range='+[0;100]'/><Attribute id='Saved' type='Int16' value='0'/></Parameter>" + pan + "</Configuration></Model>");
            File.WriteAllText(Path.Combine(folder, "system.xml"), "<Model id='Topology'/>");
            File.WriteAllText(Path.Combine(folder, "environment.xml"), "<Model id='Environment'><Configuration id='ProjectInformation'><Attribute id='DeviceName' value=''/></Configuration>" +
                "<Configuration id='States'><Configuration id='ApplicativeStates'><Attribute id='AllowModification' type='Boolean' value='true'/>" +
                "<Parameter id='Synchronized'><Attribute id='value' value='NO'/></Parameter></Configuration></Configuration></Model>");
            File.WriteAllText(Path.Combine(folder, "functions.xml"), Functions);
            var kernel = new ArchitectureKernel("DOM", folder, new FilesManager("AtsOptimumParameterManagerTests", new object[] { false }));
            try
            {
                var modules = new XmlDocument();
                modules.LoadXml(
                    "<Modules><Module id='FunctionModule'><Brick id='FunctionModule.DD.UserFunctions' type='RENLAVO.FM.Architecture.FunctionsManagerBrick'><Context>" +
                    "<FunctionsManagerDatas><DatasModelDatas modelId='FunctionsDatas'/><UseContext userProfilePath='UserProfile' operationPhasePath='OperationPhase'/></FunctionsManagerDatas>" +
                    "</Context></Brick><Brick id='DependenciesEngine' type='DependenciesEngine.DependenciesEngineBrick'/></Module>" +
                    "<Module id='SystemDeviceModule'>" + Brick("SystemDeviceModule.CD.ParameterModel", "ParametersManager.Architecture.ParametersManagerBrick", "system.xml", folder) +
                    Brick("SystemDeviceModule.CD.ExtraData.ParameterModel", "ParametersManager.Architecture.ParametersManagerBrick", "environment.xml", folder) +
                    "<Brick id='SystemDeviceModule.DD.SystemDevice' type='RENLAVO.SysDev.Architecture.SystemDeviceBrick'>" +
                    "<ConsumedPort id='ParametersManager' provider='SystemDeviceModule#SystemDeviceModule.CD.ParameterModel'/>" +
                    "<ConsumedPort id='ExtraDataParametersManager' provider='SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel' port='ParametersManager'/></Brick></Module>" +
                    "<Module id='DEV#Drive'>" + Brick("DeviceModule.CD.ParameterModel", "AtsOptimumParameterManager.AtlasParameterManagerBrick", "device.xml", folder).Replace("</BrickDefinition>", "<Ps3PamDll file='ATS_GP.dll'/></BrickDefinition>") + "</Module></Modules>");
                kernel.LoadModules(modules, null);
                var functions = kernel.ElementsProvider.GetElement<FunctionsManagerBrick>("DOM#FunctionModule#FunctionModule.DD.UserFunctions").functionsProvider;
                Assert.Equal("SystemFunctions", functions.LoadFunctionsModelFile("SystemFunctions", Path.Combine(folder, "functions.xml"), null));
                var brick = kernel.ElementsProvider.GetElement<ParametersManagerBrick>("DOM#DEV#Drive#DeviceModule.CD.ParameterModel");
                Assert.Equal("AtsOptimumParameterManager.AtlasParameterManagerBrick", brick.GetType().FullName);
                test(kernel, Assert.IsAssignableFrom<IDtmParametersManagerPort>(brick.parameterManagerPort));
            }
            finally
            {
                kernel.Release();
                Directory.Delete(folder, true);
            }
        }

        private static string Brick(string id, string type, string modelFile, string folder)
        {
            return "<Brick id='" + id + "' type='" + type + "'><BrickDefinition><Model file='" + Path.Combine(folder, modelFile) + "'/></BrickDefinition></Brick>";
        }

        [Fact]
        public void ADriveModelWhoseLibraryNamesNoFileFailsToLoad()
        {
            var kernel = new ArchitectureKernel("DOM", ".", new FilesManager("AtsOptimumParameterManagerTests", new object[] { false }));
            try
            {
                var modules = new XmlDocument();
                modules.LoadXml("<Modules><Module id='DEV#Drive'><Brick id='DeviceModule.CD.ParameterModel' type='AtsOptimumParameterManager.AtlasParameterManagerBrick'>" +
                    "<BrickDefinition><Ps3PamDll/></BrickDefinition></Brick></Module></Modules>");

                Assert.Throws<NullReferenceException>(() => kernel.LoadModules(modules, null));
            }
            finally
            {
                kernel.Release();
            }
        }

        [Fact]
        public void DriveModelRestoresItsSavedConfigurationAndPassesTheDriveNameToTheEnvironment()
        {
            WithBrick((kernel, port) =>
            {
                port.CopyConfiguration("Saved");
                Assert.Equal("30", port.GetAttribute(RamPath + "PRM#ACC|ATB#Saved").AsString());
                Assert.True(port.GetAttribute(RamPath + "PRM#ACC|ATB#Value").ChangeFrom(this, (short)80, true));

                port.RestoreConfiguration("Saved");

                Assert.Equal("30", port.GetAttribute(RamPath + "PRM#ACC|ATB#Value").AsString());
                var environment = kernel.ElementsProvider.GetElement<ParametersManagerBrick>("DOM#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel");
                Assert.Equal("ABC", environment.parameterManagerPort.GetAttribute("MDL#Environment|CFG#ProjectInformation|ATB#DeviceName").AsString());
            });
        }

        [Fact]
        public void ImportAndExportAreOfferedOnlyWhileTheDriveIsNotSynchronized()
        {
            WithBrick((kernel, port) =>
            {
                var functions = kernel.ElementsProvider.GetElement<FunctionsManagerBrick>("DOM#FunctionModule#FunctionModule.DD.UserFunctions").functionsProvider;
                var environment = kernel.ElementsProvider.GetElement<ParametersManagerBrick>("DOM#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel").parameterManagerPort;
                var synchronized = environment.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value");

                Assert.True(synchronized.ChangeFrom(this, "YES"));
                Assert.Equal(false, functions.GetFunctionState("SystemFunctions", "ImportService", "Status.enabled"));
                Assert.Equal(false, functions.GetFunctionState("SystemFunctions", "ExportService", "Status.enabled"));

                // Only the exact "NO" counts as offline.
                Assert.True(synchronized.ChangeFrom(this, "no"));
                Assert.Equal(false, functions.GetFunctionState("SystemFunctions", "ImportService", "Status.enabled"));
                Assert.True(synchronized.ChangeFrom(this, "NO"));
                Assert.Equal(true, functions.GetFunctionState("SystemFunctions", "ImportService", "Status.enabled"));
                Assert.Equal(true, functions.GetFunctionState("SystemFunctions", "ExportService", "Status.enabled"));
            });
        }

        [Fact]
        public void EditTopologyIsOfferedOfflineOnlyWhileModificationIsAllowed()
        {
            WithBrick((kernel, port) =>
            {
                var functions = kernel.ElementsProvider.GetElement<FunctionsManagerBrick>("DOM#FunctionModule#FunctionModule.DD.UserFunctions").functionsProvider;
                var environment = kernel.ElementsProvider.GetElement<ParametersManagerBrick>("DOM#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel").parameterManagerPort;
                var synchronized = environment.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value");

                Assert.True(synchronized.ChangeFrom(this, "YES"));
                Assert.Equal(false, functions.GetFunctionState("SystemFunctions", "EditTopologyDialog", "Status.enabled"));
                Assert.True(synchronized.ChangeFrom(this, "NO"));
                Assert.Equal(true, functions.GetFunctionState("SystemFunctions", "EditTopologyDialog", "Status.enabled"));

                Assert.True(environment.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#AllowModification").ChangeFrom(this, false));
                Assert.True(synchronized.ChangeFrom(this, "YES"));
                Assert.True(synchronized.ChangeFrom(this, "NO"));
                Assert.Equal(false, functions.GetFunctionState("SystemFunctions", "EditTopologyDialog", "Status.enabled"));
            });
        }
    }
}
