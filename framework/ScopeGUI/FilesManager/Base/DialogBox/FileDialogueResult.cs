// Under ScopeGUI: a namespace FilesManager at the top would hide the type CommonTools.IO.FilesManager from the technological kernel.
namespace ScopeGUI.FilesManager.Base.DialogBox
{
    /// <summary>The first element a file dialog box answers: whether the user confirmed a file (open or save).</summary>
    public enum FileDialogueResult
    {
        Cancel = 0,
        Save = 1
    }
}
