// Stand-in for the code signature verifier library (CyberSecurityCodeSignVerifier), outside code
// that cannot be had: a library beside the DTM must carry an Authenticode signature, by the
// expected signer when one is given; otherwise a SecurityException is thrown. No library here
// carries the maker's signature, so the check refuses in every run of the program. Only a test's
// own call sets AcceptedByTest, so that the tests of the online and secure jobs begin behind the
// check; nothing in the program, the frame, the build, a setting, a file or the command line sets it.
namespace CyberSecurityCodeSignVerifier
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Security;
    using System.Security.Cryptography.X509Certificates;

    public class CyberSecuritySignVerifier : ICyberSecuritySignVerifier
    {
        /// <summary>Set by a test's own call alone: the verifier then accepts the libraries it is asked about.</summary>
        public static bool AcceptedByTest { get; set; }

        public void VerifyImportedDll(string dllName, ExpectedSigner expectedSigner = null)
        {
            if (AcceptedByTest)
            {
                return;
            }
            string path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), dllName);
            X509Certificate signer;
            try
            {
                signer = X509Certificate.CreateFromSignedFile(path);
            }
            catch (Exception exception)
            {
                throw new SecurityException("The library '" + dllName + "' carries no valid signature.", exception);
            }
            if (expectedSigner != null && !string.IsNullOrEmpty(expectedSigner.CN) && signer.Subject.IndexOf(expectedSigner.CN, StringComparison.Ordinal) < 0)
            {
                throw new SecurityException("The library '" + dllName + "' is not signed by " + expectedSigner.CN + ".");
            }
        }
    }
}
