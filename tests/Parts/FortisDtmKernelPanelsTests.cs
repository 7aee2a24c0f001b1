using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using ArchitectureLayer.Kernel;
using CommonTools.IO;
using FortisDtmKernelPanels.TopologyPanel;
using GUILibraryInterfaces.BaseClassContainer;
using GUIManager.Architecture;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>The Fortis topology panel (114) laid out with its HMI presenter and business presenter (115) through the GUI manager.</summary>
    [Collection("TopologyFiles")]
    public class FortisDtmKernelPanelsTests
    {
        /// <summary>Whether the device name can still be edited on the panel laid out for a kernel with or without control parameters.</summary>
        private static bool DeviceNameEditable(bool controlParametersExist)
        {
            string folder = Path.Combine(Path.GetTempPath(), "fortis-topology-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "topology.xml"), "<Model id='Topology'/>");
            File.WriteAllText(Path.Combine(folder, "environment.xml"), "<Model id='Environment'><Configuration id='ApplicativeStates'>" +
                "<Parameter id='Topology_OK_Button_State'><Attribute id='value' type='Boolean' value='true'/></Parameter></Configuration></Model>");
            var kernel = new ArchitectureKernel("FORTIS", folder, new FilesManager("FortisDtmKernelPanelsTests", new object[] { false }));
            try
            {
                var modules = new XmlDocument();
                modules.LoadXml(
                    "<Modules><Module id='SystemDeviceModule'>" + Model("SystemDeviceModule.CD.ParameterModel", folder, "topology.xml") +
                    Model("SystemDeviceModule.CD.ExtraData.ParameterModel", folder, "environment.xml") +
                    "<Brick id='SystemDeviceModule.DD.SystemDevice' type='RENLAVO.SysDev.Architecture.SystemDeviceBrick'>" +
                    "<ConsumedPort id='ParametersManager' provider='SystemDeviceModule#SystemDeviceModule.CD.ParameterModel'/>" +
                    "<ConsumedPort id='ExtraDataParametersManager' provider='SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel' port='ParametersManager'/></Brick>" +
                    "</Module><Module id='GUIModule'><Brick id='GUIModule.CD.GUIManager' type='GUIManager.Architecture.GUIManagerBrick'><Context>" +
                    "<Panel id='Topology' type='" + typeof(FortisTopology).FullName + "' presenter='FortisDtmKernelPresenters.TopologyPanel.FortisTopologyBusinessPresenter'/>" +
                    "</Context></Brick></Module></Modules>");
                kernel.LoadModules(modules);
                kernel.Start();
                kernel.IsControlInterfacePlus = controlParametersExist;
                var guiManager = kernel.ElementsProvider.GetElement<GUIManagerBrick>("FORTIS#" + GUIManagerHasToBeRemove.GUIManagerName + "#GUIModule.CD.GUIManager");
                using (var form = new Form())
                {
                    PanelContainer panel = guiManager.CreatePanel("Topology");
                    form.Controls.Add(panel);
                    form.Show();
                    panel.BuildLayout("Topology");
                    return panel.Controls.Find("txtBoxDeviceName", true).Single().Enabled;
                }
            }
            finally
            {
                kernel.Release();
                Directory.Delete(folder, true);
            }
        }

        private static string Model(string id, string folder, string file) =>
            "<Brick id='" + id + "' type='ParametersManager.Architecture.ParametersManagerBrick'><BrickDefinition><Model file='" + Path.Combine(folder, file) + "'/></BrickDefinition></Brick>";

        /// <summary>Once the frame's control parameters exist, the presenter says so and the panel no longer lets the device name be edited.</summary>
        [Fact]
        public void DeviceNameIsLockedOnceControlParametersExist()
        {
            Assert.False(DeviceNameEditable(true));
            Assert.True(DeviceNameEditable(false));
        }
    }
}
