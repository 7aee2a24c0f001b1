using System;
using System.Linq;
using ArchitectureLayer.Architecture;
using KernelInterfaces.Techno;

namespace ParametersManager.Valorizations.Files
{
    /// <summary>
    /// Turns a file of the parameter model into the bytes the device stores, and back.
    /// </summary>
    public abstract class FileEncoder
    {
        /// <summary>The kernel of the device whose models the encoder reads and writes.</summary>
        protected IKernel kernel;

        public void Initialize(IKernel kernel)
        {
            this.kernel = kernel;
        }

        /// <summary>
        /// Creates the encoder a model file names by its class (full name or short name) and hands
        /// it the kernel.
        /// </summary>
        public static FileEncoder Create(string typeName, IKernel kernel)
        {
            Type type = typeof(FileEncoder).Assembly.GetTypes().FirstOrDefault(t =>
                typeof(FileEncoder).IsAssignableFrom(t) && !t.IsAbstract && (t.FullName == typeName || t.Name == typeName));
            if (type == null)
            {
                throw new ArgumentException("Unknown file encoder " + typeName, nameof(typeName));
            }
            FileEncoder encoder = (FileEncoder)Activator.CreateInstance(type);
            encoder.Initialize(kernel);
            return encoder;
        }

        public virtual byte[] EncodeContent(IFileContent fileToEncode)
        {
            return EncodeContent(fileToEncode, string.Empty);
        }

        public abstract byte[] EncodeContent(IFileContent fileToEncode, string confName);

        public virtual byte[] EncodeContent(IFileContent fileToEncode, string confName, params object[] arguments)
        {
            return EncodeContent(fileToEncode, confName);
        }

        public abstract bool CanWriteData(IFileContent fileToWriteOn, byte[] fileData);

        public abstract void WriteInFile(IFileContent fileToEncode, byte[] fileData, string confName, string currentUsecase);

        /// <summary>
        /// NoChange when the file holds what the model would encode now, else ConfigurationChanged.
        /// </summary>
        public virtual TypeOfDatasetChange ValidateFileContent(IFileContent fileToEncode, byte[] fileData, string configName)
        {
            byte[] current = EncodeContent(fileToEncode, configName);
            bool same = current != null && fileData != null && current.SequenceEqual(fileData);
            return same ? TypeOfDatasetChange.NoChange : TypeOfDatasetChange.ConfigurationChanged;
        }
    }
}
