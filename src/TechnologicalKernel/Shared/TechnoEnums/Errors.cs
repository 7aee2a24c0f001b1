namespace TechnologicalKernel.Shared.TechnoEnums
{
    /// <summary>Error levels the kernel's convertors report through CoreManager._ThrowError.</summary>
    public static class Errors
    {
        /// <summary>A conversion got input data it cannot convert.</summary>
        public const int ERROR_WRONG_INPUT_DATA = 2;
    }
}
