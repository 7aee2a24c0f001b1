using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using RENLAVO.ProtMgr.Communication;
using QuaveFen;
using System;

namespace CALSecureCommunication.BruteForceAndSessionTimeOut
{
    /// <summary>
    /// Set the session timeout policy for Secure Signup and Login.
    /// </summary>
    [WriteOperation]
    public class SetSessionTimeoutPolicy : RENLAVO.ProtMgr.Communication.Request
    {
        #region Constant

        /// <summary>
        /// The _request identifier
        /// </summary>
        private const string RequestId = "SetSessionTimeoutPolicy";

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
        /// Initializes a new instance of the <see cref="SetSessionTimeoutPolicy"/> class.
        /// </summary>
        /// <param name="kernel">The kernel.</param>
        /// <param name="ownerProtocol">The owner protocol.</param>
        /// <param name="communicationCallback">The communication callback.</param>
        /// <param name="securityManager">The security manager.</param>
        public SetSessionTimeoutPolicy(IKernel kernel, Protocol ownerProtocol,
            ModbusSecurityManager.SendRequestCallback communicationCallback, ModbusSecurityManager securityManager)
            : base(RequestId, ownerProtocol, kernel)
        {
            // Stores the callback and manager unchecked; failures later become a false result
            // through the catch.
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
            // Default channel when the first nested entry is not a boxed uint.
            uint channelId = uint.MaxValue;

            try
            {
                if (_sendCommunicationCallback != null)
                {
                    if (arguments != null && arguments.Length != 0)
                    {
                        // The value must arrive inside an object[] as the first argument, not as a
                        // bare ushort.
                        var sessionTimeOutData = arguments[0] as object[];
                        if (sessionTimeOutData != null)
                        {
                            // An empty nested array throws here and ends as a false result.
                            var arguementObject = sessionTimeOutData[0];
                            if ((arguementObject is uint))
                            {
                                var channelIdValue = (uint)arguementObject;
                                channelId = channelIdValue;
                            }

                            // Accepts [timeout] or [channel, timeout]; only a boxed ushort counts,
                            // so an int timeout is ignored and nothing is sent.
                            if (sessionTimeOutData[0] is ushort ||
                                (sessionTimeOutData.Length > 1 && sessionTimeOutData[1] is ushort))
                            {
                                ushort sessionValue = 0;
                                // Index 0 wins when both entries are ushort; the second is then
                                // unused.
                                var value = sessionTimeOutData[0];
                                if (value is ushort)
                                {
                                    var dataValue = (ushort)value;
                                    sessionValue = dataValue;
                                }
                                else if (sessionTimeOutData.Length > 1)
                                {
                                    value = sessionTimeOutData[1];
                                    if (value is ushort)
                                    {
                                        var dataValue = (ushort)value;
                                        sessionValue = dataValue;
                                    }
                                }

                                // The returned code is discarded; only the result flag reaches the
                                // caller.
                                GetModbusReturnCode(channelId, sessionValue, ref result);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }

            // Always a single bool.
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

        /// <summary>
        /// Gets the modbus return code.
        /// </summary>
        /// <param name="channelId">The channel identifier.</param>
        /// <param name="sessionTimeOutValue">The session time out value.</param>
        /// <param name="result">if set to <c>true</c> [result].</param>
        /// <returns>ModbusSecurityManager.E_SECURITY_CODE.</returns>
        private ModbusSecurityManager.E_SECURITY_CODE GetModbusReturnCode(uint channelId, ushort sessionTimeOutValue, ref bool result)
        {
            // Sets result only on OK and never resets it to false, so the caller must pass in
            // false.
            var modbusReturnCode =
                _modbusSecurityManager.SetSessionTimeoutPolicy(_sendCommunicationCallback, channelId,
                    sessionTimeOutValue);
            if (modbusReturnCode == ModbusSecurityManager.E_SECURITY_CODE.OK)
            {
                result = true;
            }

            return modbusReturnCode;
        }
    }
}
