namespace GUILibraryInterfaces.UIPresenter
{
    /// <summary>The business presenter of a dialog box panel.</summary>
    public class PSDialogBoxGenericPresenter : BusinessPresenter
    {
    }
}
