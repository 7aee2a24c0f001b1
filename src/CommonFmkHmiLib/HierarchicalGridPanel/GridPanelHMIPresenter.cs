using System.Collections.Generic;
using GUILibraryInterfaces.DataObjects.Common;
using GUILibraryInterfaces.DataObjects.HierarchicalGridPanel;
using GUILibraryInterfaces.UIPresenter;
using KernelInterfaces.Techno;
using UIMessagesLibrary.UISpecificMessages;

namespace CommonFmkHmiLib.HierarchicalGridPanel
{
    /// <summary>
    /// The view side of a grid panel. It asks its business presenter for the grid's data
    /// (GetInfo "GetGridPanelData", arguments: client owner id, data source id, rebuild flag;
    /// answer: a Dictionary of NodeInfo to RowsInfo), for the safety confirmation of an edit
    /// (GetInfo "GetSafetyDialogResult", argument: the parameter path; answer: a bool), tells it
    /// which parameter is being edited (SetInfo "EditingAttribute", value: path and flag) and
    /// gives it the edited values (SetInfo "CellValue", value: a CellValueChangedEventArgs).
    /// The business presenter's HMIEventMessages named below update the panel.
    /// </summary>
    public class GridPanelHMIPresenter : HMIPresenter
    {
        public const string GetGridPanelDataInfo = "GetGridPanelData";
        public const string GetSafetyDialogResultInfo = "GetSafetyDialogResult";
        public const string EditingAttributeInfo = "EditingAttribute";
        public const string CellValueInfo = "CellValue";

        /// <summary>Value: CellValueChangedEventArgs of a cell's new value.</summary>
        public const string ValueChangedEvent = "VALUE_CHANGED";
        public const string DisplayedFactoryValueChangedEvent = "DISPLAYED_FACTORY_VALUE_CHANGED";
        public const string DisplayedMinValueChangedEvent = "DISPLAYED_MIN_VALUE_CHANGED";
        public const string DisplayedMaxValueChangedEvent = "DISPLAYED_MAX_VALUE_CHANGED";
        /// <summary>Value: object[] { parameter id, hidden flag }.</summary>
        public const string VisibilityChangedEvent = "Visibility_Changed";
        /// <summary>Value: CellValueChangedEventArgs whose Value is the cell's read-only flag.</summary>
        public const string ReadOnlyChangedEvent = "READ_ONLY_CHANGED";
        /// <summary>Value: object[] { List of parameter ids, read-only flag }.</summary>
        public const string ParametersReadOnlyEvent = "PARAMETERS_READ_ONLY";
        /// <summary>Value: bool, whether the grid takes user input.</summary>
        public const string EditingModeEvent = "EDITING_MODE";
        /// <summary>The source's content changed: the grid is built again.</summary>
        public const string RebuildEvent = "REBUILD";
        /// <summary>Value: object[] { new groups, original groups }.</summary>
        public const string GroupsModifiedEvent = "GROUPS_MODIFIED";
        /// <summary>Value: the updated groups.</summary>
        public const string GroupsUpdatedEvent = "GROUPS_UPDATED";
        /// <summary>Value: the removed groups.</summary>
        public const string GroupsRemovedEvent = "GROUPS_REMOVED";

        private readonly GridPanel gridPanel;

        public GridPanelHMIPresenter(string panelId, GridPanel gridPanel) : base(panelId, gridPanel)
        {
            this.gridPanel = gridPanel;
        }

        /// <summary>The grid's data for the source, asked without waiting: the grid is built when it arrives.</summary>
        public void RequestGridData(string clientOwnerId, string dataSourceId, bool rebuild)
        {
            SendRequestAsync(new UiRequestMessage[] { GridDataRequest(clientOwnerId, dataSourceId, rebuild) });
        }

        /// <summary>The grid's data for the source; null when the business side gives none.</summary>
        public Dictionary<NodeInfo, RowsInfo> GetGridData(string clientOwnerId, string dataSourceId, bool rebuild)
        {
            UiResponseMessage[] responses = SendRequestsSync(new UiRequestMessage[] { GridDataRequest(clientOwnerId, dataSourceId, rebuild) });
            return responses != null && responses.Length > 0 ? (responses[0] as GetInfoRsp)?.Value as Dictionary<NodeInfo, RowsInfo> : null;
        }

        /// <summary>Whether the user confirmed (or needs not confirm) the edit of the parameter.</summary>
        public bool GetSafetyMessageResult(string attributePath)
        {
            UiResponseMessage[] responses = SendRequestsSync(new UiRequestMessage[]
            {
                new GetInfoRqst(panelId) { InfoId = GetSafetyDialogResultInfo, arguments = new object[] { attributePath } }
            });
            return responses != null && responses.Length > 0 && (responses[0] as GetInfoRsp)?.Value is bool confirmed && confirmed;
        }

        /// <summary>Tells the business side that the parameter's edit starts (locking it) or ends.</summary>
        public void SetEditingAttribute(string attributePath, bool editing)
        {
            SetInfo(EditingAttributeInfo, new object[] { attributePath, editing });
        }

        /// <summary>Gives the business side a value the user entered; true when it took it.</summary>
        public bool SetCellValue(CellValueChangedEventArgs cellValue)
        {
            return SetInfo(CellValueInfo, cellValue);
        }

        protected override void NotifyAsyncRequestFinish(UiResponseMessage[] responseMessages)
        {
            if (responseMessages != null && responseMessages.Length > 0 &&
                responseMessages[0] is GetInfoRsp response && response.Value is Dictionary<NodeInfo, RowsInfo> data)
                gridPanel.Grid.BuildGrid(data);
        }

        public override void SetMessagesFromExternal(UiEventMessage[] eventMessages)
        {
            base.SetMessagesFromExternal(eventMessages);
            if (eventMessages == null)
                return;
            foreach (UiEventMessage eventMessage in eventMessages)
            {
                if (!(eventMessage is HMIEventMessage message))
                    continue;
                switch (message.HmiEvent)
                {
                    case ValueChangedEvent:
                        gridPanel.SetCellValue((CellValueChangedEventArgs)message.Value);
                        break;
                    case DisplayedFactoryValueChangedEvent:
                    case DisplayedMinValueChangedEvent:
                    case DisplayedMaxValueChangedEvent:
                        gridPanel.SetDefaultAndRangeCells((CellValueChangedEventArgs)message.Value);
                        break;
                    case VisibilityChangedEvent:
                        gridPanel.SetParameterRowVisibility((object[])message.Value);
                        break;
                    case ReadOnlyChangedEvent:
                        gridPanel.SetCellReadOnlyState((CellValueChangedEventArgs)message.Value);
                        break;
                    case ParametersReadOnlyEvent:
                        var readOnly = (object[])message.Value;
                        gridPanel.SetParameterReadOnly((List<string>)readOnly[0], (bool)readOnly[1]);
                        break;
                    case EditingModeEvent:
                        gridPanel.EnableDisableGrid((bool)message.Value);
                        break;
                    case RebuildEvent:
                        gridPanel.Build();
                        break;
                    case GroupsModifiedEvent:
                        var modified = (object[])message.Value;
                        gridPanel.Rebuild((Dictionary<NodeInfo, RowsInfo>)modified[0], (Dictionary<NodeInfo, RowsInfo>)modified[1]);
                        break;
                    case GroupsUpdatedEvent:
                        gridPanel.RebuildOnGroupUpdate((Dictionary<NodeInfo, RowsInfo>)message.Value);
                        break;
                    case GroupsRemovedEvent:
                        gridPanel.UpdateOnGroupRemoval((Dictionary<NodeInfo, RowsInfo>)message.Value);
                        break;
                }
            }
        }

        private GetInfoRqst GridDataRequest(string clientOwnerId, string dataSourceId, bool rebuild)
        {
            return new GetInfoRqst(panelId) { InfoId = GetGridPanelDataInfo, arguments = new object[] { clientOwnerId, dataSourceId, rebuild } };
        }
    }
}
