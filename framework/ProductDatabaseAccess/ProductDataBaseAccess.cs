using System;

namespace ProductDatabaseAccess
{
    /// <summary>
    /// Access to the product database the installed tools register themselves in (the machine's
    /// registry).
    /// </summary>
    public static class ProductDataBaseAccess
    {
        /// <summary>
        /// True on a 64-bit system, where the keys of 32-bit installers lie under Wow6432Node.
        /// </summary>
        public static bool Is64Bit()
        {
            return Environment.Is64BitOperatingSystem;
        }
    }
}
