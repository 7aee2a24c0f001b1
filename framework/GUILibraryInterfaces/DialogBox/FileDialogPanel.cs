using System;
using System.Windows.Forms;

namespace GUILibraryInterfaces.DialogBox
{
    /// <summary>
    /// The file dialog box of the panel keys OpenFileDialog and SaveFileDialog: once shown, it
    /// shows the platform's open or save file dialog from the FileDialogSettings it is given (the
    /// first user data) and closes with {OK, settings} with SelectedFile set, or {Cancel}. A filter
    /// given as a bare extension (".cfg") is made into a filter of that extension.
    /// </summary>
    public class FileDialogPanel : PSDialogBoxGeneric
    {
        private FileDialogSettings settings;

        public FileDialogPanel()
        {
            Name = "FileDialogPanel";
            Width = 1;
            Height = 1;
        }

        public override void SetUserData(params object[] userData)
        {
            base.SetUserData(userData);
            settings = userData != null && userData.Length > 0 ? userData[0] as FileDialogSettings : null;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (settings != null)
                BeginInvoke(new Action(ShowFileDialog));
        }

        private void ShowFileDialog()
        {
            bool open = settings.FileDialogId != "SaveFileDialog";
            using (FileDialog dialog = open ? new OpenFileDialog { Multiselect = settings.MultiSelect } : new SaveFileDialog())
            {
                dialog.InitialDirectory = settings.InitialDirectory;
                dialog.FileName = settings.FileName;
                dialog.Filter = FilterOf(settings.Filter);
                Result = new object[] { DialogBoxResult.Cancel };
                if (dialog.ShowDialog(FindForm()) == DialogResult.OK)
                {
                    settings.SelectedFile = dialog.FileName;
                    settings.FilterIndex = dialog.FilterIndex - 1;
                    Result = new object[] { DialogBoxResult.OK, settings };
                }
            }
            CloseDialogBox();
        }

        private static string FilterOf(string filter)
        {
            if (string.IsNullOrEmpty(filter) || filter.Contains("|"))
                return filter;
            string pattern = "*" + (filter.StartsWith(".", StringComparison.Ordinal) ? filter : "." + filter);
            return pattern + "|" + pattern;
        }
    }
}
