using System.Windows.Forms;
using GUILibraryInterfaces.DialogBox;
using GUILibraryInterfaces.HMIControlForm;
using KernelInterfaces.Techno;

namespace GUILibraryInterfaces.PopUpManager
{
    /// <summary>
    /// Shows a dialog box panel modally: connects its presenter to the messaging, hands it the
    /// user data, builds its layout, and after it closes destroys the layout, unloads it and
    /// returns its Result.
    /// </summary>
    public static class DialogBoxDisplayer
    {
        public static object[] Display(PSDialogBoxGeneric dialogBox, string panelId, IAKUIMessaging uiMessaging,
            bool showBorder, IWin32Window owner, params object[] userData)
        {
            dialogBox.Connect(panelId, uiMessaging);
            dialogBox.SetUserData(userData);
            using (var form = new DialogBoxForm(dialogBox, showBorder))
            {
                dialogBox.BuildLayout(panelId);
                try
                {
                    form.ShowDialog(owner);
                }
                finally
                {
                    dialogBox.DestroyLayout();
                    dialogBox.Unload();
                    form.Controls.Remove(dialogBox);
                }
            }
            return dialogBox.Result;
        }
    }
}
