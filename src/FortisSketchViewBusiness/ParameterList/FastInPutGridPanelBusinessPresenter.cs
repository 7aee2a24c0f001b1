/*
 * Fills an IO scan flat grid as a DataTable and reloads the view when the profile changes.
 * LoadGridData builds the table from the grid's column settings, and UpdateGridOnProfileChange
 * refills its rows and sends a "Reload" HMI event with the table. The only request answered here
 * is GetFlatGridSettingsRequest.
 */
using System.Collections.Generic;
using GUILibraryInterfaces.DataObjects.FlatGridModel;
using GUILibraryInterfaces.Interfaces;
using KernelInterfaces.Techno;
using UIMessagesLibrary.UISpecificMessages;
using System.Data;
using CommonDtmShared.Ethernet;
using System.Linq;

namespace FortisSketchViewBusiness.ParameterList
{
    public class FastInPutGridPanelBusinessPresenter : IOScanFlatGridBusinessPresenterBase
    {
        private DataTable _gridDataTable;

        public override bool InitializePresenter(string pnlId)
        {
            bool state = true;
            this.panelId = pnlId;
            // panelId is set before the base initialization, and the base result decides the
            // returned value.
            return state && base.InitializePresenter(pnlId);
        }

        /// <inheritdoc />
        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            UiResponseMessage ret = null;
            if (request != null)
            {
                // Every other request type gets a null response.
                if (request is GetFlatGridSettingsRequest)
                {
                    ret = GetListGridSettings();
                }
            }
            return ret;
        }

        public override DataTable LoadGridData()
        {
            _gridDataTable = CreateGridDataStructure(gridSettings.ColumnsSettings as List<ColumnSetting>);

            return _gridDataTable;
        }

        public override void UpdateGridOnProfileChange(Dictionary<string, RowData> tableRowData)
        {
            // Requires LoadGridData to have run first, so that _gridDataTable exists.
            _gridDataTable.Rows.Clear();

            int increment = 0;
            // need to find how many row have data so that remaining can be made as not used
            int max = 0;
            // Rows are shown sorted by key, whatever order the caller's dictionary had.
            tableRowData = tableRowData.OrderBy(d => d.Key).ToDictionary(d => d.Key, d => d.Value);

            // max ends as the index of the last key with data, or 0 when none has data.
            for (int i=0;i< tableRowData.Count;i++)
            {
                if (tableRowData.ElementAt(i).Value!=null)
                {
                    max = i;
                }
            }

            // increment equals the number of rows already added, so a key without data counts as
            // "Not used" only when it lies before the last key with data. For keys A, B, C with
            // data, none, data, max is 2: A is row 1, B becomes a "Not used" row 2 because 1 < 2,
            // and C is row 3. Trailing empty keys get blank rows. The six values are added by
            // position, so the table needs six columns in this order.
            foreach (var row in tableRowData)
            {
                if(row.Value!=null)
                    _gridDataTable.Rows.Add(increment = increment + 1, row.Value.Code, row.Value.LongLabel, row.Value.Address, row.Key,row.Value.Length);
                
                else if (increment < max)
                {
                    _gridDataTable.Rows.Add(increment = increment + 1, "-", "Not used", "0000", row.Key,"0");
                }
                else
                    _gridDataTable.Rows.Add(increment = increment + 1, "", "", "", row.Key,"0");

            }
            this.NotifyHMIEventOccured(new HMIEventMessage(this.panelId, "Reload", this._gridDataTable),
                                       false);
        }

        
        /// <summary>
        /// Only default text box columns are created, each named by its label and typed as string.
        /// Null settings give a null table.
        /// </summary>
        private DataTable CreateGridDataStructure(List<ColumnSetting> columnsSettings)
        {
            DataTable currentTable = null;
            
            if (columnsSettings != null)
            {
                currentTable = new DataTable("List");
                columnsSettings.ForEach(
                    (cs) => {
                        if (cs.ColumnDisplayType == ColumnDisplayType.defaultTextBoxCell)
                            currentTable.Columns.Add(new DataColumn(
                                                         cs.Label, 
                                                         typeof(string)));

                    }
                    );
            }

            return currentTable;
        }


    }
}
