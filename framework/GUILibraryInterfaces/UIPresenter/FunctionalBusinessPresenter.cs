namespace GUILibraryInterfaces.UIPresenter
{
    /// <summary>The business presenter of a functional panel (a panel of the device's main view).</summary>
    public class FunctionalBusinessPresenter : BusinessPresenter
    {
    }
}
