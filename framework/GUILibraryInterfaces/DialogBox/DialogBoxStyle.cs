namespace GUILibraryInterfaces.DialogBox
{
    /// <summary>The buttons a standard dialog box's command bar shows.</summary>
    public enum DialogBoxStyle
    {
        OkCancel,
        Ok,
        OK = Ok,
        YesNo // OK and Cancel, read Yes and No.
    }
}
