namespace ArchitectureLayer.Architecture
{
    /// <summary>
    /// An element the kernel builds from the modules configuration: a brick or a service owner.
    /// </summary>
    public interface IArchitectureElement
    {
        /// <summary>Id of the element inside its module.</summary>
        string Id { get; }

        /// <summary>Id of the module holding the element, e.g. "SystemDeviceModule" or "DEV#Drive".</summary>
        string ModuleId { get; }

        /// <summary>Id the elements provider knows the element by: DomainId#ModuleId#Id.</summary>
        string FullId { get; }

        IKernel Kernel { get; }
    }
}
