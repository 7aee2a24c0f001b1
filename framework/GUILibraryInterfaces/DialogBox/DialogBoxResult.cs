namespace GUILibraryInterfaces.DialogBox
{
    /// <summary>The answer a dialog box puts in the first item of its Result.</summary>
    public enum DialogBoxResult
    {
        None,
        OK,
        Cancel,
        Yes,
        No,
        Help,
        SetValueAndClose,
        ValidateDialog,
        // The other names the dialogs and their callers give the same answers.
        Ok = OK,
        OkButton = OK,
        CancelButton = Cancel,
        Msgb1_Ok = OK,
        OkAction = OK,
        CancelAction = Cancel,
        yes = Yes
    }
}
