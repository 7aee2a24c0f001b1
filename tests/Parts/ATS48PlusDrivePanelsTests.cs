using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using ArchitectureLayer.Kernel;
using ATS48PlusDrivePanels.Diagnostic;
using DiagnosticCommon;
using DiagnosticPanel.Panels;
using GUILibraryInterfaces.BaseClassContainer;
using GUILibraryInterfaces.UIPresenter;
using GUIManager.Architecture;
using KernelInterfaces.Techno;
using UIMessagesLibrary.UISpecificMessages;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>The business side of the current alarms panel in the tests: the drive's alarms, and their changes as events.</summary>
    public class CurrentAlarmsBusinessPresenter : FunctionalBusinessPresenter
    {
        public static readonly List<AlarmInfo> Alarms = new List<AlarmInfo>();

        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            var get = request as GetInfoRqst;
            switch (get?.InfoId)
            {
                case "Initialize":
                    return new GetInfoRsp(panelId) { InfoId = get.InfoId, Value = true };
                case "Notification":
                    return new GetInfoRsp(panelId) { InfoId = get.InfoId, Value = Alarms.ToList() };
                default:
                    return base.TreatCurrentRequest(request);
            }
        }

        public void Send(string infoId, object value)
        {
            NotifyHMIEventOccured(new EventInfo(panelId) { InfoId = infoId, Value = value });
        }
    }

    /// <summary>The ATS48Plus current alarms panel (004) served through the GUI manager.</summary>
    [Collection("Test collection for Dtm.Tests.Ui.UiLibrariesTests")]
    public class ATS48PlusDrivePanelsTests
    {
        [Fact]
        public void CurrentAlarmsPanel_ShowsTheDriveAlarmsAndFollowsThem_UntilNoneIsLeft()
        {
            var kernel = new ArchitectureKernel("DOM", ".", null);
            var modules = new XmlDocument();
            modules.LoadXml("<Modules><Module id='GUIModule'><Brick id='GUIModule.CD.GUIManager' type='GUIManager.Architecture.GUIManagerBrick'>" +
                            "<Context><Panel id='CurrentAlarms' type='" + typeof(CurrentStatusAlarmPanel).FullName + "' presenter='" + typeof(CurrentAlarmsBusinessPresenter).FullName + "'/></Context>" +
                            "</Brick></Module></Modules>");
            kernel.LoadModules(modules);
            GUIManagerBrick guiManager = kernel.ElementsProvider.GetElement<GUIManagerBrick>("DOM#" + GUIManagerHasToBeRemove.GUIManagerName + "#GUIModule.CD.GUIManager");
            CurrentAlarmsBusinessPresenter.Alarms.Clear();
            CurrentAlarmsBusinessPresenter.Alarms.Add(new AlarmInfo { Id = "A1", Code = "OHF", LongLabel = "Overheating", Date = "01/02/2026" });
            using (var form = new Form())
            {
                var panel = (CurrentStatusAlarmPanel)guiManager.CreatePanel("CurrentAlarms");
                form.Controls.Add(panel);
                form.Show();
                panel.BuildLayout("CurrentAlarms");
                var business = (CurrentAlarmsBusinessPresenter)guiManager.GetBusinessPresenter("CurrentAlarms");

                Assert.Equal(new[] { "A1" }, panel.NotificationControls.Select(n => n.Id));
                Assert.Equal("OHF", panel.Controls.Find("lblCode", true).Cast<Label>().Single().Text);

                business.Send("NewAlarm", new AlarmInfo { Id = "A2", Code = "ULF", LongLabel = "Underload" });
                business.Send("NewAlarm", new AlarmInfo { Id = "A2", Code = "ULF", LongLabel = "Underload" });
                Assert.Equal(new[] { "A1", "A2" }, panel.NotificationControls.Select(n => n.Id));

                // The last alarm gone, the panel says there is none.
                business.Send("AlarmRemoved", "A1");
                business.Send("AlarmRemoved", "A2");
                Assert.Equal(new[] { "NoAlarms" }, panel.NotificationControls.Select(n => n.Id));
                Assert.IsType<LabelUserControl>(panel.NotificationControls.Single());
            }
            kernel.Release();
        }
    }
}
