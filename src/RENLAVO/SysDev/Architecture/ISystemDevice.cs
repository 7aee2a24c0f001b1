namespace RENLAVO.SysDev.Architecture
{
    /// <summary>The system device as the device modules see it: the state of its topology and translations.</summary>
    public interface ISystemDevice
    {
        /// <summary>Raised when a new topology of devices has been applied.</summary>
        event TopologyApplied TopologyApplied;

        bool IsTopologyInitialized { get; }

        bool IsLoadingTranslations { get; }

        /// <summary>The system device's Environment model (states, project information).</summary>
        ParametersManager.Architecture.IParametersManagerPort ExtraDataParametersManager { get; }
    }
}
