using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using System.Xml;
using ArchitectureLayer.Kernel;
using AtsOptimumDtmKernelPanels.TopologyPanel;
using AtsOptimumDtmModel.TopologyDataModel;
using CommonTools.IO;
using GUILibraryInterfaces.BaseClassContainer;
using GUIManager.Architecture;
using ParametersManager.Architecture;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>The AtsOptimum topology panel (097) served by its business presenter (069) through the GUI manager.</summary>
    [Collection("TopologyFiles")]
    public class AtsOptimumDtmKernelPresentersTests : IDisposable
    {
        private const string TopologyModel =
            "<Model id='Topology'><Configuration id='System_Temp'><Configuration id='Drive_Temp'><Parameter id='Drive_Identification'>" +
            "<Attribute id='Drive_Reference' value='ATS480D17'/><Attribute id='Drive_Displayed Reference' value=''/>" +
            "<Attribute id='Drive_Firmware Version' value='1.1'/><Attribute id='Drive_Nominal Current' value='17'/>" +
            "</Parameter></Configuration></Configuration>" +
            "<Configuration id='OB1_Temp'><Parameter id='OB1_Identification'><Attribute id='OB1_Name' value='None'/></Parameter></Configuration></Model>";

        private const string EnvironmentModel =
            "<Model id='Environment'>" +
            "<Configuration id='States'><Configuration id='ApplicativeStates'>" +
            "<Attribute id='TopologyCreated' type='Boolean' value='true'/><Attribute id='IsPS3Fdt' type='Boolean' value='false'/>" +
            "<Attribute id='CurrentCommProtocol' value=''/></Configuration></Configuration>" +
            "<Configuration id='ApplicativeStates'><Parameter id='Topology_OK_Button_State'><Attribute id='value' type='Boolean' value='true'/></Parameter>" +
            "<Attribute id='ControlParameters' value=''/></Configuration>" +
            "<Configuration id='ProjectInformation'><Attribute id='DeviceName' value='Fan 2'/></Configuration></Model>";

        private readonly string folder = Path.Combine(Path.GetTempPath(), "AtsOptimumTopology" + Guid.NewGuid().ToString("N"));
        private readonly string firmwareFile = Path.Combine(Path.GetDirectoryName(typeof(FilesManager).Assembly.Location), "data", "TopologyFiles", "ReferenceFilterConfiguration");
        private ArchitectureKernel kernel;

        private GUIManagerBrick Load()
        {
            var group = new FirmwareReferenceInfo { ListOfFirmwareVersions = new List<string> { "1.1", "1.2" } };
            group.ListOfReferences.Add(new ReferenceInfo { Reference = "ATS480D22", MaxCurrent = "22" });
            group.ListOfReferences.Add(new ReferenceInfo { Reference = "ATS480D17", MaxCurrent = "17" });
            group.ListOfReferences.Add(new ReferenceInfo { Reference = "ATS480C11", MaxCurrent = "110" });
            group.OptionBoardsInfo.Add(new ListOfOptionBoards { SupportedFirmware = "Any", ListOfSupportedOptionBoards = new List<string> { "None", "PROFINET" } });
            var collection = new FirmwareReferenceInfoCollection();
            collection.FirmwareReferenceInfoCollObj.Add(group);
            Directory.CreateDirectory(Path.GetDirectoryName(firmwareFile));
            using (Stream stream = File.Create(firmwareFile))
            {
                new BinaryFormatter().Serialize(stream, collection);
            }
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "topology.xml"), TopologyModel);
            File.WriteAllText(Path.Combine(folder, "environment.xml"), EnvironmentModel);
            var modules = new XmlDocument();
            modules.LoadXml(
                "<Modules><Module id='SystemDeviceModule'>" +
                "<Brick id='SystemDeviceModule.CD.ParameterModel' type='ParametersManager.Architecture.ParametersManagerBrick'><BrickDefinition><Model file='" + Path.Combine(folder, "topology.xml") + "'/></BrickDefinition></Brick>" +
                "<Brick id='SystemDeviceModule.CD.ExtraData.ParameterModel' type='ParametersManager.Architecture.ParametersManagerBrick'><BrickDefinition><Model file='" + Path.Combine(folder, "environment.xml") + "'/></BrickDefinition></Brick>" +
                "<Brick id='SystemDeviceModule.DD.SystemDevice' type='RENLAVO.SysDev.Architecture.SystemDeviceBrick'>" +
                "<ConsumedPort id='ParametersManager' provider='SystemDeviceModule#SystemDeviceModule.CD.ParameterModel'/>" +
                "<ConsumedPort id='ExtraDataParametersManager' provider='SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel' port='ParametersManager'/></Brick>" +
                "</Module><Module id='GUIModule'><Brick id='GUIModule.CD.GUIManager' type='GUIManager.Architecture.GUIManagerBrick'><Context>" +
                "<Panel id='Topology' type='" + typeof(AtsOptimumTopology).FullName + "' presenter='AtsOptimumDtmKernelPresenters.TopologyPanel.AtsOptimumTopologyBusinessPresenter'/>" +
                "</Context></Brick></Module></Modules>");
            kernel = new ArchitectureKernel("AtsOptimum", folder, new FilesManager("AtsOptimumTopologyTests", new object[] { false }));
            kernel.LoadModules(modules);
            kernel.Start();
            return kernel.ElementsProvider.GetElement<GUIManagerBrick>("AtsOptimum#" + GUIManagerHasToBeRemove.GUIManagerName + "#GUIModule.CD.GUIManager");
        }

        private string TempIdentification(string attribute)
        {
            return kernel.ElementsProvider.GetElement<ParametersManagerBrick>("AtsOptimum#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel")
                .parameterManagerPort.GetAttribute("MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#" + attribute).AsString();
        }

        private static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true).Single();

        [Fact]
        public void ReferenceChosenInTheExistingTopologyGivesItsCurrentAndIsWrittenToTheTopology()
        {
            GUIManagerBrick guiManager = Load();
            using (var form = new Form())
            {
                PanelContainer panel = guiManager.CreatePanel("Topology");
                form.Controls.Add(panel);
                form.Show();
                panel.BuildLayout("Topology");
                ListBox references = Find<ListBox>(panel, "referenceListBox");

                // The presenter replayed the drive of the existing topology: a search lists the references it starts, in order.
                Find<TextBox>(panel, "txtBox_Search").Text = "ats480d";
                Assert.Equal(new[] { "ATS480D17", "ATS480D22" }, references.Items.Cast<string>());

                references.SelectedItem = "ATS480D22";
                Assert.Equal("22", Find<ComboBox>(panel, "comboBoxmaxCurrent").SelectedItem);
                ((AtsOptimumTopologyHmiPresenter)panel.GetHMIPresenter("Topology")).UpdateValueToModel();

                Assert.Equal("ATS480D22", TempIdentification("Drive_Reference"));
                Assert.Equal("22", TempIdentification("Drive_Nominal Current"));
            }
        }

        public void Dispose()
        {
            kernel?.Release();
            File.Delete(firmwareFile);
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
