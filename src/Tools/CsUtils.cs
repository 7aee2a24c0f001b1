namespace Tools
{
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// Checks on the assemblies that the bricks load at run time.
    /// </summary>
    public static class CsUtils
    {
        /// <summary>
        /// True when the assembly carries the same strong-name public key token as the framework
        /// assembly that loads it, so only assemblies signed with the framework's key (or, in an
        /// unsigned build, unsigned ones) are accepted.
        /// </summary>
        public static bool CheckAssemblySignature(Assembly assembly)
        {
            byte[] expected = typeof(CsUtils).Assembly.GetName().GetPublicKeyToken() ?? new byte[0];
            byte[] actual = assembly.GetName().GetPublicKeyToken() ?? new byte[0];
            return expected.SequenceEqual(actual);
        }
    }
}
