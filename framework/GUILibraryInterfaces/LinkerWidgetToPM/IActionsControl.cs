namespace GUILibraryInterfaces.LinkerWidgetToPM
{
    /// <summary>A widget whose events start actions (its ActionProperty members, e.g. EVTClick).</summary>
    public interface IActionsControl
    {
    }
}
