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
            Type[] encoders = typeof(FileEncoder).Assembly.GetTypes()
                .Where(t => typeof(FileEncoder).IsAssignableFrom(t) && !t.IsAbstract).ToArray();
            Type[] named = encoders.Where(t => t.FullName == typeName).ToArray();
            if (named.Length == 0)
            {
                named = encoders.Where(t => t.Name == typeName).ToArray();
            }
            if (named.Length != 1)
            {
                throw new ArgumentException((named.Length == 0 ? "Unknown" : "Ambiguous") + " file encoder " + typeName, nameof(typeName));
            }
            Type type = named[0];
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
