using System;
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
