namespace DD.EDDL.Enums
{
    /// <summary>
    /// What a device description's dialog ended with, as the first item of the dialog's result
    /// (the value a dialog box gives for OK).
    /// </summary>
    public enum DdlMenuItemBehaviour
    {
        DIALOG_BEHAVIOR_OK = 1
    }
}
