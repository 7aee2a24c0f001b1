using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ArchitectureLayer.Kernel;
using DeviceView;
using GUILibraryInterfaces.BaseClassContainer;
using GUIManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using RENLAVO.FM.Architecture;
using TechnologicalKernel.DtmCore;
using TechnologicalKernel.Functions;
using Xunit;
using static Dtm.Tests.Kernel.FrameStartTests;

namespace Dtm.Tests.Kernel
{
    /// <summary>The device view, the DTM's main screen, as the frame opens it: its tabs, its command panel and the tab services.</summary>
    [Collection("TechnoLayer.config.xml")]
    public class DeviceViewTests
    {
        internal static ReferencedPanelContainer Area(PanelContainer view, string panelId) =>
            view.Controls.OfType<ReferencedPanelContainer>().Single(c => c.PSReferencedPanelId.identifierPanel == panelId);

        internal static TabControl Tabs(PanelContainer view) =>
            Assert.IsType<TabsPanel>(Area(view, DeviceViewPanel.TabsPanelId).Controls.Cast<Control>().Single()).Controls.OfType<TabControl>().Single();

        private static string[] TabIds(TabControl tabs) => tabs.TabPages.Cast<TabPage>().Select(p => p.Name).ToArray();

        [Theory]
        [InlineData(typeof(ATS48PlusDtm.Kernel.ATS48PlusDtmKernel), new[] { "TopologyTabPage", "ParametersListTabPage", "MonitoringTabPage", "DiagnosticTabPage" })]
        [InlineData(typeof(AtsBasicDtm.Kernel.AtsBasicDtmKernel), new[] { "TopologyTabPage", "ParametersListTabPage", "MonitoringTabPage" })]
        public void DeviceViewFunction_ShowsTheTabsWithTheTopologyFirstAndFollowsTheCommandPanelFunction(Type kernelType, string[] tabIds)
        {
            global::Frame.Frame frame = new global::Frame.Frame();
            DtmWrapper kernel = Started(frame, kernelType);
            using (Form form = new Form())
            using (HMIActiveX control = EditTopologyTests.ShownDeviceView(frame, kernel, form))
            {
                DeviceViewPanel view = Assert.IsType<DeviceViewPanel>(control.Screen);
                TabControl tabs = Tabs(view);
                Assert.Equal(tabIds, TabIds(tabs));
                // The selected page shows its registered panel, laid out.
                PanelContainer topology = Assert.IsAssignableFrom<PanelContainer>(tabs.SelectedTab.Controls[0].Controls.Cast<Control>().Single());
                Assert.Equal("DeviceView.TabsPanel.TopologyPanel", topology.LayoutContext);
                Assert.Equal("TopologyTabPage", Environment(kernel, "ATB#ActiveTab").AsString());
                Assert.True(Environment(kernel, "ATB#DtmGuiVisible").AsBoolean());

                ReferencedPanelContainer commandPanel = Area(view, DeviceViewPanel.CommandPanelId);
                IFunctionsProvider functions = KernelOf(kernel).ElementsProvider.GetElements<FunctionsManagerBrick>().Single().functionsProvider;
                Assert.False(commandPanel.Visible);
                functions.ChangeFunctionState("SystemFunctions", "CommandPanelDisplay", "Status.checked", "True");
                Assert.True(commandPanel.Visible);
                functions.HideFunctions("CommandPanelDisplay");
                Assert.False(commandPanel.Visible);
            }
        }

        /// <summary>
        /// The window of the frame's start, on the Topology tab: Edit topology and Export topology stand side by side
        /// in their box, apart from each other and from the box's title, each on top where a user clicks it.
        /// </summary>
        [Fact]
        public void FramesStart_TopologyTab_ShowsEditAndExportTopologySideBySideUnderTheBoxTitle()
        {
            foreach (Type kernelType in new[] { typeof(ATS48PlusDtm.Kernel.ATS48PlusDtmKernel), typeof(AtsBasicDtm.Kernel.AtsBasicDtmKernel) })
            {
                string[] names = { "editTopologyButton", "psButtonExportToplogy", "lblTopologyCharacteristics", "grayBorderPanel2" };
                Rectangle[] shown = null;
                Control[] clicked = null;
                EditTopologyTests.RunTheFrame<DeviceViewPanel>(new[] { kernelType.Name, "--seconds", "0" }, view =>
                {
                    TabPage tab = Tabs(view.Screen).TabPages["TopologyTabPage"];
                    Control[] controls = null;
                    if (!CommandPanelZonesTests.Eventually(() => tab.Controls.Find(names[0], true).Length == 1 && (controls = names.Select(name => tab.Controls.Find(name, true).Single()).ToArray())[0].Visible))
                        return;
                    shown = controls.Select(c => c.Visible ? c.RectangleToScreen(c.ClientRectangle) : Rectangle.Empty).Concat(new[] { tab.RectangleToScreen(tab.ClientRectangle) }).ToArray();
                    // What a click at each button's middle reaches: the deepest control there.
                    clicked = controls.Take(2).Select(c =>
                    {
                        Point middle = c.RectangleToScreen(c.ClientRectangle).Location + new Size(c.Width / 2, c.Height / 2);
                        Control at = tab, next;
                        while ((next = at.GetChildAtPoint(at.PointToClient(middle))) != null)
                            at = next;
                        return at;
                    }).ToArray();
                });
                Assert.NotNull(shown);
                Rectangle edit = shown[0], export = shown[1], title = shown[2], box = shown[3], page = shown[4];
                Assert.False(edit.IsEmpty || export.IsEmpty || title.IsEmpty, kernelType.Name);
                Assert.Equal(edit.Top, export.Top);
                Assert.True(edit.Right <= export.Left, kernelType.Name + ": " + edit + " " + export);
                Assert.False(edit.IntersectsWith(title) || export.IntersectsWith(title), kernelType.Name + ": " + title);
                Assert.True(box.Contains(edit) && box.Contains(export) && page.Contains(box), kernelType.Name + ": " + box + " " + page);
                Assert.Equal(names.Take(2), clicked.Select(c => c.Name));
            }
        }

        /// <summary>
        /// The frame started with --load of the bag its Edit topology saved, Topology tab: Export topology, the file dialog
        /// cancelled, writes nothing; answered with a file name, writes the drive's reference there and shows its result;
        /// each time the button is enabled again.
        /// </summary>
        [Theory]
        [InlineData(typeof(ATS48PlusDtm.Kernel.ATS48PlusDtmKernel))]
        [InlineData(typeof(AtsBasicDtm.Kernel.AtsBasicDtmKernel))]
        public void FramesLoad_ExportTopology_CancelWritesNothing_SaveWritesTheDrivesReferenceAndShowsTheResult_ButtonEnabledAgain(Type kernelType)
        {
            string bag = System.IO.Path.GetTempFileName(), file = System.IO.Path.ChangeExtension(bag, ".xls");
            string reference = EditTopologyTests.SavedByTheFrame(kernelType, bag);
            var messages = new System.Collections.Generic.List<string>();
            var enabledAgain = new System.Collections.Generic.List<bool>();
            EditTopologyTests.RunTheFrame<DeviceViewPanel>(new[] { kernelType.Name, "--seconds", "0", "--load", bag }, view =>
            {
                Control export = Tabs(view.Screen).TabPages["TopologyTabPage"].Controls.Find("psButtonExportToplogy", true).Single();
                Assert.True(CommandPanelZonesTests.Eventually(() => export.Visible && export.Enabled));
                foreach (string answer in new[] { null, file })
                {
                    using (var user = new ConfigurationPackageTests.User(answer))
                    {
                        ((Button)export).PerformClick();
                        Assert.False(export.Enabled);
                        enabledAgain.Add(CommandPanelZonesTests.Eventually(() => export.Enabled));
                        messages.AddRange(user.Messages);
                    }
                    Assert.Equal(answer != null, System.IO.File.Exists(file));
                }
            });
            System.IO.File.Delete(bag);
            using (var engine = new Syncfusion.XlsIO.ExcelEngine())
                Assert.Equal(reference, engine.Excel.Workbooks.Open(file).Worksheets[0].Range[4, 2].Text);
            System.IO.File.Delete(file);
            Assert.Equal(new[] { true, true }, enabledAgain);
            Assert.Equal(new[] { "Export topology" }, messages);
        }

        private static IAttribute Environment(DtmWrapper kernel, string attribute) => EnvironmentAttribute(kernel, "CFG#States|CFG#ApplicativeStates|" + attribute);

        [Fact]
        public void TabServices_HideShowEnableAndActivateTheTabsOfTheShownViewAndOfViewsOpenedLater()
        {
            global::Frame.Frame frame = new global::Frame.Frame();
            DtmWrapper kernel = new ATS48PlusDtm.Kernel.ATS48PlusDtmKernel();
            Assert.NotNull(frame.StartDtm(kernel));
            ArchitectureKernel architecture = KernelOf(kernel);
            using (HMIActiveX control = frame.OpenFunction(kernel, "Device view"))
            {
                TabControl tabs = Tabs(control.Screen);
                architecture.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.ChangeVisibilityOfTab", "DEV#Drive", "MonitoringTabPage", false);
                architecture.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.ChangeVisibilityOfTab", "DEV#Drive", "ParametersListTabPage", false);
                Assert.Equal(new[] { "TopologyTabPage", "DiagnosticTabPage" }, TabIds(tabs));
                // A tab shown again takes its place; a tab of another device is not this one.
                architecture.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.ChangeVisibilityOfTab", new object[] { "DEV#Drive", "MonitoringTabPage", true });
                architecture.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.ChangeVisibilityOfTab", "System", "ParametersListTabPage", true);
                Assert.Equal(new[] { "TopologyTabPage", "MonitoringTabPage", "DiagnosticTabPage" }, TabIds(tabs));

                architecture.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", new object[] { "System", "TopologyTabPage", false });
                Assert.False(tabs.TabPages["TopologyTabPage"].Enabled);
                // A hidden tab cannot be activated.
                architecture.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.ActivateTab", "DEV#Drive", "ParametersListTabPage");
                Assert.Equal("TopologyTabPage", tabs.SelectedTab.Name);
                architecture.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.ActivateTab", "DEV#Drive", "MonitoringTabPage");
                Assert.Equal("MonitoringTabPage", tabs.SelectedTab.Name);
                Assert.Equal("MonitoringTabPage", Environment(kernel, "ATB#ActiveTab").AsString());
            }
            using (PanelContainer later = architecture.ElementsProvider.GetElements<GUIManagerBrick>().Single().CreatePanel(DeviceViewPanel.TabsPanelId))
            {
                TabControl tabs = later.Controls.OfType<TabControl>().Single();
                Assert.Equal(new[] { "TopologyTabPage", "MonitoringTabPage", "DiagnosticTabPage" }, TabIds(tabs));
                Assert.False(tabs.TabPages["TopologyTabPage"].Enabled);
                Assert.Equal("MonitoringTabPage", tabs.SelectedTab.Name);
            }
        }
    }
}
