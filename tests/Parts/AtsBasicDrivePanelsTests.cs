using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ArchitectureLayer.Kernel;
using AtsBasicDrivePanelPresenters.Display;
using AtsBasicDrivePanels.Display;
using AtsBasicDrivePanels.PortsAndServices;
using AtsBasicDtm.Kernel;
using CommonDtmControls.PortsAndService;
using Dtm.Tests.Kernel;
using GUIDeviceLibrary.SketchView;
using GUIManager.Architecture;
using GUIManager.Common;
using RENLAVO.SysDev.Architecture;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>
    /// The AtsBasic drive panels (128) in the AtsBasic kernel the example frame starts, its drive
    /// loaded: the monitoring grid on its presenter (127), and the ports sketch.
    /// </summary>
    [Collection("TechnoLayer.config.xml")]
    public class AtsBasicDrivePanelsTests
    {
        private readonly GUIManagerBrick guiManager;

        public AtsBasicDrivePanelsTests()
        {
            ArchitectureKernel kernel = FrameStartTests.KernelOf(FrameStartTests.StartedKernel(new AtsBasicDtmKernel()));
            kernel.ElementsProvider.GetElement<SystemDeviceBrick>("AtsBasic#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice").ApplyTopology(true);
            guiManager = kernel.ElementsProvider.GetElement<GUIManagerBrick>("AtsBasic#GUIModule#GUIModule.CD.GUIManager");
        }

        [Fact]
        public void MonitoringGrid_ShowsTheParametersOfTheGroupTheUserSelects()
        {
            guiManager.RegisterPanel(new PanelData("MonitoringParamGrid", typeof(MonitoringParameterGridUC), typeof(MonitoringGridBusinessPresenter), null));
            using (var panel = (MonitoringParameterGridUC)guiManager.CreatePanel("MonitoringParamGrid"))
            {
                panel.SetPropertyValue("DATA_SOURCE_DATASET", "DISP_Monitoring");

                Assert.Equal(new[] { "STT", "R1", "R2", "DO1", "DO2" }, panel.DataSource.Rows.Cast<DataRow>().Select(row => (string)row["Code"]));
                // An empty selection is kept by the panel but asks the presenter nothing.
                panel.SetPropertyValue("DATA_SOURCE_DATASET", string.Empty);
                Assert.Equal(5, panel.DataSource.Rows.Count);
            }
        }

        [Fact]
        public void PortsSketch_ShowsAPortActiveWhenItsChannelModelIdIsReportedActive()
        {
            guiManager.RegisterPanel(new PanelData("PortsSketch", typeof(AtsBasicDevicePortsDtmBaseSketchView), typeof(SketchViewBaseBusinessPresenter), null));
            using (var panel = (AtsBasicDevicePortsDtmBaseSketchView)guiManager.CreatePanel("PortsSketch"))
            {
                panel.UpdatePropertyValue("NET", true);

                PortStatusControl[] ports = Ports(panel).ToArray();
                Assert.Equal(new[] { "OS", "NET" }, ports.Select(port => port.PortModelId));
                Assert.Equal(new[] { false, true }, ports.Select(port => port.IsPortActive));
            }
        }

        private static System.Collections.Generic.IEnumerable<PortStatusControl> Ports(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                if (child is PortStatusControl port)
                    yield return port;
                foreach (PortStatusControl inner in Ports(child))
                    yield return inner;
            }
        }
    }
}
