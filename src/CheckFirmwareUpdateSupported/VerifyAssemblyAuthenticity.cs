/*
 * Guards the process against unverified assemblies loaded from its own folder.
 * InitializeAuthenticity creates a checksum validator and a signature verifier, records the
 * executable's directory and subscribes to AppDomain.AssemblyLoad. Each later load from a path
 * containing that directory is checked: known DLLs by checksum, the rest by the signature
 * verifier. A bad checksum or any exception kills the current process, as does a failure during
 * initialization.
 */
using System;
using System.Security;
using System.Diagnostics;
using System.Reflection;
using System.IO;

namespace CheckFirmwareUpdateSupported
{
    public class VerifyAssemblyAuthenticity
    {
        string m_CurrentExecutingDirectory;
        CyberSecurityCodeSignVerifier.ICyberSecuritySignVerifier m_SignVerifier;
        DllCheckSumManager.ValidateDllCheckSum m_ValidateDllChecksum;

        public void InitializeAuthenticity()
        {
            try
            {
                m_SignVerifier = new CyberSecurityCodeSignVerifier.CyberSecuritySignVerifier();
                m_ValidateDllChecksum = new DllCheckSumManager.ValidateDllCheckSum();
                m_CurrentExecutingDirectory = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                AppDomain.CurrentDomain.AssemblyLoad += new AssemblyLoadEventHandler(VerifyLoadedAssemblyEventHandler);
            }
            catch (Exception)
            {
                ShutDownApplication();
            }
        }

        private void VerifyLoadedAssemblyEventHandler(object sender, AssemblyLoadEventArgs args)
        {
            string loadedAssemblyLocation = args.LoadedAssembly.Location;
            // Contains is a substring match, so assemblies in subfolders are checked too, while
            // those loaded from elsewhere are ignored.
            if (loadedAssemblyLocation != null && loadedAssemblyLocation.Contains(m_CurrentExecutingDirectory))
            {
                try

                {
                    // A known name whose checksum fails ends the process; an unknown name goes to
                    // the signature verifier, and any exception it throws ends the process through
                    // the catches below.
                    if (m_ValidateDllChecksum.IsKnownDLL(args.LoadedAssembly.ManifestModule.Name) && (!m_ValidateDllChecksum.ValidateDllChecksum(loadedAssemblyLocation, args.LoadedAssembly.ManifestModule.Name)))
                    {

                        ShutDownApplication();
                    }
                    else
                    {
                        if (!m_ValidateDllChecksum.IsKnownDLL(args.LoadedAssembly.ManifestModule.Name))
                            m_SignVerifier.VerifyImportedDll(args.LoadedAssembly.ManifestModule.Name);
                    }

                }

                catch (SecurityException)
                {
                    ShutDownApplication();
                }
                catch (Exception)
                {
                    ShutDownApplication();
                }


            }
        }

        private void ShutDownApplication()
        {
            Process process = Process.GetCurrentProcess();
            try
            {
                process.Kill();
            }
            catch (Exception)
            { }

            // Kill does not wait for termination, so the loop keeps blocking in 5 ms waits until
            // the process is gone.
            while (!process.HasExited)
            {
                process.WaitForExit(5);
            }
        }
    }
}
