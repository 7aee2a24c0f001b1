using ArchitectureLayer.Architecture;
using RENLAVO.ProtMgr.Communication;
using QuaveFen;
using ArchitectureLayer.SecureCommunication;

namespace CALSecureCommunication.Handshake_Access
{
    /// <summary>
    /// Runs the full secure handshake with the client certificate and cipher suites registered in
    /// the kernel under "CalCryptographicInfo".
    /// </summary>
    public class TryHandshakeRequest : RENLAVO.ProtMgr.Communication.Request
    {
        #region Constant

        /// <summary>
        /// The _request identifier
        /// </summary>
        private const string RequestId = "TryHandshake";

        #endregion Constant

        #region Members

        /// <summary>
        /// The Send/Receive callback
        /// </summary>
        private readonly ModbusSecurityManager.SendRequestCallback _sendCommunicationCallback;

        /// <summary>
        /// The Modbus security manager
        /// </summary>
        private readonly ModbusSecurityManager _modbusSecurityManager;

        #endregion Members

        /// <summary>
        /// Initializes a new instance of the <see cref="TryHandshakeRequest"/> class.
        /// </summary>
        /// <param name="kernel">The kernel.</param>
        /// <param name="ownerProtocol">The owner protocol.</param>
        /// <param name="communicationCallback">The communication callback.</param>
        /// <param name="securityManager">The security manager.</param>
        public TryHandshakeRequest(IKernel kernel, Protocol ownerProtocol,
            ModbusSecurityManager.SendRequestCallback communicationCallback, ModbusSecurityManager securityManager)
            : base(RequestId, ownerProtocol, kernel)
        {
            // The callback is passed to RecordHandshake without a null check in Execute.
            this._sendCommunicationCallback = communicationCallback;
            this._modbusSecurityManager = securityManager;
        }

        /// <summary>
        /// Executes this request on a Modbus server
        /// </summary>
        public override object[] Execute(params object[] arguments)
        {
            bool result = false;

            CalCryptographicInfo calCryptographicInfo = null;

            // Get the Cryptoinfo from kernel.
            if (this.kernel.ElementsProvider.ContainsElement("CalCryptographicInfo"))
            {
                calCryptographicInfo = this.kernel.ElementsProvider.GetElement<CalCryptographicInfo>("CalCryptographicInfo");
            }

            if (calCryptographicInfo != null)
            {
                // If either info block is null, its arrays reach RecordHandshake as null through
                // the ?. operator.
                byte[] ClientPrivateKey = calCryptographicInfo.CertificateInfo?.PrivateCertificateBytes;
                byte[] ClientPublicKey = calCryptographicInfo.CertificateInfo?.PublicCertificateBytes;
                byte[] CipherSuites = calCryptographicInfo.CipherSuiteInfo?.CipherSuites;
                byte[] ExtensionSuites = calCryptographicInfo.CipherSuiteInfo?.ExtensionSuites;

                // Arguments are not used; everything comes from the kernel element.
                var errorCode = this._modbusSecurityManager.RecordHandshake(this._sendCommunicationCallback, ClientPublicKey, ClientPrivateKey, CipherSuites, ExtensionSuites);

                if (errorCode == ModbusSecurityManager.E_SECURITY_CODE.OK)
                {
                    result = true;
                }

                // On the handshake path the reply has two entries, the bool and the raw error
                // code; callers must check the length before reading index 1.
                return new object[] { result, errorCode };

            }
            
            // Without crypto info the reply is only { false }, and no request is sent.
            return new object[] { result };
        }

        /// <summary>
        /// Encodes parameters in native format
        /// </summary>
        /// <param name="arguments">Array of parameters to encode</param>
        /// <returns>Byte array containing encoded parameters</returns>
        public override byte[] EncodeInNativeFormat(params object[] arguments)
        {
            return null;
        }

        /// <summary>
        /// Decodes parameters from native format
        /// </summary>
        /// <param name="response">Byte array containing encoded parameters</param>
        /// <returns>Array of decoded parameters</returns>
        public override object[] DecodeFromNativeFormat(byte[] response)
        {
            return null;
        }
    }
}
