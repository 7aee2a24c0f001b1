namespace GUILibraryInterfaces.Common
{
    /// <summary>The action a widget event (a click...) starts: its kind and the synchronous service it runs.</summary>
    public class ActionProperty
    {
        public ActionType ActionType { get; set; }

        public string SynchronousServiceId { get; set; } = string.Empty;
    }
}
