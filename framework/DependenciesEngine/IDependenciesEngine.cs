using ArchitectureLayer.Architecture;
using ParametersManager.Architecture;

namespace DependenciesEngine
{
    /// <summary>
    /// Port of the dependencies engine: the attribute providers it reads and the dependencies
    /// files it loads.
    /// </summary>
    public interface IDependenciesEngine : IFunctionalPort
    {
        void RegisterAttributeProvider(IParametersManagerPort attributeProvider);

        void UnregisterAttributeProvider(IParametersManagerPort attributeProvider);

        /// <summary>
        /// Loads the dependencies of a file; registerConsumerDependencies also registers those
        /// whose consumers are the functions.
        /// </summary>
        void LoadDependenciesFile(string filePath, bool registerConsumerDependencies);
    }
}
