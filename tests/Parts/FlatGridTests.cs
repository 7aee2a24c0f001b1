using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using ArchitectureLayer.Kernel;
using ATS48PlusDrivePanels.Diagnostic;
using CommonFmkBusinessLib.FlatGrid;
using CommonFmkHmiLib.FlatGridPanel;
using GUILibraryInterfaces.DataObjects.FlatGridModel;
using GUILibraryInterfaces.UIPresenter;
using GUIManager.Architecture;
using KernelInterfaces.Techno;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using UIMessagesLibrary.UISpecificMessages;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>A flat grid's business side as a product writes it: columns from its configuration model, one row per column label.</summary>
    public class AlarmGridBusinessPresenter : FlatGridBusinessPresenter
    {
        private FlatGridSetting settings;

        public override void LoadConfiguration(IModel model)
        {
            var columns = model.GetConfiguration("Columns").GetParameters()
                .Select(p => new ColumnSetting { Label = p.GetAttributeValue("Label"), ColIndex = int.Parse(p.GetAttributeValue("ColIndex")) }).ToList();
            var rows = new DataTable();
            columns.ForEach(c => rows.Columns.Add(c.Label));
            rows.Rows.Add(columns.Select(c => (object)("r1" + c.Label)).ToArray());
            settings = new FlatGridSetting { ColumnsSettings = columns, GridData = rows };
        }

        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            return request is GetFlatGridSettingsRequest ? new GetFlatGridSettingsResponse(panelId) { FlatGridSettings = settings } : null;
        }

        public void Reload(DataTable rows)
        {
            NotifyHMIEventOccured(new HMIEventMessage(panelId, FlatGridPanelHMIPresenter.ReloadEvent, rows));
        }
    }

    /// <summary>The warning groups screen's business side in the tests: the active groups.</summary>
    public class AlarmGroupsBusinessPresenter : BusinessPresenter
    {
        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            return new GetInfoRsp(panelId) { Value = new Dictionary<string, bool> { { "NoGroup", false }, { "Group1", true }, { "Group2", false }, { "Group3", false }, { "Group4", false }, { "Group5", false } } };
        }
    }

    /// <summary>The ATS48Plus warning groups screen (004) embedding the flat grid (017, 074) through the GUI manager.</summary>
    [Collection("Test collection for Dtm.Tests.Ui.UiLibrariesTests")]
    public class FlatGridTests
    {
        private static GUIManagerBrick Load(ArchitectureKernel kernel, string gridConfiguration)
        {
            var modules = new XmlDocument();
            modules.LoadXml("<Modules><Module id='GUIModule'><Brick id='PM' type='ParametersManager.Architecture.ParametersManagerBrick'/>" +
                            "<Brick id='GUIModule.CD.GUIManager' type='GUIManager.Architecture.GUIManagerBrick'><Context>" +
                            "<Panel id='DiagnosticAlarmsGroupPanel' type='" + typeof(WarningGroupsPanel).FullName + "' presenter='" + typeof(AlarmGroupsBusinessPresenter).FullName + "'/>" +
                            "<Panel id='AlarmPanel' type='" + typeof(FlatGridPanel).FullName + "' presenter='" + typeof(AlarmGridBusinessPresenter).FullName + "'>" +
                            "<Configuration>" + gridConfiguration + "</Configuration></Panel></Context></Brick></Module></Modules>");
            kernel.LoadModules(modules);
            return kernel.ElementsProvider.GetElement<GUIManagerBrick>("DOM#" + GUIManagerHasToBeRemove.GUIManagerName + "#GUIModule.CD.GUIManager");
        }

        [Fact]
        public void WarningGroupsScreen_ShowsTheGridOfItsConfiguration_AndItsReloads()
        {
            var kernel = new ArchitectureKernel("DOM", ".", null);
            GUIManagerBrick guiManager = Load(kernel, "<Grid><ParameterManagerPortId value='DOM#GUIModule#PM'/><Model id='AlarmGrid'><Configuration id='Columns'>" +
                "<Parameter id='C1'><Attribute id='Label' value='Code'/><Attribute id='ColIndex' value='1'/></Parameter>" +
                "<Parameter id='C2'><Attribute id='Label' value='Label'/><Attribute id='ColIndex' value='0'/></Parameter></Configuration></Model></Grid>");
            using (var form = new Form())
            {
                var panel = (WarningGroupsPanel)guiManager.CreatePanel("DiagnosticAlarmsGroupPanel");
                form.Controls.Add(panel);
                form.Show();
                panel.BuildLayout("Alarms");
                DataGridView grid = panel.Controls.Find("flatGrid", true).Cast<DataGridView>().Single();

                Assert.Equal(new[] { "Label", "Code" }, grid.Columns.Cast<DataGridViewColumn>().Select(c => c.Name));
                Assert.Equal("r1Code", grid.Rows[0].Cells["Code"].Value);
                Assert.True(grid.Rows[0].Selected);

                var rows = new DataTable();
                rows.Columns.Add("Code");
                rows.Columns.Add("Label");
                rows.Rows.Add("OHF", "Overheating");
                rows.Rows.Add("ULF", "Underload");
                ((AlarmGridBusinessPresenter)guiManager.GetBusinessPresenter("AlarmPanel")).Reload(rows);
                Assert.Equal(new object[] { "OHF", "ULF" }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Code"].Value));
            }
            kernel.Release();
        }

        [Fact]
        public void AGridWhoseConfigurationNamesNoLoadedManager_HasNoBusinessSide()
        {
            var kernel = new ArchitectureKernel("DOM", ".", null);
            GUIManagerBrick guiManager = Load(kernel, "<Grid><ParameterManagerPortId value='DOM#GUIModule#Other'/><Model id='AlarmGrid'/></Grid>");
            Assert.Null(guiManager.GetBusinessPresenter("AlarmPanel"));
            kernel.Release();
        }
    }
}
