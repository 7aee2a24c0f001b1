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
        // A safety popup answers 1 for OK and 0 for Cancel, as its callers read it.
        OkAction = OK,
        CancelAction = None,
        yes = Yes
    }
}
