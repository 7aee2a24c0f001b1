using ArchitectureLayer.Architecture;
using RENLAVO.ProtMgr.Communication;
using QuaveFen;
using System;

namespace CALSecureCommunication.BruteForceAndSessionTimeOut
{
    /// <summary>
    /// Get the session timeout policy for Secure Signup and Login.
    /// </summary>
    public class GetSessionTimeoutPolicy : RENLAVO.ProtMgr.Communication.Request
    {
        #region Constant

        /// <summary>
        /// The _request identifier
        /// </summary>
        private const string RequestId = "GetSessionTimeoutPolicy";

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
        /// Initializes a new instance of the <see cref="GetSessionTimeoutPolicy"/> class.
        /// </summary>
        /// <param name="kernel">The kernel.</param>
        /// <param name="ownerProtocol">The owner protocol.</param>
        /// <param name="communicationCallback">The communication callback.</param>
        /// <param name="securityManager">The security manager.</param>
        public GetSessionTimeoutPolicy(IKernel kernel, Protocol ownerProtocol,
            ModbusSecurityManager.SendRequestCallback communicationCallback, ModbusSecurityManager securityManager)
            : base(RequestId, ownerProtocol, kernel)
        {
            // Stores the callback and manager; a null manager surfaces only as a caught exception
            // in Execute.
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
            // Remains null unless the device returns OK.
            object[] responseObject = null;

            try
            {
                if (_sendCommunicationCallback != null)
                {
                    // uint.MaxValue is the channel unless arguments[0] is a boxed uint; other
                    // types fall back to it silently.
                    uint channelId = uint.MaxValue;
                    if (arguments != null && arguments.Length > 0)
                    {
                        var arguementObject = arguments[0];
                        if ((arguementObject is uint))
                        {
                            var channelIdValue = (uint)arguementObject;
                            channelId = channelIdValue;
                        }
                    }
                    // The zero is only a default; it is returned only if the manager reports OK
                    // without changing it.
                    ushort sessionTimeOutValue = 0;
                    var getStatus = _modbusSecurityManager.GetSessionTimeoutPolicy(_sendCommunicationCallback, channelId, ref sessionTimeOutValue);
                    if (getStatus == ModbusSecurityManager.E_SECURITY_CODE.OK)
                    {
                        // The success reply is one boxed ushort, so callers must unbox it as
                        // ushort, not int.
                        responseObject = new object[] { sessionTimeOutValue };
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }

            // Null on every failure path, including swallowed exceptions.
            return responseObject;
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
