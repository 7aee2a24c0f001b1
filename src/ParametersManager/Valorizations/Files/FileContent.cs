using System.Collections.Generic;
using System.Linq;
using KernelInterfaces.Techno;
using ParametersManager.Valorizations.Attributes;

namespace ParametersManager.Valorizations.Files
{
    /// <summary>
    /// A file a model supports: its name, version, encoder and the attributes it stores, in file
    /// order. The model reads and writes the file's bytes through it.
    /// </summary>
    public class FileContent : IFileContent
    {
        private readonly string name;
        private readonly List<FileContentElement> elements;

        public FileContent(string name, string version, FileEncoder encoder, IEnumerable<IAttribute> attributes)
        {
            this.name = name;
            Version = version;
            Encoder = encoder;
            elements = attributes.Select(attribute => new FileContentElement(attribute)).ToList();
        }

        public string Version { get; }

        public FileEncoder Encoder { get; }

        public string GetName()
        {
            return name;
        }

        public IList<FileContentElement> GetContent()
        {
            return elements;
        }

        /// <summary>The bytes of the file for a configuration ("" for the current values).</summary>
        public byte[] Encode(string confName)
        {
            return Encoder.EncodeContent(this, confName);
        }

        /// <summary>
        /// Decodes the bytes into the model when the encoder accepts them; false when it refuses them.
        /// </summary>
        public bool Write(byte[] fileData, string confName, string currentUsecase)
        {
            if (!Encoder.CanWriteData(this, fileData))
            {
                return false;
            }
            Encoder.WriteInFile(this, fileData, confName, currentUsecase);
            return true;
        }

        public TypeOfDatasetChange Validate(byte[] fileData, string confName)
        {
            return Encoder.ValidateFileContent(this, fileData, confName);
        }
    }
}
