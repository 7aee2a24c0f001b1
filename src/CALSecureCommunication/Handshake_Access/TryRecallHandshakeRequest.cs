using ArchitectureLayer.Architecture;
using RENLAVO.ProtMgr.Communication;
using QuaveFen;
using ArchitectureLayer.SecureCommunication;

namespace CALSecureCommunication.Handshake_Access
{
    /// <summary>
    /// Runs the handshake recall with the same kernel-held certificate and suite data as
    /// TryHandshakeRequest.
    /// </summary>
    public class TryRecallHandshakeRequest : RENLAVO.ProtMgr.Communication.Request
    {
        #region Constant

        /// <summary>
        /// The _request identifier
        /// </summary>
        private const string RequestId = "TryRecallHandshake";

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
        /// Initializes a new instance of the <see cref="TryRecallHandshakeRequest"/> class.
        /// </summary>
        /// <param name="kernel">The kernel.</param>
        /// <param name="ownerProtocol">The owner protocol.</param>
        /// <param name="communicationCallback">The communication callback.</param>
        /// <param name="securityManager">The security manager.</param>
        public TryRecallHandshakeRequest(IKernel kernel, Protocol ownerProtocol,
            ModbusSecurityManager.SendRequestCallback communicationCallback, ModbusSecurityManager securityManager)
            : base(RequestId, ownerProtocol, kernel)
        {
            // The callback is passed on to RecordHandshakeRecall without a null check.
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
                calCryptographicInfo = 
                    this.kernel.ElementsProvider.GetElement<CalCryptographicInfo>("CalCryptographicInfo");
            }

            if (calCryptographicInfo != null)
            {
                // Null CertificateInfo or CipherSuiteInfo lets null arrays reach
                // RecordHandshakeRecall.
                byte[] ClientPrivateKey = calCryptographicInfo.CertificateInfo?.PrivateCertificateBytes;
                byte[] ClientPublicKey = calCryptographicInfo.CertificateInfo?.PublicCertificateBytes;
                byte[] CipherSuites = calCryptographicInfo.CipherSuiteInfo?.CipherSuites;
                byte[] ExtensionSuites = calCryptographicInfo.CipherSuiteInfo?.ExtensionSuites;

                // Execute's arguments are ignored; all input comes from the "CalCryptographicInfo"
                // element.
                var errorCode = this._modbusSecurityManager.RecordHandshakeRecall(this._sendCommunicationCallback, ClientPublicKey, ClientPrivateKey, CipherSuites, ExtensionSuites);

                if (errorCode == ModbusSecurityManager.E_SECURITY_CODE.OK)
                {
                    result = true;
                }

                // Two entries, { bool, error code }, only when crypto info was found.
                return new object[] { result, errorCode };
            }
            // Only { false } when the kernel holds no crypto info; nothing is sent.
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
