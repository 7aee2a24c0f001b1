namespace GUILibraryInterfaces.DialogBox
{
    /// <summary>The answer a dialog box puts in the first item of its Result.</summary>
    public enum DialogBoxResult
    {
        None,
        OK,
        Ok,
        Cancel,
        Yes,
        No,
        Help,
        OkButton,
        CancelButton,
        SetValueAndClose,
        ValidateDialog,
        Msgb1_Ok = OK,
        OkAction = OK,
        CancelAction = Cancel,
        yes = Yes
    }
}
