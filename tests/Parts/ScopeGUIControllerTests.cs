using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using ArchitectureLayer.Kernel;
using ClosedXML.Excel;
using CommonTools.IO;
using ScopeCommon;
using ScopeGUI.Architecture;
using ScopeGUI.Architecture.ScopeModel;
using ScopeGUI.Controller;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>The scope controller (071) on the scope brick of a device: trace export to a spreadsheet, import, and configuration checks.</summary>
    [Collection("ArchitectureKernel")]
    public sealed class ScopeGUIControllerTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "Scope" + Guid.NewGuid().ToString("N"));
        private readonly ArchitectureKernel kernel;
        private readonly ScopeController controller;
        private readonly IScopeConfiguration configuration;

        public ScopeGUIControllerTests()
        {
            Directory.CreateDirectory(folder);
            kernel = ScopeKernel(folder, DriveModuleKernel.DeviceParameters("Speed=type='Int32' value='5'"), "Channels='2' TracesPerChannel='2'><SlowScope CaptureData='true'/><FastScope/>");
            ScopeGUIBrick brick = kernel.ElementsProvider.GetElement<ScopeGUIBrick>("DOM#DEV#Drive#Scope");
            controller = new ScopeController(brick, brick.Services);
            configuration = brick.Services.GetService<IScopeConfiguration>();
        }

        /// <summary>
        /// A kernel "DOM" whose device DEV#Drive holds the parameter model given (brick PM) and a scope
        /// brick (Scope) of DtmId and UsedDevices "ATS" with the rest of its definition given.
        /// </summary>
        internal static ArchitectureKernel ScopeKernel(string folder, string deviceModel, string definition)
        {
            File.WriteAllText(Path.Combine(folder, "device.xml"), deviceModel);
            XmlDocument modules = new XmlDocument();
            modules.LoadXml("<Modules><Module id='DEV#Drive'><Brick id='PM' type='ParametersManager.Architecture.ParametersManagerBrick'><BrickDefinition><Model file='" +
                            Path.Combine(folder, "device.xml") + "'/></BrickDefinition></Brick>" +
                            "<Brick id='Scope' type='ScopeGUI.Architecture.ScopeGUIBrick'><BrickDefinition DtmId='ATS' UsedDevices='ATS' " + definition +
                            "</BrickDefinition><ConsumedPort id='ParametersManager' provider='DEV#Drive#PM'/></Brick></Module></Modules>");
            XmlDocument savedData = new XmlDocument();
            savedData.LoadXml("<SavedData/>");
            ArchitectureKernel kernel = new ArchitectureKernel("DOM", folder, new FilesManager("PartsTests", new object[] { false }));
            kernel.LoadModules(modules, savedData);
            return kernel;
        }

        [Fact]
        public void ExportedTracesAreReadBackByTheSpreadsheetPackageAndImportedAgain()
        {
            configuration.TraceDataList[0].Type = TraceType.Acquired;
            configuration.TraceDataList[0].TimeData = new Dictionary<double, double> { { 0, 1.5 }, { 0.01, 2.5 } };
            string file = Path.Combine(folder, "traces.xlsx");
            File.WriteAllText(file, string.Empty);

            Assert.True(controller.ExportScopeTrace(file));
            using (XLWorkbook book = new XLWorkbook(file))
            {
                Assert.Equal("ATS", book.Worksheet(1).Cell(2, 2).GetString());
                Assert.Equal("Channel1Trace1", book.Worksheet(1).Cell(5, 1).GetString());
                Assert.Equal(2.5, book.Worksheet(1).Cell(8, 2).GetDouble());
                Assert.True(book.Worksheet(1).Cell(7, 3).IsEmpty());
            }

            controller.TraceController.DeleteAllTrace();
            Assert.True(controller.ImportTrace(file));
            Assert.Equal(TraceType.Imported, configuration.TraceDataList[0].Type);
            Assert.Equal(2.5, configuration.TraceDataList[0].TimeData[0.01]);
            Assert.Equal(TraceType.None, configuration.TraceDataList[1].Type);
        }

        [Fact]
        public void ExportWithoutDialogWritesOnlyOverAnExistingFile()
        {
            Assert.False(controller.ExportScopeTrace(Path.Combine(folder, "missing.xlsx")));
            Assert.False(File.Exists(Path.Combine(folder, "missing.xlsx")));
        }

        [Fact]
        public void FilesOfAnotherDeviceAreRefused()
        {
            string traces = Path.Combine(folder, "other.xlsx");
            ScopeGUI.Services.ExportTraceData.WriteFile("DOM", "OTHER", "OTHER", configuration.TraceDataList, traces);
            Assert.False(controller.ImportTrace(traces));

            string config = Path.Combine(folder, "other.xml");
            File.WriteAllText(config, "<ScopeConfig><DtmId value='OTHER'/></ScopeConfig>");
            Assert.Throws<DeviceMismatchException>(() => controller.OpenScopeConfiguration(config));
            File.WriteAllText(config, "<ScopeConfig><DtmId value='ATS'/></ScopeConfig>");
            Assert.Throws<InvalidScopeConfigFileException>(() => controller.OpenScopeConfiguration(config));
        }

        public void Dispose()
        {
            kernel.Release();
            Directory.Delete(folder, true);
        }
    }
}
