using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ArchitectureLayer.Architecture;
using GUILibraryInterfaces.DataObjects.ExtPSGridGrouplingModel;
using GUILibraryInterfaces.DataObjects.HierarchicalGridPanel;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

namespace ExtGUILibrary.Controls.Syncfusion.ExtPSGridGrouping
{
    /// <summary>
    /// The grid of a dialog that reads its rows straight from a parameter model (the compare
    /// result): one read-only row per parameter of the displayed group of the data model, one
    /// column per parameter of the configuration model. A column's id is the configuration
    /// parameter's id; its cells show the data parameter's attribute that the configuration
    /// parameter's "Attribute" attribute names (the column id itself when it names none), and its
    /// header is the "Header" attribute when there is one. A filtered column that is not among
    /// these is added hidden.
    /// </summary>
    public class ExtPSGridGrouping : CommonFmkHmiLib.Controls.ExtPSGridGrouping.ExtPSGridGrouping
    {
        private readonly List<KeyValuePair<string, string>> columns = new List<KeyValuePair<string, string>>();
        private IKernel kernel;
        private IModel dataModel;
        private string displayedDataSet;

        public void SetKernel(IKernel kernel)
        {
            this.kernel = kernel;
        }

        /// <summary>Takes the columns from the configuration model.</summary>
        public void SetConfigurationPM(IParametersManagerPort port, string modelId)
        {
            columns.Clear();
            IModel configurationModel = port?.GetModel(modelId);
            foreach (IGroup group in configurationModel?.GetGroups() ?? new List<IGroup>())
            {
                foreach (IParameter column in group.GetParameters())
                {
                    columns.Add(new KeyValuePair<string, string>(column.Id, column.GetAttribute("Attribute")?.AsString() ?? column.Id));
                    string header = column.GetAttribute("Header")?.AsString();
                    if (header != null)
                        SetColumnHeader(column.Id, header);
                }
            }
            Rebuild();
        }

        /// <summary>The model the rows come from.</summary>
        public void SetDataSourcePM(IParametersManagerPort port, string modelId)
        {
            dataModel = port?.GetModel(modelId);
            Rebuild();
        }

        /// <summary>The group of the data model whose parameters are the rows.</summary>
        public void SelectDisplayedData(string dataSetId)
        {
            displayedDataSet = dataSetId;
            Rebuild();
        }

        /// <summary>Shows only the rows whose cell of each filtered column shows the filter's value.</summary>
        public new void SetColumnFilters(Dictionary<string, string> filters)
        {
            bool added = false;
            foreach (string columnId in (filters ?? new Dictionary<string, string>()).Keys)
            {
                if (columns.All(column => column.Key != columnId))
                {
                    columns.Add(new KeyValuePair<string, string>(columnId, columnId));
                    HideColumn(columnId);
                    added = true;
                }
            }
            if (added)
                Rebuild();
            base.SetColumnFilters(filters);
        }

        public void ResizeAllColumns()
        {
            foreach (DataGridView grid in Controls.OfType<DataGridView>())
                grid.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
        }

        private void Rebuild()
        {
            IGroup group = displayedDataSet == null ? null : dataModel?.GetGroup(displayedDataSet);
            if (group == null)
                return;
            var rows = new RowsInfo();
            foreach (IParameter parameter in group.GetParameters())
            {
                rows.Add(new RowInfo
                {
                    ParameterPath = parameter.Id,
                    CellElements = columns.Select(column => new CellElementInfo
                    {
                        ColumnId = column.Key,
                        DisplayedValue = parameter.GetAttribute(column.Value)?.AsString(),
                        ReadOnly = true
                    }).ToList()
                });
            }
            BuildGrid(new Dictionary<NodeInfo, RowsInfo> { { new NodeInfo(group.Id, string.Empty), rows } });
        }
    }
}
