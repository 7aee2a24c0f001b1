// Part of the stand-in for the code signature verifier library (CyberSecurityCodeSignVerifier),
// outside code that cannot be had: the signer a library must be signed by.
namespace CyberSecurityCodeSignVerifier
{
    public class ExpectedSigner
    {
        /// <summary>The signer's name as the certificate subject gives it.</summary>
        public string CN { get; set; }
    }
}
