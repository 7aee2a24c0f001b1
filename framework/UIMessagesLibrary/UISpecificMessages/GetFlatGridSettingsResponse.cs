using System;
using GUILibraryInterfaces.DataObjects.FlatGridModel;
using UIMessagesLibrary.UIGenericMessage;

namespace UIMessagesLibrary.UISpecificMessages
{
    /// <summary>The answer to a GetFlatGridSettingsRequest; no FlatGridSettings when the grid has none loaded.</summary>
    [Serializable]
    public class GetFlatGridSettingsResponse : PanelResponse
    {
        public GetFlatGridSettingsResponse(string panelId) : base(panelId)
        {
        }

        public FlatGridSetting FlatGridSettings { get; set; }
    }
}
