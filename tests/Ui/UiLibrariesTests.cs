using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using ArchitectureLayer.Kernel;
using AtsBasicDtmKernelPanels.TopologyPanel;
using DeviceView.ControlPanel.ATVZones;
using DiagnosticPanel.Panels;
using GUILibraryInterfaces.BaseClassContainer;
using GUILibraryInterfaces.DialogBox;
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
        public static readonly DataTable FaultParameters = new DataTable("F1");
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
                case GetInfoRqst get when get.InfoId == "GetNotificationParameterList" && (string)get.arguments[0] == "F1":
                    return new GetInfoRsp(panelId) { InfoId = get.InfoId, Value = FaultParameters };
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

    /// <summary>A notification the user can select.</summary>
    public class TestNotification : UserControl, INotificationControl
    {
        public TestNotification(string id, int key) { Id = id; Key = key; }
        public string Id { get; }
        public int Key { get; }
        public bool Selected { get; set; }
        public Color BorderColor { get; set; }
        public Color HighLightColor { get; set; }
        public event NotificationSelectionChangedHandler SelectionChanged;
        public event ProbableCauseMouseHoveredHandler ProbableCauseMouseHovered;
        public void Select() => SelectionChanged?.Invoke(Id, Key);
    }

    public class TestNotificationPanel : BaseNotificationPanel
    {
        public void Add(INotificationControl notification) => AddControl(notification);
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

        [Fact]
        public void NotificationPanelShowsTheParametersOfTheSelectedNotification()
        {
            GUIManagerBrick guiManager = LoadGuiManager("Diagnostic.Faults", typeof(TestNotificationPanel).FullName);
            using (var form = new Form())
            {
                var panel = (TestNotificationPanel)guiManager.CreatePanel("Diagnostic.Faults");
                form.Controls.Add(panel);
                form.Show();
                panel.BuildLayout("Diagnostic.Faults");
                var first = new TestNotification("F0", 0);
                var second = new TestNotification("F1", 1);
                panel.Add(first);
                panel.Add(second);

                second.Select();

                Assert.Same(RecordingBusinessPresenter.FaultParameters, panel.ParameterList);
                Assert.Equal(Color.Green, second.BorderColor);
                Assert.Equal(Color.Red, first.BorderColor);
            }
        }

        [Fact]
        public void DisplayedDialogShowsItsUserDataAndReturnsTheAnswerOfItsButton()
        {
            GUIManagerBrick guiManager = LoadGuiManager("CALLoginCancelDialog", typeof(CALLoginCancelDialog).FullName);
            string message = null;
            var timer = new Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Controls.Find("btnOK", true).Length > 0);
                if (dialog == null)
                    return;
                timer.Stop();
                message = Find(dialog, "lblPasswordChangeMsg").Text;
                ((Button)Find(dialog, "btnOK")).PerformClick();
            };
            timer.Start();

            object[] result = guiManager.DisplayComplexDialogBox("CALLoginCancelDialog", true, "MODBUS_CODE_DRIVE_CONNECTION_ERROR");

            timer.Dispose();
            Assert.Equal("Invalid Session. Please try later", message);
            Assert.Equal(DialogBoxResult.Yes, result[0]);
        }

        [Fact]
        public void TopologyPanelFollowsTheFrameAndTheDeviceNameItsBusinessSideGives()
        {
            GUIManagerBrick guiManager = LoadGuiManager("Topology", typeof(AtsBasicTopologyPanel).FullName);
            using (var form = new Form())
            {
                PanelContainer panel = guiManager.CreatePanel("Topology");
                form.Controls.Add(panel);
                form.Show();
                Control sepInformation = Find(panel, "pnlSEPInformatioin");
                sepInformation.Visible = true;

                panel.BuildLayout("Topology");
                RecordingBusinessPresenter.Last.Send("GetDeviceName", "Pump 1");

                Assert.False(sepInformation.Visible);
                Assert.Equal("Pump 1", Find(panel, "txtBoxDeviceName").Text);
            }
        }

        [Fact]
        public void FunctionalPropertiesReachThePanelsShownAndThoseCreatedLater()
        {
            GUIManagerBrick guiManager = LoadGuiManager("Diagnostic.Faults", typeof(TestNotificationPanel).FullName);
            guiManager.SetFunctionalProperty("Diagnostic.Faults", "SHOW_COLUMN", "Code");
            PanelContainer panel = guiManager.CreatePanel("Diagnostic.Faults");

            guiManager.SetFunctionalProperty("Diagnostic.Faults", "HIDE_COLUMN", "Time");
            guiManager.guiManagerPort.DisablePanelsLoading();

            Assert.Equal("Code", panel.GetPropertyValue("SHOW_COLUMN"));
            Assert.Equal("Time", panel.GetPropertyValue("HIDE_COLUMN"));
            Assert.Null(guiManager.CreatePanel("Diagnostic.Faults"));
        }
    }
}
