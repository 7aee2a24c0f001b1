/*
 * Clears session data through ModbusSecurityManager.ResetSessionData. Execute returns a
 * one-element array holding a nullable flag. Native encode and decode return null, and the
 * arguments are ignored.
 */
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using RENLAVO.ProtMgr.Communication;
using QuaveFen;
using System.Security;
using Tools.CyberSecurity;

namespace CALSecureCommunication.Handshake_Access
{
    public class ResetSessionRequest : Request
    {
        #region Constants
        private const string RequestId = "ResetSessionData";
        #endregion

        #region Fields
        private readonly ModbusSecurityManager.SendRequestCallback _sendCommunicationCallback;
        private readonly ModbusSecurityManager _modbusSecurityManager;
        #endregion
        public ResetSessionRequest(IKernel kernel, Protocol ownerProtocol, ModbusSecurityManager.SendRequestCallback communicationCallback,
            ModbusSecurityManager securityManager) : base(RequestId, ownerProtocol, kernel)
        {
            _sendCommunicationCallback = communicationCallback;
            _modbusSecurityManager = securityManager;
        }

        /// <summary>
        /// Calls the service to be able to ResetSessionData 
        /// </summary>
        /// <param name="arguments"></param>
        /// <returns></returns>
        public override object[] Execute(params object[] arguments)
        {
            // Tri-state only in type: it is null when the callback is null or the manager returns
            // any non-OK code, and true on OK. False is never set.
            bool? sessionReset = null;
            if (_sendCommunicationCallback != null)
            {
                // ResetSessionData takes no callback. The callback check above only decides
                // whether the reset runs at all.
                var syncResult = _modbusSecurityManager.ResetSessionData();

                if (syncResult == ModbusSecurityManager.E_SECURITY_CODE.SECURITY_CODE_OK)
                {
                    sessionReset = true;
                }
            }
            return new object[] { sessionReset };
        }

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
