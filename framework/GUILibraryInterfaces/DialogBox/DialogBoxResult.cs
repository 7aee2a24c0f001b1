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
        // A safety popup answers 1 for OK and 0 for Cancel, as its callers read it.
        OkAction = OK,
        CancelAction = None,
        yes = Yes
    }
}
