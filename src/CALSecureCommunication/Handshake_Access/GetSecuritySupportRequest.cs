/*
 * Asks the security manager whether the device supports security and returns the answer as a
 * one-element array holding a nullable bool. The constructor stores the send callback and the
 * manager. Execute passes that callback to GetSecuritySupport and maps the returned code to true,
 * false or null.
 */
using ArchitectureLayer.Architecture;
using RENLAVO.ProtMgr.Communication;
using QuaveFen;

namespace CALSecureCommunication.Handshake_Access
{
    /// <summary>
    /// Checks the device security status.
    /// </summary>
    public class GetSecuritySupportRequest : Request
    {
        #region Constants
        /// <summary>
        /// Identifier handed to the base Request constructor.
        /// </summary>
        private const string RequestId = "GetSecuritySupport";
        #endregion

        #region Fields
        private readonly ModbusSecurityManager.SendRequestCallback _sendCommunicationCallback;
        private readonly ModbusSecurityManager _modbusSecurityManager;
        #endregion
        public GetSecuritySupportRequest(IKernel kernel, Protocol ownerProtocol, ModbusSecurityManager.SendRequestCallback communicationCallback,
            ModbusSecurityManager securityManager) : base(RequestId, ownerProtocol, kernel)
        {
            _sendCommunicationCallback = communicationCallback;
            _modbusSecurityManager = securityManager;
        }

        /// <summary>
        /// Calls the service to be able to GetSecuritySupport 
        /// </summary>
        /// <param name="arguments"></param>
        /// <returns></returns>
        public override object[] Execute(params object[] arguments)
        {
            // Null means unknown: either there is no callback, or the device returned a code other
            // than the two handled below.
            bool? isSupported = null;
            if (_sendCommunicationCallback != null)
            {
                // _modbusSecurityManager is not null-checked, so a null manager throws out of
                // Execute.
                var response = _modbusSecurityManager.GetSecuritySupport(_sendCommunicationCallback, out bool responseIsSupported);
                if (response == ModbusSecurityManager.E_SECURITY_CODE.SECURITY_CODE_OK)
                {
                    isSupported = responseIsSupported;
                }
                else if (response == ModbusSecurityManager.E_SECURITY_CODE.SECURITY_CODE_NO_SECURITY_SERVICES)
                {
                    // NO_SECURITY_SERVICES counts as a definite "not supported" rather than
                    // unknown.
                    isSupported = false;
                }
            }
            return new object[] { isSupported };
        }

        /// <summary>
        /// Returns null; Execute sends through the manager and callback instead of encoding bytes
        /// here.
        /// </summary>
        public override byte[] EncodeInNativeFormat(params object[] arguments)
        {
            return null;
        }

        public override object[] DecodeFromNativeFormat(byte[] response)
        {
            return null;
        }
    }
}
