using GUILibraryInterfaces.BaseClassContainer;

namespace GUILibraryInterfaces.FunctionalPanel
{
    /// <summary>A panel shown inside the device's main view (not in a dialog box).</summary>
    public class FunctionalPanel : PanelContainer
    {
    }
}
