namespace KernelInterfaces.Architecture
{
    /// <summary>
    /// The architecture layer's message channel that the technological layer's managers and
    /// protocols hold; they call no member of it.
    /// </summary>
    public interface IMessageExecutor
    {
    }
}
