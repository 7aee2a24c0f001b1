namespace GUILibraryInterfaces.BaseClassContainer
{
    /// <summary>Creates the panels the host knows, by panel id (the GUI manager does).</summary>
    public interface IPanelProvider
    {
        /// <summary>The panel, connected to its business side; null for an unknown id.</summary>
        PanelContainer CreatePanel(string panelId);
    }
}
