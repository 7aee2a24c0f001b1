namespace PluginsKernel.Logger
{
    /// <summary>
    /// The loggers of an architecture kernel.
    /// </summary>
    public class KernelLogger
    {
        public ErrorLogger DefaultLogger { get; } = new ErrorLogger();
    }
}
