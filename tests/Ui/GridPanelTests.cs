using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using ArchitectureLayer.Kernel;
using CommonFmkHmiLib.HierarchicalGridPanel;
using GUILibraryInterfaces.DataObjects.Common;
using GUILibraryInterfaces.DataObjects.ExtPSGridGrouplingModel;
using GUILibraryInterfaces.DataObjects.HierarchicalGridPanel;
using GUILibraryInterfaces.DirectLink;
using GUILibraryInterfaces.UIPresenter;
using GUIManager.Architecture;
using KernelInterfaces.Techno;
using UIMessagesLibrary.UISpecificMessages;
using Xunit;

namespace Dtm.Tests.Ui
{
    /// <summary>The business side of a parameter grid: one group of two parameters; ACC needs a safety confirmation the user refuses.</summary>
    public class ParameterGridBusinessPresenter : FunctionalBusinessPresenter
    {
        public static ParameterGridBusinessPresenter Last;
        public readonly List<object> Editing = new List<object>();

        public override bool InitializePresenter(string id)
        {
            Last = this;
            return base.InitializePresenter(id);
        }

        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            switch (request)
            {
                case GetInfoRqst get when get.InfoId == GridPanelHMIPresenter.GetGridPanelDataInfo && (string)get.arguments[1] == "Settings":
                    var rows = new RowsInfo { Row("Drive/ACC", "ACC", "3.0"), Row("Drive/DEC", "DEC", "4.0") };
                    return new GetInfoRsp(panelId) { InfoId = get.InfoId, Value = new Dictionary<NodeInfo, RowsInfo> { { new NodeInfo("Ramps", "Ramps"), rows } } };
                case GetInfoRqst get when get.InfoId == GridPanelHMIPresenter.GetSafetyDialogResultInfo:
                    return new GetInfoRsp(panelId) { InfoId = get.InfoId, Value = (string)get.arguments[0] != "Drive/ACC" };
                case SetInfoRqst set when set.InfoId == GridPanelHMIPresenter.EditingAttributeInfo:
                    Editing.AddRange((object[])set.Value);
                    return new SetInfoRsp(panelId) { InfoId = set.InfoId, Success = true };
                default:
                    return base.TreatCurrentRequest(request);
            }
        }

        public void Send(string hmiEvent, object value) => NotifyHMIEventOccured(new HMIEventMessage(panelId, hmiEvent, value));

        private static RowInfo Row(string path, string code, string value) => new RowInfo
        {
            ParameterPath = path,
            CellElements = { new CellElementInfo { ColumnId = "Code", DisplayedValue = code, ReadOnly = true }, new CellElementInfo { ColumnId = "CurrentValue", DisplayedValue = value, EditModeValue = value } }
        };
    }

    [Collection("Test collection for Dtm.Tests.Ui.UiLibrariesTests")]
    public class GridPanelTests
    {
        private static GridPanel ShowGrid(Form form)
        {
            var kernel = new ArchitectureKernel("DOM", ".", null);
            var modules = new XmlDocument();
            modules.LoadXml("<Modules><Module id='GUIModule'><Brick id='GUIModule.CD.GUIManager' type='GUIManager.Architecture.GUIManagerBrick'>" +
                            "<Context><Panel id='ParameterGrid' type='" + typeof(GridPanel).FullName + "' presenter='" + typeof(ParameterGridBusinessPresenter).FullName + "'/></Context>" +
                            "</Brick></Module></Modules>");
            kernel.LoadModules(modules);
            var guiManager = kernel.ElementsProvider.GetElement<GUIManagerBrick>("DOM#" + GUIManagerHasToBeRemove.GUIManagerName + "#GUIModule.CD.GUIManager");
            var panel = (GridPanel)guiManager.CreatePanel("ParameterGrid");
            form.Controls.Add(panel);
            form.Show();
            panel.BuildLayout("ParameterGrid");
            guiManager.GetBusinessPresenter("ParameterGrid").NotificationLinkedDataHasChanged("DATA_SOURCE_DATASET", new LinkSetting { ClientOwnerId = "Drive", DataSourceId = "Settings" });
            var clock = Stopwatch.StartNew();
            while (Cells(panel).Count == 0 && clock.ElapsedMilliseconds < 5000)
                Application.DoEvents();
            return panel;
        }

        private static DataGridView Grid(GridPanel panel) => panel.Grid.Controls.OfType<DataGridView>().Single();

        /// <summary>The shown cells, by "row code.column".</summary>
        private static Dictionary<string, DataGridViewCell> Cells(GridPanel panel)
        {
            DataGridView grid = Grid(panel);
            return grid.Rows.Cast<DataGridViewRow>().Where(row => row.Tag is RowInfo && grid.Columns.Contains("Code"))
                .SelectMany(row => row.Cells.Cast<DataGridViewCell>().Select(cell => new { key = row.Cells["Code"].Value + "." + grid.Columns[cell.ColumnIndex].Name, cell }))
                .ToDictionary(entry => entry.key, entry => entry.cell);
        }

        [Fact]
        public void GridShowsTheDataSourceItsPresenterGivesAndFollowsItsValueChanges()
        {
            using (var form = new Form())
            {
                GridPanel panel = ShowGrid(form);

                Assert.Equal("3.0", Cells(panel)["ACC.CurrentValue"].Value);
                Assert.Equal("4.0", Cells(panel)["DEC.CurrentValue"].Value);
                Assert.True(Cells(panel)["ACC.Code"].ReadOnly);

                ParameterGridBusinessPresenter.Last.Send(GridPanelHMIPresenter.ValueChangedEvent, new CellValueChangedEventArgs("Drive/DEC", "CurrentValue", "6", "6.0", true));
                ParameterGridBusinessPresenter.Last.Send(GridPanelHMIPresenter.VisibilityChangedEvent, new object[] { "Drive/ACC", true });

                Assert.Equal("6.0", Cells(panel)["DEC.CurrentValue"].Value);
                Assert.False(Cells(panel)["ACC.CurrentValue"].OwningRow.Visible);
            }
        }

        [Fact]
        public void EditStartsOnlyWhenTheSafetyConfirmationIsGivenAndLocksTheParameter()
        {
            using (var form = new Form())
            {
                GridPanel panel = ShowGrid(form);
                DataGridView grid = Grid(panel);

                grid.CurrentCell = Cells(panel)["ACC.CurrentValue"];
                Assert.False(grid.BeginEdit(true));
                Assert.Empty(ParameterGridBusinessPresenter.Last.Editing);

                grid.CurrentCell = Cells(panel)["DEC.CurrentValue"];
                Assert.True(grid.BeginEdit(true));
                Assert.Equal(new object[] { "Drive/DEC", true }, ParameterGridBusinessPresenter.Last.Editing);
            }
        }
    }
}
