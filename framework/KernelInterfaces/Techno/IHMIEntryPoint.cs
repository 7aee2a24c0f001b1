using KernelInterfaces.Architecture;

namespace KernelInterfaces.Techno
{
    /// <summary>What a DTM gives its screens: the screen provider and the DTM's files.</summary>
    public interface IHMIEntryPoint
    {
        IScreenProvider GetScreenProvider();

        IFilesManager GetFilesManager();
    }
}
