using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using RENLAVO.ProtMgr.Communication;
using QuaveFen;
using System;
using Tools.CyberSecurity;

namespace CALSecureCommunication.Handshake_Access
{
    /// <summary>
    /// Set the applicable security profile for Secure Client Access.
    /// </summary>
    [WriteOperation]
    public class SetSecurityProfileRequest : RENLAVO.ProtMgr.Communication.Request
    {
        #region Constant

        /// <summary>
        /// The _request identifier
        /// </summary>
        private const string RequestId = "SetSecurityProfile";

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
        /// Initializes a new instance of the <see cref="SetSecurityProfileRequest"/> class.
        /// </summary>
        /// <param name="kernel">The kernel.</param>
        /// <param name="ownerProtocol">The owner protocol.</param>
        /// <param name="communicationCallback">The communication callback.</param>
        /// <param name="securityManager">The security manager.</param>
        public SetSecurityProfileRequest(IKernel kernel, Protocol ownerProtocol,
            ModbusSecurityManager.SendRequestCallback communicationCallback, ModbusSecurityManager securityManager)
            : base(RequestId, ownerProtocol, kernel)
        {
            // No null checks here; Execute tests both fields before use.
            _sendCommunicationCallback = communicationCallback;
            _modbusSecurityManager = securityManager;
        }

        /// <summary>
        /// Executes the specified arguments.
        /// </summary>
        /// <param name="arguments">The arguments.</param>
        /// <returns>object[].</returns>
        public override object[] Execute(params object[] arguments)
        {
            bool result = false;
            try
            {
                // An empty or null argument list leaves the result false without contacting the
                // device.
                if (arguments != null && arguments.Length != 0)
                {
                    // A first argument that is not a SecurityPolicy is ignored by the "as" cast,
                    // so the result is false rather than an exception.
                    var credentials = arguments[0] as SecurityPolicy;
                    if (credentials != null && _sendCommunicationCallback != null && _modbusSecurityManager != null)
                    {
                        // Only an OK code gives true; the specific error code is not passed back
                        // to the caller.
                        result = _modbusSecurityManager.SelectSecurityProfile(_sendCommunicationCallback, credentials.Password, credentials.ProfileType, credentials.IterationCount) == ModbusSecurityManager.E_SECURITY_CODE.OK;
                    }

                }
            }
            catch (Exception)
            {
                // ignored
            }

            // Any exception from the manager or the callback is swallowed above, so the caller
            // sees only false and cannot tell a failure from bad input.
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
