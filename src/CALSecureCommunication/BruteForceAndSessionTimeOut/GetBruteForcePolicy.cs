using ArchitectureLayer.Architecture;
using RENLAVO.ProtMgr.Communication;
using QuaveFen;
using System;
using Tools.src.BruteForce;

namespace CALSecureCommunication.BruteForceAndSessionTimeOut
{
    /// <summary>
    /// Get the brute force policy for Secure Signup and Login.
    /// </summary>
    public class GetBruteForcePolicy : RENLAVO.ProtMgr.Communication.Request
    {
        #region Constant

        /// <summary>
        /// The _request identifier
        /// </summary>
        private const string RequestId = "GetBruteForcePolicy";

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
        /// Initializes a new instance of the <see cref="GetBruteForcePolicy"/> class.
        /// </summary>
        /// <param name="kernel">The kernel.</param>
        /// <param name="ownerProtocol">The owner protocol.</param>
        /// <param name="communicationCallback">The communication callback.</param>
        /// <param name="securityManager">The security manager.</param>
        public GetBruteForcePolicy(IKernel kernel, Protocol ownerProtocol,
            ModbusSecurityManager.SendRequestCallback communicationCallback, ModbusSecurityManager securityManager)
            : base(RequestId, ownerProtocol, kernel)
        {
            // Stores the callback and manager; the manager is not checked for null, but an
            // exception from it is caught in Execute.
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
            // Stays null unless the read succeeds, so callers get null, not an array, on any
            // failure.
            object[] responseObject = null;

            try
            {
                if (_sendCommunicationCallback != null)
                {
                    // uint.MaxValue is used unless arguments[0] is a boxed uint.
                    uint channelId = uint.MaxValue;
                    if (arguments != null && arguments.Length > 0)
                    {
                        var arguementObject = arguments[0];
                        // The "is" test means an int or other type is silently ignored and the
                        // default channel is used.
                        if ((arguementObject is uint))
                        {
                            var channelIdValue = (uint)arguementObject;
                            channelId = channelIdValue;
                        }
                    }

                    // The zeros are only defaults before the call; they reach the caller only
                    // through an OK result.
                    ushort maxLoginAttempts = 0;
                    uint bruteForceLockDuration= 0;
                    ushort numberOfPasswordAttempt = 0;

                    var getStatus = _modbusSecurityManager.GetBruteForcePolicy(_sendCommunicationCallback, channelId, ref maxLoginAttempts, ref bruteForceLockDuration, ref numberOfPasswordAttempt);
                    if (getStatus == ModbusSecurityManager.E_SECURITY_CODE.OK)
                    {
                        // The three values are copied into a model so that the caller receives one
                        // object.
                        var bruteForceDataModel = new BruteForceDataModel()
                        {
                            MaxLoginAttempt = maxLoginAttempts,
                            LockDuration = bruteForceLockDuration,
                            NumberOfPasswordAttempts = numberOfPasswordAttempt
                        };

                        // On success the reply holds exactly one BruteForceDataModel.
                        responseObject = new object[] { bruteForceDataModel};
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }

            // Null means no callback, a non-OK code or a swallowed exception; these cannot be told
            // apart.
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
