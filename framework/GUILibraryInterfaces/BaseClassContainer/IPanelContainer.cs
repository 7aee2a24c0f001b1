namespace GUILibraryInterfaces.BaseClassContainer
{
    /// <summary>A panel as the services that hold one see it; every PanelContainer is one.</summary>
    public interface IPanelContainer
    {
    }
}
