// Part of the stand-in for the code signature verifier library (CyberSecurityCodeSignVerifier),
// outside code that cannot be had.
namespace CyberSecurityCodeSignVerifier
{
    public interface ICyberSecuritySignVerifier
    {
        void VerifyImportedDll(string dllName, ExpectedSigner expectedSigner = null);
    }
}
