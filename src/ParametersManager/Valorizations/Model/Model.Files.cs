namespace ParametersManager.Valorizations.Model
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using ArchitectureLayer.Architecture;
    using KernelInterfaces.Techno;
    using ParametersManager.Valorizations.Attributes;
    using ParametersManager.Valorizations.Files;

    /// <summary>
    /// The files a model supports, read from its model file:
    /// &lt;File id="CfgX" version="V1" encoder="Ns.EncoderClass"&gt;&lt;Element path="CFG#..|PRM#..|ATB#value"/&gt;..&lt;/File&gt;.
    /// Each file's bytes are made and read back by its encoder.
    /// </summary>
    public partial class Model
    {
        private readonly Dictionary<string, XmlElement> fileDescriptions = new Dictionary<string, XmlElement>();
        private readonly Dictionary<string, FileContent> files = new Dictionary<string, FileContent>();

        /// <summary>The kernel handed to the file encoders.</summary>
        public IKernel Kernel { get; set; }

        internal void AddFile(XmlElement fileElement)
        {
            this.fileDescriptions[fileElement.GetAttribute("id")] = fileElement;
        }

        /// <summary>File name to version of every file of the model.</summary>
        public Dictionary<string, string> GetSupportedFileDetails()
        {
            return this.fileDescriptions.ToDictionary(file => file.Key, file => file.Value.GetAttribute("version"));
        }

        /// <summary>The file, its encoder made on first use; null for an unknown name or version.</summary>
        public IFileContent GetIFileContent(string fileName, string version)
        {
            return this.GetFile(fileName, version);
        }

        public byte[] GetFileContent(string fileName, string version, string confName = "")
        {
            return this.GetFile(fileName, version)?.Encode(confName ?? string.Empty);
        }

        /// <summary>Decodes the bytes into the model; false when the file is unknown or its encoder refuses them.</summary>
        public bool SetFileContent(string fileName, string version, byte[] fileData, string confName, string currentUsecase)
        {
            FileContent file = this.GetFile(fileName, version);
            return file != null && file.Write(fileData, confName ?? string.Empty, currentUsecase);
        }

        public TypeOfDatasetChange ValidateFileContent(string fileName, string version, byte[] fileData, string confName)
        {
            FileContent file = this.GetFile(fileName, version);
            return file == null ? TypeOfDatasetChange.NoChange : file.Validate(fileData, confName ?? string.Empty);
        }

        private FileContent GetFile(string fileName, string version)
        {
            XmlElement description;
            if (fileName == null || !this.fileDescriptions.TryGetValue(fileName, out description)
                || (version != null && description.GetAttribute("version") != version))
            {
                return null;
            }
            lock (this.files)
            {
                FileContent file;
                if (!this.files.TryGetValue(fileName, out file))
                {
                    IEnumerable<IAttribute> attributes = description.ChildNodes.OfType<XmlElement>()
                        .Select(element => this.Find(element.GetAttribute("path")) as IAttribute);
                    FileEncoder encoder = FileEncoder.Create(description.GetAttribute("encoder"), this.Kernel);
                    file = new FileContent(fileName, description.GetAttribute("version"), encoder, attributes);
                    this.files[fileName] = file;
                }
                return file;
            }
        }
    }
}
