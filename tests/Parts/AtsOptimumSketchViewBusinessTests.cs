using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using ArchitectureLayer.Kernel;
using AtsOptimumSketchViewBusiness.DisplayTab;
using AtsOptimumSketchViewBusiness.ProtocolsAndDeviceProfiles;
using AtsOptimumSketchViewBusiness.WebServer;
using CommonTools.IO;
using GUILibraryInterfaces.BaseClassContainer;
using GUILibraryInterfaces.UIPresenter;
using GUIManager.Architecture;
using KernelInterfaces.Techno;
using ParametersManager.Architecture;
using UIMessagesLibrary.UISpecificMessages;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>
    /// The AtsOptimum drive's sketch view pages (083) served through the GUI manager, on a drive
    /// whose parameters the AtsOptimum parameters manager (055) holds.
    /// </summary>
    [Collection("ArchitectureKernel")]
    public class AtsOptimumSketchViewBusinessTests : IDisposable
    {
        private const string EnvironmentPath = "DOM#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
        private const string GridStatePath = "MDL#Environment|CFG#AdditionnalStates|CFG#MonitoringParamGrid|ATB#";
        private readonly string folder = Path.Combine(Path.GetTempPath(), "atsoptimum-sketch-" + Guid.NewGuid().ToString("N"));
        private readonly ArchitectureKernel kernel;
        private readonly GUIManagerBrick guiManager;

        private static string Monitored(string code, string displayed, bool hidden) =>
            "<Parameter id='" + code + "'><Attribute id='Value' type='Int16' value='0'/><Attribute id='Mnemo' value='" + code + "'/>" +
            "<Attribute id='LongLabel' value='" + code + " label'/><Attribute id='DisplayedValue' value='" + displayed + "'/><Attribute id='UnitLabel' value='A'/>" +
            "<Attribute id='Hidden' type='Boolean' value='" + (hidden ? "true" : "false") + "'/></Parameter>";

        private static string Text(string id, string value) => "<Parameter id='" + id + "'><Attribute id='Value' type='String' value='" + value + "'/></Parameter>";

        public AtsOptimumSketchViewBusinessTests()
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "device.xml"), "<Model id='DeviceParameters'><Configuration id='RAM'>" +
                Monitored("LCR", "12.5 Amp", false) + Monitored("THR", "80 %", true) + Text("EWEE", "1") + "</Configuration>" +
                "<Configuration id='IOScanningConfigurationEmb'>" + Text("EthernetProfilePath", "Default") + Text("ModbusTCPIOProfile", "101") +
                Text("TCPProfileInfoEmb", "Modbus info") + Text("EIPProfileInfoEmb", "EtherNet/IP info") + "</Configuration>" +
                "<Group id='DISP_Monitoring'><Group id='MON_Current'><ParameterRef path='CFG#RAM|PRM#LCR'/><ParameterRef path='CFG#RAM|PRM#THR'/></Group></Group></Model>");
            File.WriteAllText(Path.Combine(folder, "environment.xml"), "<Model id='Environment'><Configuration id='States'><Configuration id='ApplicativeStates'>" +
                "<Attribute id='ActiveTab' value=''/><Parameter id='Synchronized'><Attribute id='value' value='NO'/></Parameter></Configuration></Configuration>" +
                "<Configuration id='AdditionnalStates'><Configuration id='MonitoringParamGrid'><Attribute id='MoniteredParamRefereshed' type='Boolean' value='true'/>" +
                "<Attribute id='LastSelectedMoniteringParamGroup' value=''/></Configuration></Configuration></Model>");
            var modules = new XmlDocument();
            modules.LoadXml("<Modules><Module id='SystemDeviceModule'>" + Brick("SystemDeviceModule.CD.ExtraData.ParameterModel", "environment.xml") +
                "</Module><Module id='DEV#Drive'>" + Brick("DeviceModule.CD.ParameterModel", "device.xml").Replace("ParametersManager.Architecture.ParametersManagerBrick", "AtsOptimumParameterManager.AtlasParameterManagerBrick") +
                "</Module><Module id='GUIModule'><Brick id='GUIModule.CD.GUIManager' type='GUIManager.Architecture.GUIManagerBrick'><Context>" +
                Panel("Monitoring", typeof(AtsOptimumMonitoringGridBusinessPresenter)) + Panel("Profiles", typeof(AtsOptimumProtocolsAndDeviceProfilesBusinessPresenter)) +
                Panel("WebServer", typeof(BasicEthernetWebServerBusinessPresenter)) + "</Context></Brick></Module></Modules>");
            kernel = new ArchitectureKernel("DOM", folder, new FilesManager("AtsOptimumSketchViewBusinessTests", new object[] { false }));
            kernel.LoadModules(modules);
            kernel.Start();
            guiManager = kernel.ElementsProvider.GetElement<GUIManagerBrick>("DOM#" + GUIManagerHasToBeRemove.GUIManagerName + "#GUIModule.CD.GUIManager");
        }

        private string Brick(string id, string modelFile) =>
            "<Brick id='" + id + "' type='ParametersManager.Architecture.ParametersManagerBrick'><BrickDefinition><Model file='" + Path.Combine(folder, modelFile) + "'/></BrickDefinition></Brick>";

        private static string Panel(string id, Type presenter) => "<Panel id='" + id + "' type='" + typeof(PanelContainer).FullName + "' presenter='" + presenter.FullName + "'/>";

        private UiResponseMessage Send(UiRequestMessage request) => guiManager.SendMessages(new[] { request })[0];

        private object Info(string panelId, string infoId) => ((GetInfoRsp)Send(new GetInfoRqst(panelId) { InfoId = infoId })).Value;

        private IParametersManagerPort Environment => kernel.ElementsProvider.GetElement<ParametersManagerBrick>(EnvironmentPath).parameterManagerPort;

        /// <summary>
        /// The grid shows the visible parameters of the group the panel selects, as number and unit,
        /// keeps the selection in the environment and takes the refresh as done.
        /// </summary>
        [Fact]
        public void MonitoringGrid_ListsTheSelectedGroupsVisibleParameters()
        {
            Assert.True(((SetInfoRsp)Send(new SetInfoRqst("Monitoring") { InfoId = "DATA_SOURCE_DATASET", Value = "MON_Current" })).Success);

            var table = (DataTable)Info("Monitoring", "GetMonitoringParamList");

            DataRow row = Assert.Single(table.Rows.Cast<DataRow>());
            Assert.Equal(new object[] { "LCR", "LCR label", "12.5 A", "", "", "" }, row.ItemArray);
            Assert.Equal("MON_Current", Environment.GetAttribute(GridStatePath + "LastSelectedMoniteringParamGroup").AsString());
            Assert.False(Environment.GetAttribute(GridStatePath + "MoniteredParamRefereshed").AsBoolean());
            // A group the drive does not monitor gives an empty table.
            Send(new SetInfoRqst("Monitoring") { InfoId = "DATA_SOURCE_DATASET", Value = "MON_Other" });
            Assert.Empty(((DataTable)Info("Monitoring", "GetMonitoringParamList")).Rows);
        }

        /// <summary>
        /// The embedded profiles page reads its information in the embedded I/O scanning
        /// configuration; the default and custom profiles are taken without asking.
        /// </summary>
        [Fact]
        public void ProfilesPage_ReadsTheEmbeddedConfigurationAndTakesTheDefaultProfiles()
        {
            Assert.Equal("Modbus info", Info("Profiles", "ProfileInfo"));
            Assert.Equal("EtherNet/IP info", Info("Profiles", "EIPInfo"));
            Assert.Equal("101", Info("Profiles", "ModbusTcpIoProfile"));
            Assert.Equal(true, ((PerformActionRspExt)Send(new PerformActionRqst("Profiles") { ActionId = "Default" })).Result);
            Assert.Equal(true, ((PerformActionRspExt)Send(new PerformActionRqst("Profiles") { ActionId = "Custom" })).Result);
            // Without the drive's parameter library no hold-up time range is known.
            Assert.Null(Info("Profiles", "TOutMinValue"));
        }

        /// <summary>The web server page follows and sets the drive's enable parameter; only a boolean is taken.</summary>
        [Fact]
        public void WebServerPage_FollowsAndSetsTheEnableParameter()
        {
            Assert.Equal(true, Info("WebServer", "EnableWebServer"));
            Assert.False(((SetInfoRsp)Send(new SetInfoRqst("WebServer") { InfoId = "EnableWebServer", Value = "0" })).Success);
            Assert.True(((SetInfoRsp)Send(new SetInfoRqst("WebServer") { InfoId = "EnableWebServer", Value = false })).Success);
            Assert.Equal(false, Info("WebServer", "EnableWebServer"));
        }

        /// <summary>The I/O profile pages name the drive's profiles by the preset values of their port.</summary>
        [Theory]
        [InlineData(false, "100", "100/101 ATS490 DFB Emb")]
        [InlineData(true, "101", "100/101 ATS490 DFB Opt")]
        [InlineData(true, "ATS490DFB", "ATS490 DFB Opt")]
        [InlineData(false, "Default", "Default")]
        public void IoProfilePages_NameTheProfilesPresets(bool option, string profile, string presets)
        {
            var page = option ? (BusinessPresenter)new AtsOptimumAdvanceDeviceIOProfilePresenter() : new AtsOptimumDeviceIOProfilePresenter();
            page.NotificationLinkedDataHasChanged("Profile", profile);
            Assert.Equal(presets, ((GetInfoRsp)page.TreatCurrentRequest(new GetInfoRqst("IoProfile") { InfoId = "Profile" })).Value);
        }

        public void Dispose()
        {
            kernel.Release();
            Directory.Delete(folder, true);
        }
    }
}
