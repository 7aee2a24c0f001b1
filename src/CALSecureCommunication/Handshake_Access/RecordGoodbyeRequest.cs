/*
 * Calls ModbusSecurityManager.RecordGoodbye through the send callback and reports whether it
 * returned SECURITY_CODE_OK. Execute ignores its arguments and returns a one-element array holding
 * that flag. Native encode and decode return null.
 */
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using RENLAVO.ProtMgr.Communication;
using QuaveFen;
using System.Security;
using Tools.CyberSecurity;

namespace CALSecureCommunication.Handshake_Access
{
    public class RecordGoodbyeRequest : Request
    {
        #region Constants

        private const string RequestId = "RecordGoodbye";

        #endregion
        #region Fields
        private readonly ModbusSecurityManager.SendRequestCallback _sendCommunicationCallback;
        private readonly ModbusSecurityManager _modbusSecurityManager;
        #endregion

        public RecordGoodbyeRequest(IKernel kernel, Protocol ownerProtocol, ModbusSecurityManager.SendRequestCallback communicationCallback,
            ModbusSecurityManager securityManager) : base(RequestId, ownerProtocol, kernel)
        {
            _sendCommunicationCallback = communicationCallback;
            _modbusSecurityManager = securityManager;
        }

        public override byte[] EncodeInNativeFormat(params object[] arguments)
        {
            return null;
        }

        public override object[] DecodeFromNativeFormat(byte[] response)
        {
            return null;
        }

        /// <summary>
        /// Calls the service to be able to RecordGoodbye 
        /// </summary>
        /// <param name="arguments"></param>
        /// <returns></returns>
        public override object[] Execute(params object[] arguments)
        {
            bool success = false;
            // Only the callback gates the call, since there are no arguments to check. With a null
            // callback the result is false without contacting the manager.
            if (_sendCommunicationCallback != null)
            {
                var syncResult = _modbusSecurityManager.RecordGoodbye(_sendCommunicationCallback);

                if (syncResult == ModbusSecurityManager.E_SECURITY_CODE.SECURITY_CODE_OK)
                {
                    success = true;
                }
            }
            // The manager's code is not returned, so a caller sees only true or false.
            return new object[] { success };
        }
    }
}
