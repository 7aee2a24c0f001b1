namespace GUILibraryInterfaces.Common.PropertyModel
{
    /// <summary>The id of the panel a ReferencedPanelContainer shows.</summary>
    public class ReferencedPanelId
    {
        public string identifierPanel { get; set; }
    }
}
