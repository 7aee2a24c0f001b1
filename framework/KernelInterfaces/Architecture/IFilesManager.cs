using System.IO;
using System.Xml;

namespace KernelInterfaces.Architecture
{
    /// <summary>
    /// Access to the DTM's data folder, which may be shipped as a plain folder or zipped.
    /// </summary>
    public interface IFilesManager
    {
        /// <summary>The application id of the DTM (its kernel's GetAppId), which names its own folder in the data.</summary>
        string AppId { get; }

        /// <summary>True when the data folder is compressed; schema checks are then skipped.</summary>
        bool DataFolderZipped { get; }

        /// <summary>Absolute path of the folder that holds the "data" folder.</summary>
        string DataFolderAbsolutePath { get; }

        /// <summary>
        /// Copies a data file (absolute, or relative to the data folder) to a private temporary
        /// place. Element 0 is the path to read, element 1 what DeleteIsolatedStorageFile takes;
        /// null when the zipped data folder holds no such file.
        /// </summary>
        string[] ExtractFileToIsoLatedStorage(string path);

        /// <summary>Deletes a copy that ExtractFileToIsoLatedStorage made.</summary>
        void DeleteIsolatedStorageFile(string extractedFile);

        /// <summary>Reader settings that validate against the schema at schemaPath (none if null).</summary>
        XmlReaderSettings BuildXmlReaderSettings(string schemaPath, XmlReaderSettings baseSettings);

        bool IsFileExist(string absolutePath);

        /// <summary>Tells whether a file exists relative to the data folder.</summary>
        bool IsFileExistEx(string relativePath);

        StreamReader BuildStreamReader(string path);
    }
}
