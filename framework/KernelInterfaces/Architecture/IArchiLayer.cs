using KernelInterfaces.Techno;

namespace KernelInterfaces.Architecture
{
    /// <summary>Raised when the architecture layer's modules or data changed.</summary>
    public delegate void ArchitectureUpdatedEventHandler();

    /// <summary>
    /// The architecture layer a DTM loads by reflection: it loads the device's modules and runs
    /// their services for the technological layer.
    /// </summary>
    public interface IArchiLayer
    {
        /// <summary>Loads the modules for this DTM instance; false when they cannot be loaded.</summary>
        bool Initialize(ITechnoLayer technoLayer, IHMIEntryPoint hmiEntryPoint, string systemTag);

        IInternalServicesProvider GetInternalServicesProvider();

        IInformationsProvider GetInformationsProvider();

        IMessageExecutor GetMessageExecutor();

        bool SetDataToLoad(string dataToLoad);

        string GetDataToSave();

        void PrepareToRelease();

        event ArchitectureUpdatedEventHandler ArchitectureUpdated;
    }
}
