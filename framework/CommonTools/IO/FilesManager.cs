using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml;
using KernelInterfaces.Architecture;

namespace CommonTools.IO
{
    /// <summary>
    /// The DTM's files: the binaries' folder and the data folder beside it, shipped either as a
    /// plain "data" folder or inside the DTM's archive (data.zip). Files read from the archive are
    /// extracted to a private temporary folder first.
    /// </summary>
    /// <remarks>
    /// The archive list the DTM gives reads: [0] true when the data folder is in the archive,
    /// [1] the archive's file name, [2] true when [4] carries the permission to load, [3] the
    /// name of the DTM's private folder.
    /// </remarks>
    public class FilesManager : IFilesManager
    {
        private const string DATA_FOLDER = "data";
        private readonly string archivePath;
        private readonly string isolatedFolder;

        public FilesManager(string appId, object[] archiveList)
        {
            this.AppId = appId;
            this.BinFolderAbsolutePath = Path.GetDirectoryName(typeof(FilesManager).Assembly.Location);
            this.DataFolderAbsolutePath = this.BinFolderAbsolutePath;
            this.DataFolderZipped = archiveList != null && archiveList.Length > 0 && archiveList[0] is bool && (bool)archiveList[0];
            string archiveName = archiveList != null && archiveList.Length > 1 ? archiveList[1] as string : null;
            this.archivePath = string.IsNullOrEmpty(archiveName) ? null : Path.Combine(this.BinFolderAbsolutePath, archiveName);
            string privateFolder = archiveList != null && archiveList.Length > 3 ? archiveList[3] as string : null;
            this.isolatedFolder = Path.Combine(Path.GetTempPath(), string.IsNullOrEmpty(privateFolder) ? appId : privateFolder);
        }

        public string BinFolderAbsolutePath { get; private set; }

        public string AppId { get; private set; }

        public string DataFolderAbsolutePath { get; private set; }

        public bool DataFolderZipped { get; private set; }

        /// <summary>Base64 of the GZip of a UTF-8 text, back to the text.</summary>
        public static string Decompress(string zippedText)
        {
            using (MemoryStream input = new MemoryStream(Convert.FromBase64String(zippedText)))
            using (GZipStream zip = new GZipStream(input, CompressionMode.Decompress))
            using (StreamReader reader = new StreamReader(zip, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        public string[] ExtractFileToIsoLatedStorage(string path)
        {
            if (!this.DataFolderZipped)
            {
                return new string[] { this.ToAbsolutePath(path), null };
            }
            string entryName = this.ToEntryName(path);
            string target = Path.Combine(this.isolatedFolder, Guid.NewGuid().ToString("N"), Path.GetFileName(entryName));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            using (ZipArchive archive = ZipFile.OpenRead(this.archivePath))
            {
                ZipArchiveEntry entry = FindEntry(archive, entryName);
                if (entry == null)
                {
                    return null;
                }
                entry.ExtractToFile(target, true);
            }
            return new string[] { target, target };
        }

        public void DeleteIsolatedStorageFile(string extractedFile)
        {
            if (!string.IsNullOrEmpty(extractedFile) && extractedFile.StartsWith(this.isolatedFolder, StringComparison.Ordinal) && File.Exists(extractedFile))
            {
                File.Delete(extractedFile);
                Directory.Delete(Path.GetDirectoryName(extractedFile));
            }
        }

        /// <summary>
        /// The base settings, validating against the schema when it is on disk; a schema inside
        /// the archive is not used, since the schemas it includes cannot be resolved there.
        /// </summary>
        public XmlReaderSettings BuildXmlReaderSettings(string schemaPath, XmlReaderSettings baseSettings)
        {
            XmlReaderSettings settings = baseSettings != null ? baseSettings.Clone() : new XmlReaderSettings();
            if (schemaPath != null && !this.DataFolderZipped)
            {
                string absolutePath = this.ToAbsolutePath(schemaPath);
                if (File.Exists(absolutePath))
                {
                    settings.Schemas.Add(null, absolutePath);
                    settings.ValidationType = ValidationType.Schema;
                }
            }
            return settings;
        }

        public bool IsFileExist(string absolutePath)
        {
            if (!this.DataFolderZipped)
            {
                return File.Exists(absolutePath);
            }
            if (this.archivePath == null || !File.Exists(this.archivePath))
            {
                return false;
            }
            using (ZipArchive archive = ZipFile.OpenRead(this.archivePath))
            {
                return FindEntry(archive, this.ToEntryName(absolutePath)) != null;
            }
        }

        public bool IsFileExistEx(string relativePath)
        {
            return this.IsFileExist(this.ToAbsolutePath(relativePath));
        }

        public StreamReader BuildStreamReader(string path)
        {
            if (!this.DataFolderZipped)
            {
                return new StreamReader(this.ToAbsolutePath(path));
            }
            using (ZipArchive archive = ZipFile.OpenRead(this.archivePath))
            {
                ZipArchiveEntry entry = FindEntry(archive, this.ToEntryName(path));
                if (entry == null)
                {
                    throw new FileNotFoundException("'" + path + "' is not in '" + this.archivePath + "'.", path);
                }
                MemoryStream content = new MemoryStream();
                using (Stream stream = entry.Open())
                {
                    stream.CopyTo(content);
                }
                content.Position = 0;
                return new StreamReader(content);
            }
        }

        private string ToAbsolutePath(string path)
        {
            return Path.GetFullPath(Path.Combine(this.DataFolderAbsolutePath, path.Replace('\\', Path.DirectorySeparatorChar)));
        }

        /// <summary>The archive entry of a path under the data folder, e.g. "data/Schemas/x.xsd".</summary>
        private string ToEntryName(string path)
        {
            string absolutePath = this.ToAbsolutePath(path);
            string root = Path.GetFullPath(this.DataFolderAbsolutePath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string relative = absolutePath.StartsWith(root, StringComparison.OrdinalIgnoreCase) ? absolutePath.Substring(root.Length) : path;
            relative = relative.Replace('\\', '/').TrimStart('/');
            return relative.StartsWith(DATA_FOLDER + "/", StringComparison.OrdinalIgnoreCase) ? relative : DATA_FOLDER + "/" + relative;
        }

        /// <summary>
        /// The entry of a path, a kernel's own copy "data/&lt;app id&gt;/X" standing before "data/X":
        /// the kernels share one archive, and each keeps there the files it reads under one name.
        /// </summary>
        private ZipArchiveEntry FindEntry(ZipArchive archive, string entryName)
        {
            return FindNamedEntry(archive, DATA_FOLDER + "/" + this.AppId + entryName.Substring(DATA_FOLDER.Length)) ?? FindNamedEntry(archive, entryName);
        }

        private static ZipArchiveEntry FindNamedEntry(ZipArchive archive, string entryName)
        {
            foreach (ZipArchiveEntry entry in archive.Entries)
            {
                if (string.Equals(entry.FullName.Replace('\\', '/'), entryName, StringComparison.OrdinalIgnoreCase))
                {
                    return entry;
                }
            }
            return null;
        }
    }
}
