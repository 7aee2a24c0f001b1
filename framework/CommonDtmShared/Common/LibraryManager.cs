using System;
using System.Runtime.InteropServices;

namespace CommonDtmShared.Common
{
    /// <summary>
    /// Loads and unloads a native wrapper library by hand, so that it is released when the DTM
    /// finalizes its interpreter instead of staying loaded in the frame's process.
    /// </summary>
    public static class LibraryManager
    {
        [DllImport("kernel32", EntryPoint = "LoadLibrary", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr LoadLibrary(string fileName);

        [DllImport("kernel32", EntryPoint = "FreeLibrary", SetLastError = true)]
        private static extern bool FreeLibrary(IntPtr module);

        [DllImport("kernel32", EntryPoint = "GetProcAddress", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr GetProcAddressNative(IntPtr module, string procName);

        /// <summary>The module handle, or IntPtr.Zero when the library cannot be loaded.</summary>
        public static IntPtr LibraryLoader(string libraryPath)
        {
            return LoadLibrary(libraryPath);
        }

        public static bool LibraryUnLoader(IntPtr libraryHandle)
        {
            return libraryHandle != IntPtr.Zero && FreeLibrary(libraryHandle);
        }

        /// <summary>The address of an exported function, or IntPtr.Zero when it is not exported.</summary>
        public static IntPtr GetProcAddress(IntPtr libraryHandle, string functionName)
        {
            return GetProcAddressNative(libraryHandle, functionName);
        }
    }
}
