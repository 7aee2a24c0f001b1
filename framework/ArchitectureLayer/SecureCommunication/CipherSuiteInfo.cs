namespace ArchitectureLayer.SecureCommunication
{
    /// <summary>The cipher suites and extensions that the client offers in the secure handshake.</summary>
    public class CipherSuiteInfo
    {
        public CipherSuiteInfo(byte[] cipherSuites, byte[] extensionSuites)
        {
            CipherSuites = cipherSuites;
            ExtensionSuites = extensionSuites;
        }

        public byte[] CipherSuites { get; private set; }

        public byte[] ExtensionSuites { get; private set; }
    }
}
