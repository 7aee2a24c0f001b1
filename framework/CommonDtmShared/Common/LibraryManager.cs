using System;
using System.IO;
using System.Runtime.InteropServices;

namespace CommonDtmShared.Common
{
    /// <summary>
    /// Loads and unloads a native wrapper library by hand, so that it is released when the DTM
    /// finalizes its interpreter instead of staying loaded in the frame's process: through kernel32
    /// on Windows, through libdl elsewhere (Mono), where a Windows path is read with '/'.
    /// </summary>
    public static class LibraryManager
    {
        private const int RTLD_NOW = 2;

        private static readonly bool IsWindows = Path.DirectorySeparatorChar == '\\';

        [DllImport("libdl.so.2", EntryPoint = "dlopen")]
        private static extern IntPtr DlOpen(string fileName, int flags);

        [DllImport("libdl.so.2", EntryPoint = "dlclose")]
        private static extern int DlClose(IntPtr module);

        [DllImport("libdl.so.2", EntryPoint = "dlsym")]
        private static extern IntPtr DlSym(IntPtr module, string symbol);

        [DllImport("kernel32", EntryPoint = "LoadLibrary", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr LoadLibrary(string fileName);

        [DllImport("kernel32", EntryPoint = "FreeLibrary", SetLastError = true)]
        private static extern bool FreeLibrary(IntPtr module);

        [DllImport("kernel32", EntryPoint = "GetProcAddress", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr GetProcAddressNative(IntPtr module, string procName);

        /// <summary>The module handle, or IntPtr.Zero when the library cannot be loaded.</summary>
        public static IntPtr LibraryLoader(string libraryPath)
        {
            return IsWindows ? LoadLibrary(libraryPath) : DlOpen(libraryPath?.Replace('\\', '/'), RTLD_NOW);
        }

        public static bool LibraryUnLoader(IntPtr libraryHandle)
        {
            return libraryHandle != IntPtr.Zero && (IsWindows ? FreeLibrary(libraryHandle) : DlClose(libraryHandle) == 0);
        }

        /// <summary>The address of an exported function, or IntPtr.Zero when it is not exported.</summary>
        public static IntPtr GetProcAddress(IntPtr libraryHandle, string functionName)
        {
            return IsWindows ? GetProcAddressNative(libraryHandle, functionName) : DlSym(libraryHandle, functionName);
        }
    }
}
