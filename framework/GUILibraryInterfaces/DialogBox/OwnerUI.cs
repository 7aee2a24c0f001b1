namespace GUILibraryInterfaces.DialogBox
{
    /// <summary>
    /// Identifies the window whose buttons a functions model defines.
    /// </summary>
    public class OwnerUI
    {
        public OwnerUI(string windowId)
        {
            WindowId = windowId;
        }

        public string WindowId { get; }
    }
}
