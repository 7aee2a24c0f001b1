using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using ArchitectureLayer.Kernel;
using CommonFmkBusinessLib.TreeViewScreen;
using CommonFmkBusinessLib.TreeViewScreen.Model;
using CommonTools.IO;
using GUIDeviceLibrary.Compare;
using GUIDeviceLibrary.SafetyPopup;
using GUILibraryInterfaces.DataObjects.ExtPSGridGrouplingModel;
using GUILibraryInterfaces.DialogBox;
using GUIManager.Architecture;
using KernelInterfaces.Techno;
using ParametersManager.Architecture;
using RENLAVO.FM.Architecture;
using UIMessagesLibrary.UISpecificMessages;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>The GUI device library (109): the commissioning tree-view screen, the compare result and the safety popup.</summary>
    public class GUIDeviceLibraryTests : IDisposable
    {
        private const string DeviceModel =
            "<Model id='DeviceParameters'><Configuration id='RAM'>" +
            "<Parameter id='ACC'><Attribute id='value' value='10'/><Attribute id='CompareValue' value='12'/><Attribute id='IsDifferentFromValue' type='Boolean' value='true'/></Parameter>" +
            "<Parameter id='DEC'><Attribute id='value' value='5'/><Attribute id='CompareValue' value='5'/><Attribute id='IsDifferentFromValue' type='Boolean' value='false'/></Parameter>" +
            "</Configuration>" +
            "<Group id='AllParameters'><ParameterRef path='CFG#RAM|PRM#ACC'/><ParameterRef path='CFG#RAM|PRM#DEC'/></Group>" +
            "<Group id='Safety.Danger'><Attribute id='PopupTitle' value='Moving parts'/><Attribute id='StatementOfConsequence' value='Injury'/><ParameterRef path='CFG#RAM|PRM#ACC'/></Group>" +
            "<Group id='Safety.Warning'><Attribute id='PopupTitle' value='Speed'/><ParameterRef path='CFG#RAM|PRM#ACC'/><ParameterRef path='CFG#RAM|PRM#DEC'/></Group>" +
            "<Group id='Safety.ParameterMessage'><Group id='M1'><Attribute id='ParameterId' value='ACC'/><Attribute id='StatementOfHazard' value='Fast start'/>" +
            "<Attribute id='StatementOfAvoidance' value=''/></Group></Group></Model>";

        private const string CompareLayout =
            "<Model id='CompareLayout'><Configuration id='Columns'>" +
            "<Parameter id='CurrentValue'><Attribute id='Attribute' value='value'/></Parameter><Parameter id='CompareValue'/></Configuration>" +
            "<Group id='Grid'><ParameterRef path='CFG#Columns|PRM#CurrentValue'/><ParameterRef path='CFG#Columns|PRM#CompareValue'/></Group></Model>";

        private const string Commissioning =
            "<Module id='Drive'><Setting key='Commissioning.Tabs' id='Motor' value='Motor data'/>" +
            "<Setting key='Commissioning.Links' id='Node1' value='MotorPanel' representations='Grid, Sketch'/>" +
            "<Setting key='Commissioning.Filters' id='Level' value='Expert'/></Module>";

        private readonly string folder = Path.Combine(Path.GetTempPath(), "GUIDeviceLibrary" + Guid.NewGuid().ToString("N"));
        private readonly ArchitectureKernel kernel;

        public GUIDeviceLibraryTests()
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "device.xml"), DeviceModel);
            var modules = new XmlDocument();
            modules.LoadXml(
                "<Modules><Module id='DEV#Drive'><Brick id='DeviceModule.CD.ParameterModel' type='ParametersManager.Architecture.ParametersManagerBrick'>" +
                "<BrickDefinition><Model file='" + Path.Combine(folder, "device.xml") + "'/></BrickDefinition></Brick></Module>" +
                "<Module id='GUIModule'><Brick id='GUIModule.CD.GUIManager' type='GUIManager.Architecture.GUIManagerBrick'><Context>" +
                "<Panel id='Commissioning' type='" + typeof(CompareResult).FullName + "' presenter='" + typeof(GUIDeviceLibrary.Commissioning.CommissioningPanelBusinessPresenter).FullName + "'>" +
                "<Configuration>" + Commissioning + "</Configuration></Panel></Context></Brick></Module></Modules>");
            kernel = new ArchitectureKernel("DOM", folder, new FilesManager("GUIDeviceLibraryTests", new object[] { false }));
            kernel.LoadModules(modules);
            kernel.Start();
        }

        public void Dispose()
        {
            kernel.Release();
            Directory.Delete(folder, true);
        }

        private ParametersManagerBrick Device => kernel.ElementsProvider.GetElement<ParametersManagerBrick>("DOM#DEV#Drive#DeviceModule.CD.ParameterModel");

        private UiResponseMessage Send(UiRequestMessage request)
        {
            return kernel.ElementsProvider.GetElements<GUIManagerBrick>()[0].SendMessages(new[] { request })[0];
        }

        private TreeViewScreenPanelConfiguration AskConfiguration()
        {
            var response = (GetInfoRsp)Send(new GetInfoRqst("Commissioning") { InfoId = TreeViewScreenBusinessPresenter.PanelConfigurationInfoId, arguments = new object[] { "Drive" } });
            return (TreeViewScreenPanelConfiguration)response.Value;
        }

        [Fact]
        public void CommissioningScreenLoadsItsSettingsAndLoadsThemAgainAfterAnUnload()
        {
            TreeViewScreenPanelConfiguration settings = AskConfiguration();
            Assert.Equal("Motor data", settings.TabSettings["Motor"]);
            Assert.Equal("MotorPanel", settings.LinksSettings["Node1"]);
            Assert.Equal(new[] { "Grid", "Sketch" }, settings.NodesRepresentationAvailabilities["Node1"]);
            // The load of all modules at start leaves the filters out.
            Assert.Empty(settings.FilterSettings);

            Send(new PerformActionRqst("Commissioning") { ActionId = TreeViewScreenBusinessPresenter.UnloadPanelConfigurationActionId, Arguments = "Drive" });
            Assert.Empty(settings.TabSettings);

            // Asked again, the module is loaded alone, filters included.
            TreeViewScreenPanelConfiguration reloaded = AskConfiguration();
            Assert.Equal("Motor data", reloaded.TabSettings["Motor"]);
            Assert.Equal("Expert", reloaded.FilterSettings["Level"]);
            Assert.Null(((GetInfoRsp)Send(new GetInfoRqst("Commissioning") { InfoId = TreeViewScreenBusinessPresenter.PanelConfigurationInfoId, arguments = new object[] { "Other" } })).Value);
        }

        [Fact]
        public void CompareResultShowsOnlyTheParametersThatDiffer()
        {
            using (var form = new Form())
            using (var compare = new CompareResult())
            {
                form.Controls.Add(compare);
                form.Show();
                compare.SetKernel(kernel);
                compare.SetConfiguration("<Dialog><ParameterManagerPortId value='" + Device.parameterManagerPort.PMId + "'/>" + CompareLayout + "</Dialog>");
                compare.SetUserData("IMPORT_COMPARE");
                compare.SetDataSourcePM(Device.parameterManagerPort, "DeviceParameters");
                compare.SelectDisplayedData("AllParameters");
                compare.SetFilterData(new Dictionary<string, string> { { "IsDifferentFromValue", "True" } });

                DataGridView grid = compare.Controls.Find("grid", true).Single().Controls.OfType<DataGridView>().Single();
                DataGridViewRow shown = grid.Rows.Cast<DataGridViewRow>().Single(row => row.Visible);
                Assert.Equal(new[] { "10", "12" }, new[] { "CurrentValue", "CompareValue" }.Select(column => shown.Cells[column].Value));
                Assert.Equal("Imported project", grid.Columns["CompareValue"].HeaderText);
                Assert.Equal("Project", grid.Columns["CurrentValue"].HeaderText);
            }
        }

        private class SafetyDialog : GenericSafetyDialogBox
        {
            public void Click(bool ok) => OnButtonClicked(ok ? safetyPopupControl.buttonOk : safetyPopupControl.buttonCancel, EventArgs.Empty);
        }

        [Fact]
        public void SafetyPopupShowsTheFirstCategoryOfAParameterAndAnswersTheButton()
        {
            var messages = new SafetyMessages();
            messages.FillSafetyDictionaries(Device.GetModel("DeviceParameters"));
            SafetyMessages.SafetyParameter acceleration = messages.SafetyParameters["ACC"];
            // ACC stays in the danger group, listed before the warning group; an empty avoidance does not overwrite.
            Assert.Equal(SafetyParams.eSafetyType.Danger, acceleration.Category.Type);
            Assert.Equal("Fast start", acceleration.StatementOfHazard);
            Assert.Null(acceleration.StatementOfAvoidance);
            Assert.Equal(SafetyParams.eSafetyType.Warning, messages.SafetyParameters["DEC"].Category.Type);

            using (var dialog = new SafetyDialog())
            {
                dialog.SetUserData(acceleration, SafetyParams.ePopupButtonType.OKCancel);
                Assert.Equal("Moving parts", dialog.SafetyTitle);
                Assert.Equal("Injury", dialog.StatementOfConsequence);
                Assert.Equal("Fast start", dialog.StatementOfHazard);
                dialog.Click(false);
                Assert.Equal(0, dialog.Result[0]);
                dialog.Click(true);
                Assert.Equal(1, dialog.Result[0]);
            }
        }
    }
}
