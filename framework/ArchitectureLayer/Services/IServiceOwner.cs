using ArchitectureLayer.Architecture;

namespace ArchitectureLayer.Services
{
    /// <summary>
    /// An architecture element that services are registered for; the services manager keeps the
    /// services of each owner apart, so two owners may each have a service of the same id.
    /// </summary>
    public interface IServiceOwner : IArchitectureElement
    {
    }
}
