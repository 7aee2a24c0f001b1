using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using System.Xml;
using ArchitectureLayer.Kernel;
using AtsBasicDtmKernelPanels.TopologyPanel;
using AtsBasicDtmModel.TopologyDataModel;
using CommonTools.IO;
using GUILibraryInterfaces.BaseClassContainer;
using GUIManager.Architecture;
using ParametersManager.Architecture;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>The AtsBasic topology panel (132) served by its business presenter (133) through the GUI manager.</summary>
    [Collection("TopologyFiles")]
    public class AtsBasicDtmKernelPresentersTests : IDisposable
    {
        private const string TopologyModel =
            "<Model id='Topology'>" +
            "<Configuration id='System_Current'><Configuration id='Drive_Current'><Parameter id='Drive_Identification'>" +
            "<Attribute id='Drive_Reference' value='ATS430D17'/><Attribute id='Drive_Internal Card 1 Info.Version' value='1.4'/></Parameter></Configuration></Configuration>" +
            "<Configuration id='System_Temp'><Configuration id='Drive_Temp'><Parameter id='Drive_Identification'>" +
            "<Attribute id='Drive_Reference' value='PREVIOUS_REFERENCE'/><Attribute id='Drive_Displayed Reference' value=''/>" +
            "<Attribute id='Drive_Firmware Version' value='PREVIOUS_FIRMWARE'/><Attribute id='Drive_Nominal Current' value=''/>" +
            "</Parameter></Configuration></Configuration></Model>";

        private const string EnvironmentModel =
            "<Model id='Environment'>" +
            "<Configuration id='States'><Configuration id='ApplicativeStates'>" +
            "<Attribute id='TopologyCreated' type='Boolean' value='TOPOLOGY_CREATED'/><Attribute id='IsPS3Fdt' type='Boolean' value='true'/>" +
            "<Attribute id='CurrentCommProtocol' value=''/></Configuration></Configuration>" +
            "<Configuration id='ApplicativeStates'><Parameter id='Topology_OK_Button_State'><Attribute id='value' type='Boolean' value='true'/></Parameter>" +
            "<Attribute id='ControlParameters' value=''/></Configuration>" +
            "<Configuration id='ProjectInformation'><Attribute id='DeviceName' value='Pump 1'/></Configuration></Model>";

        private readonly string folder = Path.Combine(Path.GetTempPath(), "AtsBasicTopology" + Guid.NewGuid().ToString("N"));
        private readonly string firmwareFile = Path.Combine(Path.GetDirectoryName(typeof(FilesManager).Assembly.Location), "data", "TopologyFiles", "ReferenceFilterConfiguration");
        private ArchitectureKernel kernel;

        public AtsBasicDtmKernelPresentersTests()
        {
            // The product's compatibility file: one firmware group and its references.
            var group = new FirmwareReferenceInfo { ListOfFirmwareVersions = new List<string> { "1.1", "1.2" } };
            group.ListOfReferences.Add(new ReferenceInfo { Reference = "ATS430D17", MaxCurrent = "17" });
            group.ListOfReferences.Add(new ReferenceInfo { Reference = "ATS430D22", MaxCurrent = "22" });
            group.ListOfReferences.Add(new ReferenceInfo { Reference = "ATS430C11", MaxCurrent = "110" });
            var collection = new FirmwareReferenceInfoCollection();
            collection.FirmwareReferenceInfoCollObj.Add(group);
            Directory.CreateDirectory(Path.GetDirectoryName(firmwareFile));
            using (Stream stream = File.Create(firmwareFile))
            {
                new BinaryFormatter().Serialize(stream, collection);
            }
        }

        /// <summary>Loads the GUI manager with the topology panel and the system module whose models the presenter reads.</summary>
        private GUIManagerBrick Load(string previousReference, bool topologyCreated)
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "topology.xml"), TopologyModel.Replace("PREVIOUS_REFERENCE", previousReference).Replace("PREVIOUS_FIRMWARE", topologyCreated ? "1.1" : string.Empty));
            File.WriteAllText(Path.Combine(folder, "environment.xml"), EnvironmentModel.Replace("TOPOLOGY_CREATED", topologyCreated ? "true" : "false"));
            var modules = new XmlDocument();
            modules.LoadXml(
                "<Modules><Module id='SystemDeviceModule'>" +
                "<Brick id='SystemDeviceModule.CD.ParameterModel' type='ParametersManager.Architecture.ParametersManagerBrick'><BrickDefinition><Model file='" + Path.Combine(folder, "topology.xml") + "'/></BrickDefinition></Brick>" +
                "<Brick id='SystemDeviceModule.CD.ExtraData.ParameterModel' type='ParametersManager.Architecture.ParametersManagerBrick'><BrickDefinition><Model file='" + Path.Combine(folder, "environment.xml") + "'/></BrickDefinition></Brick>" +
                "<Brick id='SystemDeviceModule.DD.SystemDevice' type='RENLAVO.SysDev.Architecture.SystemDeviceBrick'>" +
                "<ConsumedPort id='ParametersManager' provider='SystemDeviceModule#SystemDeviceModule.CD.ParameterModel'/>" +
                "<ConsumedPort id='ExtraDataParametersManager' provider='SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel' port='ParametersManager'/></Brick>" +
                "</Module><Module id='GUIModule'><Brick id='GUIModule.CD.GUIManager' type='GUIManager.Architecture.GUIManagerBrick'><Context>" +
                "<Panel id='Topology' type='" + typeof(AtsBasicTopologyPanel).FullName + "' presenter='AtsBasicDtmKernelPresenters.TopologyPanel.AtsBasicTopologyBusinessPresenter'/>" +
                "</Context></Brick></Module></Modules>");
            kernel = new ArchitectureKernel("AtsBasic", folder, new FilesManager("AtsBasicTopologyTests", new object[] { false }));
            kernel.LoadModules(modules);
            kernel.Start();
            return kernel.ElementsProvider.GetElement<GUIManagerBrick>("AtsBasic#" + GUIManagerHasToBeRemove.GUIManagerName + "#GUIModule.CD.GUIManager");
        }

        private string TempIdentification(string attribute)
        {
            return kernel.ElementsProvider.GetElement<ParametersManagerBrick>("AtsBasic#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel")
                .parameterManagerPort.GetAttribute("MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#" + attribute).AsString();
        }

        private static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true).Single();

        [Fact]
        public void ReferenceChosenOnThePanelIsFilteredByTheRulesAndWrittenToTheTopology()
        {
            GUIManagerBrick guiManager = Load(string.Empty, false);
            using (var form = new Form())
            {
                PanelContainer panel = guiManager.CreatePanel("Topology");
                form.Controls.Add(panel);
                form.Show();
                panel.BuildLayout("Topology");
                ListBox references = Find<ListBox>(panel, "referenceListBox");
                Find<Button>(panel, "btnReset").PerformClick();

                // The reset lists the firmware versions, one of them chosen, and the references they support.
                ComboBox firmware = Find<ComboBox>(panel, "comboBoxfwVersion");
                Assert.Equal(new[] { "1.1", "1.2" }, firmware.Items.Cast<string>().OrderBy(version => version));
                string chosenFirmware = (string)firmware.SelectedItem;
                // A second reset chooses the same version again.
                Find<Button>(panel, "btnReset").PerformClick();
                Assert.Equal(chosenFirmware, (string)firmware.SelectedItem);
                Assert.Equal(new[] { "ATS430D17", "ATS430D22", "ATS430C11" }, references.Items.Cast<string>());
                Assert.False(Find<Panel>(panel, "pnlSEPInformatioin").Visible);

                // A search keeps the references it starts; one chosen gives its maximum current.
                Find<TextBox>(panel, "txtBox_Search").Text = "ats430d";
                Assert.Equal(new[] { "ATS430D17", "ATS430D22" }, references.Items.Cast<string>());
                references.SelectedItem = "ATS430D22";
                Assert.Equal("22", Find<ComboBox>(panel, "comboBoxmaxCurrent").SelectedItem);

                ((AtsBasicTopologyHMIPresenter)panel.GetHMIPresenter("Topology")).UpdateValueToModel();

                Assert.Equal("ATS430D22", TempIdentification("Drive_Reference"));
                Assert.Equal("ATS430D22", TempIdentification("Drive_Displayed Reference"));
                Assert.Equal(chosenFirmware, TempIdentification("Drive_Firmware Version"));
                Assert.Equal("22", TempIdentification("Drive_Nominal Current"));
                Assert.Equal("1.4", CurrentCardVersion());
            }
        }

        [Fact]
        public void NewReferenceInAnExistingTopologyClearsTheCardInformationOfTheOldDrive()
        {
            GUIManagerBrick guiManager = Load("ATS430D17", true);
            using (var form = new Form())
            {
                PanelContainer panel = guiManager.CreatePanel("Topology");
                form.Controls.Add(panel);
                form.Show();
                panel.BuildLayout("Topology");

                // A search that names one reference chooses it.
                Find<TextBox>(panel, "txtBox_Search").Text = "ATS430D22";
                Assert.Equal("ATS430D22", Find<ListBox>(panel, "referenceListBox").SelectedItem);
                ((AtsBasicTopologyHMIPresenter)panel.GetHMIPresenter("Topology")).UpdateValueToModel();

                Assert.Equal("ATS430D22", TempIdentification("Drive_Reference"));
                Assert.Equal(string.Empty, CurrentCardVersion());
            }
        }

        private string CurrentCardVersion()
        {
            return kernel.ElementsProvider.GetElement<ParametersManagerBrick>("AtsBasic#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel")
                .parameterManagerPort.GetAttribute("MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_Internal Card 1 Info.Version").AsString();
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
