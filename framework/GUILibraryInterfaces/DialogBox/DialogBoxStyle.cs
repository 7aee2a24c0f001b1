namespace GUILibraryInterfaces.DialogBox
{
    /// <summary>The buttons a standard dialog box's command bar shows.</summary>
    public enum DialogBoxStyle
    {
        OkCancel,
        Ok,
        OK = Ok,
        DBS_BUTTON_OK = Ok, // The Fortis services' name (159).
        YesNo // OK and Cancel, read Yes and No.
    }
}
