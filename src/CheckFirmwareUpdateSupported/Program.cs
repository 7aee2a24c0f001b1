/*
 * Console entry point that takes one firmware package path, turns on load-time checking of
 * assemblies, then returns the numeric result of selecting that package as the process exit code.
 */
using System;

namespace CheckFirmwareUpdateSupported
{
    class Program
    {
        static private VerifyAssemblyAuthenticity m_VerifyAssemblyAuthencity;

        static int Main(string[] args)
        {
            // Stays -1 when the argument count is not exactly one or when any exception reaches
            // the empty catch below.
            int retVal = -1;

            try
            {
                if (args != null && args.Length == 1)
                {
                    string filePath = args[0];
                    m_VerifyAssemblyAuthencity = new VerifyAssemblyAuthenticity();
                    // Subscribes before the firmware call, so assemblies loaded during it pass the
                    // checks.
                    m_VerifyAssemblyAuthencity.InitializeAuthenticity();
                    retVal = (int)(new ATV.ATVFirmwareUpdate_Interface().SelectFirmwarePackage(filePath));
                }
            }
            catch (Exception)
            {}
            return retVal;
        }
    }
}
