// Stand-in for the code signature verifier library (CyberSecurityCodeSignVerifier), outside code
// that cannot be had: a library beside the DTM must carry an Authenticode signature, by the
// expected signer when one is given; otherwise a SecurityException is thrown.
namespace CyberSecurityCodeSignVerifier
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Security;
    using System.Security.Cryptography.X509Certificates;

    public class CyberSecuritySignVerifier : ICyberSecuritySignVerifier
    {
        public void VerifyImportedDll(string dllName, ExpectedSigner expectedSigner = null)
        {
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
