using System.Collections.Generic;
using System.Data;
using System.Linq;
using ArchitectureLayer.Kernel;
using AtsBasicDrivePanelPresenters.Display;
using AtsBasicDtm.Kernel;
using Dtm.Tests.Kernel;
using GUIManager.Architecture;
using GUIManager.Common;
using KernelInterfaces.Techno;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using RENLAVO.SysDev.Architecture;
using UIMessagesLibrary.UISpecificMessages;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>
    /// The AtsBasic drive panel presenters (127) in the AtsBasic kernel the example frame starts,
    /// its drive loaded: the monitoring grid's presenter answering its panel and following the tabs.
    /// </summary>
    [Collection("TechnoLayer.config.xml")]
    public class AtsBasicDrivePanelPresentersTests
    {
        private const string Grid = "MonitoringParamGrid";
        private readonly ParametersManagerBrick environment;
        private readonly GUIManagerBrick guiManager;

        public AtsBasicDrivePanelPresentersTests()
        {
            ArchitectureKernel kernel = FrameStartTests.KernelOf(FrameStartTests.StartedKernel(new AtsBasicDtmKernel()));
            kernel.ElementsProvider.GetElement<SystemDeviceBrick>("AtsBasic#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice").ApplyTopology(true);
            environment = kernel.ElementsProvider.GetElement<ParametersManagerBrick>("AtsBasic#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel");
            guiManager = kernel.ElementsProvider.GetElement<GUIManagerBrick>("AtsBasic#GUIModule#GUIModule.CD.GUIManager");
            guiManager.RegisterPanel(new PanelData(Grid, null, typeof(MonitoringGridBusinessPresenter), null));
        }

        private IAttribute Environment(string path) => environment.parameterManagerPort.GetAttribute("MDL#Environment|" + path);

        private UiResponseMessage Send(UiRequestMessage request) => guiManager.SendMessages(new[] { request })[0];

        private IEnumerable<string> Codes(object table) => ((DataTable)table).Rows.Cast<DataRow>().Select(row => (string)row["Code"]);

        [Fact]
        public void MonitoringGrid_ListsTheSelectedGroup_AndRemembersTheSelection()
        {
            Assert.True(((SetInfoRsp)Send(new SetInfoRqst(Grid) { InfoId = "CurrentSelectedNode", Value = "DISP_Monitoring" })).Success);

            Assert.Equal("DISP_Monitoring", Environment("CFG#AdditionnalStates|CFG#MonitoringParamGrid|ATB#LastSelectedMoniteringParamGroup").AsString());
            Assert.Equal(new[] { "STT", "R1", "R2", "DO1", "DO2" }, Codes(((GetInfoRsp)Send(new GetInfoRqst(Grid) { InfoId = "GetMonitoringParamList" })).Value));
            // A group the drive has no monitoring parameters in gives an empty table.
            Send(new SetInfoRqst(Grid) { InfoId = "CurrentSelectedNode", Value = "Unknown" });
            Assert.Empty(Codes(((GetInfoRsp)Send(new GetInfoRqst(Grid) { InfoId = "GetMonitoringParamList" })).Value));
        }

        [Fact]
        public void MonitoringGrid_PushesItsTableOnlyWhenTheMonitoringTabBecomesActive()
        {
            Send(new SetInfoRqst(Grid) { InfoId = "CurrentSelectedNode", Value = "DISP_Monitoring" });
            var pushed = new List<EventInfo>();
            guiManager.DtmSpecificEventOccured += events => pushed.AddRange(events.OfType<EventInfo>());
            IAttribute activeTab = Environment("CFG#States|CFG#ApplicativeStates|ATB#ActiveTab");

            activeTab.ChangeFrom(this, "ParametersTabPage");
            Assert.Empty(pushed);
            activeTab.ChangeFrom(this, "MonitoringTabPage");

            EventInfo table = Assert.Single(pushed);
            Assert.Equal("GetMonitoringParamList", table.InfoId);
            Assert.Equal(5, Codes(table.Value).Count());
        }
    }
}
