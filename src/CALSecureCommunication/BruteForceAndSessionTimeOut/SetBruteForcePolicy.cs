using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using RENLAVO.ProtMgr.Communication;
using QuaveFen;
using System;
using Tools.src.BruteForce;

namespace CALSecureCommunication.BruteForceAndSessionTimeOut
{
    /// <summary>
    /// Set the brute force policy for Secure Signup and Login.
    /// </summary>
    [WriteOperation]
    public class SetBruteForcePolicy : RENLAVO.ProtMgr.Communication.Request
    {
        #region Constant

        /// <summary>
        /// The _request identifier
        /// </summary>
        private const string RequestId = "SetBruteForcePolicy";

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
        /// Initializes a new instance of the <see cref="SetBruteForcePolicy"/> class.
        /// </summary>
        /// <param name="kernel">The kernel.</param>
        /// <param name="ownerProtocol">The owner protocol.</param>
        /// <param name="communicationCallback">The communication callback.</param>
        /// <param name="securityManager">The security manager.</param>
        public SetBruteForcePolicy(IKernel kernel, Protocol ownerProtocol,
            ModbusSecurityManager.SendRequestCallback communicationCallback, ModbusSecurityManager securityManager)
            : base(RequestId, ownerProtocol, kernel)
        {
            // No checks here; Execute tests the callback, and any exception from the manager is
            // caught.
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
            // Sent as the channel unless the first nested entry is a boxed uint.
            uint channelId = uint.MaxValue;

            try
            {
                if (_sendCommunicationCallback != null)
                {
                    if (arguments != null && arguments.Length != 0)
                    {
                        // Expects the payload wrapped in an object[] as the first argument; a bare
                        // model is ignored and the result is false.
                        var bruteForceData = arguments[0] as object[];
                        if (bruteForceData != null)
                        {
                            // An empty nested array throws IndexOutOfRangeException here; it is
                            // swallowed and gives false.
                            var arguementObject = bruteForceData[0];
                            if ((arguementObject is uint))
                            {
                                var channelIdValue = (uint)arguementObject;
                                channelId = channelIdValue;
                            }

                            // Accepts either [model] or [channel, model], so the model may sit at
                            // index 0 or 1.
                            if (bruteForceData[0] is BruteForceDataModel ||
                                (bruteForceData.Length > 1 && bruteForceData[1] is BruteForceDataModel))
                            {
                                // Index 0 is tried first, so with [model] the channel stays at
                                // uint.MaxValue.
                                var bruteForceDataModelData = (bruteForceData[0] as BruteForceDataModel) ??
                                                              (bruteForceData[1] as BruteForceDataModel);
                                if (bruteForceDataModelData != null)
                                {
                                    ushort maxLoginAttempts = bruteForceDataModelData.MaxLoginAttempt;
                                    uint bruteForceLockDuration = bruteForceDataModelData.LockDuration;
                                    ushort numberOfPasswordAttempt = bruteForceDataModelData.NumberOfPasswordAttempts;

                                    if (_modbusSecurityManager.SetBruteForcePolicy(_sendCommunicationCallback, channelId,
                                            maxLoginAttempts, bruteForceLockDuration, numberOfPasswordAttempt) ==
                                        ModbusSecurityManager.E_SECURITY_CODE.OK)
                                    {
                                        result = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }

            // Always a single bool; exceptions and invalid layouts both give false.
            return new object[] { result};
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
