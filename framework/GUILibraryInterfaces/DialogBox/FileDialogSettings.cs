namespace GUILibraryInterfaces.DialogBox
{
    /// <summary>
    /// What a file dialog box shows (its id, e.g. "OpenFileDialog" or "SaveFileDialog", folder,
    /// file name, filter, single or multiple selection) and, once closed, the file chosen.
    /// </summary>
    public class FileDialogSettings
    {
        public FileDialogSettings(string fileDialogId, string initialDirectory, string fileName, string filter, bool multiSelect)
        {
            FileDialogId = fileDialogId;
            InitialDirectory = initialDirectory;
            FileName = fileName;
            Filter = filter;
            MultiSelect = multiSelect;
        }

        public string FileDialogId { get; }

        public string InitialDirectory { get; set; }

        public string FileName { get; set; }

        public string Filter { get; set; }

        public bool MultiSelect { get; set; }

        /// <summary>The file the user chose; null until the dialog closes with one.</summary>
        public string SelectedFile { get; set; }

        /// <summary>The zero-based index of the filter the user chose.</summary>
        public int FilterIndex { get; set; }

        /// <summary>The folder of the file the user chose; null until then.</summary>
        public string SelectedFolder => SelectedFile == null ? null : System.IO.Path.GetDirectoryName(SelectedFile);
    }
}
