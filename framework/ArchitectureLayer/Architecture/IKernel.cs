using ArchitectureLayer.Architecture.ElementsProvider;
using ArchitectureLayer.Informations;
using ArchitectureLayer.Services;
using KernelInterfaces.Architecture;

namespace ArchitectureLayer.Architecture
{
    /// <summary>
    /// The architecture kernel of one DTM domain: it loads the modules and their bricks, holds the
    /// elements and the services, and resolves the paths of the installed files.
    /// </summary>
    public interface IKernel
    {
        /// <summary>Id of the domain; the full id of every element starts with it.</summary>
        string DomainId { get; }

        IElementsProvider ElementsProvider { get; }

        IServicesManager ServicesManager { get; }

        IFilesManager FilesManager { get; }

        /// <summary>What the kernel knows of the DTM instance it runs in.</summary>
        InformationsManager InformationsManager { get; }

        /// <summary>Where the DTM's classes log their errors.</summary>
        PluginsKernel.Logger.KernelLogger KernelLogger { get; }

        DtmMode DtmMode { get; set; }

        UserLevel UserLevel { get; set; }

        /// <summary>Whether the current user may change the configuration.</summary>
        bool AllowModification { get; set; }

        /// <summary>Set when the connected frame supports the control interface.</summary>
        bool IsControlInterface { get; set; }

        /// <summary>Set when the device supports the extended control interface.</summary>
        bool IsControlInterfacePlus { get; set; }

        /// <summary>
        /// Absolute path of a file under the data folder. The path may start with ".\" and use
        /// either separator; an absolute path is returned as it is.
        /// </summary>
        string GetFullAbsoluteDataPath(IArchitectureElement element, string relativePath);

        /// <summary>Absolute path of a file under the folder the DTM's binaries are installed in.</summary>
        string GetFullAbsoluteBinPath(string relativePath = "");

        /// <summary>Absolute path of an image under the data folder's bitmaps.</summary>
        string GetFullAbsoluteBitmapsPath(string relativePath);

        /// <summary>Absolute path under the DTM's folder in the machine's program data.</summary>
        string GetProgramDataFolderPath(string relativePath);

        /// <summary>The value stored under a key (e.g. "Protocols\Chains") in the product database, or null.</summary>
        string ReadPS3DBValue(string key);
    }
}
