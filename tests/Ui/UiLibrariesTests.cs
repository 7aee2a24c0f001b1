using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using ArchitectureLayer.Kernel;
using DeviceView.ControlPanel.ATVZones;
using GUILibraryInterfaces.BaseClassContainer;
using GUILibraryInterfaces.UIPresenter;
using GUIManager.Architecture;
using KernelInterfaces.Techno;
using SecureCommunicationPanel.Dialogs;
using UIMessagesLibrary.UISpecificMessages;
using Xunit;

namespace Dtm.Tests.Ui
{
    /// <summary>The business side of the tested panels: answers IsPS3FDT and records the values it is given.</summary>
    public class RecordingBusinessPresenter : FunctionalBusinessPresenter
    {
        public static RecordingBusinessPresenter Last;
        public readonly List<string> SetInfos = new List<string>();

        public override bool InitializePresenter(string id)
        {
            Last = this;
            return base.InitializePresenter(id);
        }

        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            switch (request)
            {
                case GetInfoRqst get when get.InfoId == "IsPS3FDT":
                    return new GetInfoRsp(panelId) { InfoId = get.InfoId, Value = true };
                case SetInfoRqst set:
                    SetInfos.Add(set.InfoId + "=" + set.Value);
                    return new SetInfoRsp(panelId) { InfoId = set.InfoId, Success = true };
                default:
                    return base.TreatCurrentRequest(request);
            }
        }

        public void Send(string infoId, object value)
        {
            NotifyHMIEventOccured(new EventInfo(panelId) { InfoId = infoId, Value = value });
        }
    }

    public class UiLibrariesTests
    {
        private static GUIManagerBrick LoadGuiManager(string panelId, string panelType)
        {
            var kernel = new ArchitectureKernel("DOM", ".", null);
            var modules = new XmlDocument();
            modules.LoadXml("<Modules><Module id='GUIModule'><Brick id='GUIModule.CD.GUIManager' type='GUIManager.Architecture.GUIManagerBrick'>" +
                            "<Context><Panel id='" + panelId + "' type='" + panelType + "' presenter='Dtm.Tests.Ui.RecordingBusinessPresenter'/></Context>" +
                            "</Brick></Module></Modules>");
            kernel.LoadModules(modules);
            return kernel.ElementsProvider.GetElement<GUIManagerBrick>("DOM#" + GUIManagerHasToBeRemove.GUIManagerName + "#GUIModule.CD.GUIManager");
        }

        private static Control Find(Control parent, string name) => parent.Controls.Find(name, true).Single();

        [Fact]
        public void DialogShowsTheAnswerItsPresenterGetsFromTheBusinessSide()
        {
            GUIManagerBrick guiManager = LoadGuiManager("CALPasswordChangeConfirmation", typeof(CALPasswordChangeConfirmation).FullName);
            using (var form = new Form())
            {
                PanelContainer panel = guiManager.CreatePanel("CALPasswordChangeConfirmation");
                Control close = Find(panel, "btnClose");
                close.Visible = false;
                form.Controls.Add(panel);
                form.Show();

                panel.BuildLayout("CALPasswordChangeConfirmation");

                Assert.True(close.Visible);
                Assert.Same(RecordingBusinessPresenter.Last, guiManager.GetBusinessPresenter("CALPasswordChangeConfirmation"));
            }
        }

        [Fact]
        public void ZoneSendsItsCommandAndFollowsTheEventsOfItsBusinessPresenter()
        {
            GUIManagerBrick guiManager = LoadGuiManager("ControlPanel.ActivateZone", typeof(ATVActivateZone).FullName);
            using (var form = new Form())
            {
                PanelContainer zone = guiManager.CreatePanel("ControlPanel.ActivateZone");
                form.Controls.Add(zone);
                form.Show();
                RecordingBusinessPresenter business = (RecordingBusinessPresenter)guiManager.GetBusinessPresenter("ControlPanel.ActivateZone");
                Assert.False(zone.Enabled);

                business.Send("ENABLED_ZONE", true);
                Assert.True(zone.Enabled);

                ((Button)Find(zone, "btnActive")).PerformClick();
                Assert.Equal(new[] { "COMMAND_CONNECT=True" }, business.SetInfos);
                Assert.False(zone.Enabled);

                business.Send("ENABLED_ZONE", true);
                Assert.True(Find(zone, "btnInactive").Enabled);
                business.Send("ALLOWED_ZONE", false);
                Assert.False(zone.Enabled);
                business.Send("ALLOWED_ZONE", true);
                Assert.True(zone.Enabled);
            }
        }
    }
}
