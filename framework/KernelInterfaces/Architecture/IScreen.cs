namespace KernelInterfaces.Architecture
{
    /// <summary>A graphical screen that a screen service of the architecture layer provides.</summary>
    public interface IScreen
    {
    }
}
