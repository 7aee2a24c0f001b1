namespace GUILibraryInterfaces.Common
{
    /// <summary>What a widget event starts.</summary>
    public enum ActionType
    {
        None,
        SYNC,
        synchronous
    }
}
