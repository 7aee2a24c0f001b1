using System.Data;
using GUILibraryInterfaces.DataObjects.FlatGridModel;
using GUILibraryInterfaces.UIPresenter;
using KernelInterfaces.Techno;
using UIMessagesLibrary.UISpecificMessages;

namespace CommonFmkHmiLib.FlatGridPanel
{
    /// <summary>
    /// The view side of a flat grid panel: asks its business presenter for the grid's settings,
    /// and shows the rows of the business presenter's "Reload" events (value: a DataTable).
    /// </summary>
    public class FlatGridPanelHMIPresenter : HMIPresenter
    {
        public const string ReloadEvent = "Reload";

        private readonly FlatGridPanel flatGridPanel;

        public FlatGridPanelHMIPresenter(string panelId, FlatGridPanel flatGridPanel) : base(panelId, flatGridPanel)
        {
            this.flatGridPanel = flatGridPanel;
        }

        /// <summary>The grid's settings and rows; null when the business side gives none.</summary>
        public FlatGridSetting GetGridSettings()
        {
            UiResponseMessage[] responses = SendRequestsSync(new UiRequestMessage[] { new GetFlatGridSettingsRequest(panelId) });
            return responses != null && responses.Length > 0 ? (responses[0] as GetFlatGridSettingsResponse)?.FlatGridSettings : null;
        }

        public override void SetMessagesFromExternal(UiEventMessage[] eventMessages)
        {
            base.SetMessagesFromExternal(eventMessages);
            if (eventMessages == null)
                return;
            foreach (UiEventMessage eventMessage in eventMessages)
            {
                if (eventMessage is HMIEventMessage message && message.HmiEvent == ReloadEvent && message.Value is DataTable rows)
                    flatGridPanel.SetGridData(rows);
            }
        }

        protected override void NotifyAsyncRequestFinish(UiResponseMessage[] responseMessages)
        {
        }
    }
}
