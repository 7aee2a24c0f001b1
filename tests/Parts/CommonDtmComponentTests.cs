using System;
using System.IO;
using System.Xml;
using ArchitectureLayer.Kernel;
using CommonTools.IO;
using FortisParametersManager;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using RENLAVO.FM.Architecture;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>
    /// The common DTM component (152): the device function handlers that a DTM parameters manager brick
    /// (117's Fortis drive brick) starts when its model loads, keeping the menu functions in step with
    /// the environment's Synchronized and AllowModification states.
    /// </summary>
    [Collection("ArchitectureKernel")]
    public class CommonDtmComponentTests : IDisposable
    {
        private const string States = "MDL#Environment|CFG#States|CFG#ApplicativeStates|";

        private readonly string folder = Path.Combine(Path.GetTempPath(), "common-dtm-" + Guid.NewGuid().ToString("N"));
        private readonly ArchitectureKernel kernel;
        private readonly IFunctionsProvider functions;
        private readonly IParametersManagerPort environment;

        public CommonDtmComponentTests()
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "device.xml"), "<Model id='DeviceParameters'><Configuration id='RAM'>" +
                "<Parameter id='O1CT'><Attribute id='Value' type='String' value=''/></Parameter><Parameter id='IM10'><Attribute id='Value' type='String' value=''/></Parameter></Configuration></Model>");
            File.WriteAllText(Path.Combine(folder, "system.xml"), "<Model id='Topology'/>");
            File.WriteAllText(Path.Combine(folder, "functions.xml"), "<Model id='SystemFunctions'/>");
            File.WriteAllText(Path.Combine(folder, "environment.xml"), "<Model id='Environment'><Configuration id='States'><Configuration id='ApplicativeStates'>" +
                "<Attribute id='AllowModification' type='Boolean' value='true'/><Attribute id='TopologyCreated' type='Boolean' value='false'/>" +
                "<Attribute id='IsFrameSupportsReconcile' type='Boolean' value='false'/>" +
                "<Parameter id='Synchronized'><Attribute id='value' type='String' value='NO'/></Parameter></Configuration></Configuration></Model>");
            kernel = new ArchitectureKernel("FORTIS", folder, new FilesManager("CommonDtmComponentTests", null));
            var modules = new XmlDocument();
            modules.LoadXml(
                "<Modules><Module id='FunctionModule'>" + Brick("FunctionModule.CD.ParameterModel", "ParametersManager.Architecture.ParametersManagerBrick", "functions.xml") +
                "<Brick id='FunctionModule.DD.UserFunctions' type='RENLAVO.FM.Architecture.FunctionsManagerBrick'>" +
                "<ConsumedPort id='ParametersManager' provider='FunctionModule#FunctionModule.CD.ParameterModel'/></Brick></Module>" +
                "<Module id='SystemDeviceModule'><Brick id='SystemDeviceModule.CD.DependenciesEngine' type='DependenciesEngine.DependenciesEngineBrick'/>" + Brick("SystemDeviceModule.CD.ParameterModel", "ParametersManager.Architecture.ParametersManagerBrick", "system.xml") +
                Brick("SystemDeviceModule.CD.ExtraData.ParameterModel", "ParametersManager.Architecture.ParametersManagerBrick", "environment.xml") +
                "<Brick id='SystemDeviceModule.DD.SystemDevice' type='RENLAVO.SysDev.Architecture.SystemDeviceBrick'>" +
                "<ConsumedPort id='ParametersManager' provider='SystemDeviceModule#SystemDeviceModule.CD.ParameterModel'/>" +
                "<ConsumedPort id='ExtraDataParametersManager' provider='SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel' port='ParametersManager'/></Brick></Module>" +
                "<Module id='DEV#Drive'>" + Brick("DeviceModule.CD.ParameterModel", "FortisParametersManager.FortisParametersManagerBrick", "device.xml") + "</Module></Modules>");
            kernel.LoadModules(modules, null);
            functions = kernel.ElementsProvider.GetElement<FunctionsManagerBrick>("FORTIS#FunctionModule#FunctionModule.DD.UserFunctions").functionsProvider;
            functions.LoadFunctionsModelBuffer("ImportExport", "<Functions name='ImportExport'><Function name='ImportService'><Status enabled='false'/></Function>" +
                "<Function name='ExportService'><Status enabled='false'/></Function></Functions>", null);
            environment = kernel.ElementsProvider.GetElement<ParametersManagerBrick>("FORTIS#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel").parameterManagerPort;
        }

        [Fact]
        public void DriveBrick_ImportAndExportFollowTheSynchronizationAndModificationStates()
        {
            Assert.True(Set("PRM#Synchronized|ATB#value", "YES"));
            Assert.False(Enabled("ImportService"));

            // Offline with modification allowed: both functions open.
            Set("PRM#Synchronized|ATB#value", "NO");
            Assert.True(Enabled("ImportService"));
            Assert.True(Enabled("ExportService"));

            Set("ATB#AllowModification", false);
            Assert.False(Enabled("ImportService"));
            Assert.False(Enabled("ExportService"));
        }

        [Fact]
        public void ImportExport_StaysClosedWhileSynchronized_IgnoresOtherStates_AndLetsGoOnRelease()
        {
            Set("PRM#Synchronized|ATB#value", "YES");
            // Modification allowed again while synchronized keeps import and export closed.
            Set("ATB#AllowModification", false);
            Set("ATB#AllowModification", true);
            Assert.False(Enabled("ImportService"));

            // Only YES and NO count, in any case.
            Set("PRM#Synchronized|ATB#value", "UNKNOWN");
            Assert.False(Enabled("ImportService"));
            Set("PRM#Synchronized|ATB#value", "no");
            Assert.True(Enabled("ImportService"));

            // A released manager no longer moves the functions.
            var brick = kernel.ElementsProvider.GetElement<ParametersManagerBrick>("FORTIS#DEV#Drive#DeviceModule.CD.ParameterModel");
            Assert.IsType<FortisParametersManagerBrick>(brick).DeviceFunctionHandlerManager.ReleaseHandler();
            Set("ATB#AllowModification", false);
            Assert.True(Enabled("ImportService"));
        }

        [Fact]
        public void EditTopology_StaysClosedOfflineWhileModificationIsNotAllowed()
        {
            functions.LoadFunctionsModelBuffer("MyDevice", "<Functions name='MyDevice'><Function name='EditTopologyDialog'><Status enabled='false'/></Function></Functions>", null);
            Set("PRM#Synchronized|ATB#value", "YES");
            Set("ATB#AllowModification", false);
            Set("PRM#Synchronized|ATB#value", "NO");
            Assert.False((bool)functions.GetFunctionState("MyDevice", "EditTopologyDialog", "Status.enabled"));

            Set("ATB#AllowModification", true);
            Assert.True((bool)functions.GetFunctionState("MyDevice", "EditTopologyDialog", "Status.enabled"));
        }

        [Fact]
        public void PrmFileTransfer_ShowsWithTheFramesReconcileSupportUntilReleased()
        {
            functions.LoadFunctionsModelBuffer("PrmFileTransfer", "<Functions name='PrmFileTransfer'><Function name='PrmFileTransferService'><Status hidden='true'/></Function></Functions>", null);
            Set("ATB#TopologyCreated", true);
            Set("ATB#IsFrameSupportsReconcile", true);
            Assert.False((bool)functions.GetFunctionState("PrmFileTransfer", "PrmFileTransferService", "Status.hidden"));

            // A released manager no longer hides it.
            var brick = kernel.ElementsProvider.GetElement<ParametersManagerBrick>("FORTIS#DEV#Drive#DeviceModule.CD.ParameterModel");
            Assert.IsType<FortisParametersManagerBrick>(brick).DeviceFunctionHandlerManager.ReleaseHandler();
            Set("ATB#IsFrameSupportsReconcile", false);
            Assert.False((bool)functions.GetFunctionState("PrmFileTransfer", "PrmFileTransferService", "Status.hidden"));
        }

        private bool Set(string path, object value)
        {
            return environment.GetAttribute(States + path).ChangeFrom(this, value, true);
        }

        private bool Enabled(string function)
        {
            return (bool)functions.GetFunctionState("ImportExport", function, "Status.enabled");
        }

        private string Brick(string id, string type, string modelFile)
        {
            string gpDll = type.StartsWith("Fortis") ? "<Ps3PamDll file='ATS48P_GP.dll'/><WrapperDll file='AtlasWrapper.dll'/>" : string.Empty;
            return "<Brick id='" + id + "' type='" + type + "'><BrickDefinition><Model file='" + Path.Combine(folder, modelFile) + "'/>" + gpDll + "</BrickDefinition></Brick>";
        }

        public void Dispose()
        {
            kernel.Release();
            Directory.Delete(folder, true);
        }
    }
}
