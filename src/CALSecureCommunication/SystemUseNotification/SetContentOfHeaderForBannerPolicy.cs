/*
 * Writes the header text of the system-use banner policy by passing a
 * SystemUseNotificationDataModel's header fields to
 * ModbusSecurityManager.SetContentOfHeaderForBannerPolicy. Execute returns a one-element array
 * holding the manager's security code. Native encode and decode return null.
 * SetContentOfBodyForBannerPolicy handles the body fields of the same model the same way.
 */
using System;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using RENLAVO.ProtMgr.Communication;
using QuaveFen;
using Tools.CyberSecurity;

namespace CALSecureCommunication.SystemUseNotification
{
    /// <summary>
    /// Carries WriteOperation, like the body banner request and the port service setter.
    /// </summary>
    [WriteOperation]
    public class SetContentOfHeaderForBannerPolicy : Request
    {
        #region Constants

        private const string RequestId = "SetContentOfHeaderForBannerPolicy";

        #endregion
        #region Fields
        /// <summary>
        /// Set once in the constructor; both fields are null-checked in Execute before any call.
        /// </summary>
        private readonly ModbusSecurityManager.SendRequestCallback _sendCommunicationCallback;
        private readonly ModbusSecurityManager _modbusSecurityManager;
        #endregion

        public SetContentOfHeaderForBannerPolicy(IKernel kernel, Protocol ownerProtocol, ModbusSecurityManager.SendRequestCallback communicationCallback,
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
        /// Calls the service to be able to SetContentOfHeaderForBannerPolicy 
        /// </summary>
        /// <param name="arguments"></param>
        /// <returns></returns>
        public override object[] Execute(params object[] arguments)
        {
            // Left as SECURITY_CODE_OK when the call is skipped, so callers cannot tell a skipped
            // write from an accepted one by the code alone.
            var setContentOfHeaderForBannerPolicy = ModbusSecurityManager.E_SECURITY_CODE.SECURITY_CODE_OK;
            try
            {
                // Checks the callback, the manager and the argument count; failing any of them
                // skips the write.
                if (_sendCommunicationCallback != null && _modbusSecurityManager != null && arguments != null && arguments.Length > 0)
                {
                    // The body fields of the model are ignored here. A wrong-typed argument
                    // becomes null and skips the call.
                    var valueObj = arguments[0] as SystemUseNotificationDataModel;
                    if (valueObj != null)
                    {
                        // Only the header fields of the model are used here. An exception from
                        // this call is reported as SECURITY_MODBUS_EXCEPTION_CATCHED.
                        setContentOfHeaderForBannerPolicy = _modbusSecurityManager.SetContentOfHeaderForBannerPolicy(_sendCommunicationCallback, valueObj.BannerPolicyHeaderContent,
                        valueObj.IsDefaultHeaderBannerPolicy, valueObj.IsUTFHeaderContent);
                    }
                }
            }
            catch (Exception)
            {
                // The caught exception itself is discarded; only this code reaches the caller.
                setContentOfHeaderForBannerPolicy = ModbusSecurityManager.E_SECURITY_CODE.SECURITY_MODBUS_EXCEPTION_CATCHED;
            }
            return new object[] { setContentOfHeaderForBannerPolicy };
        }
    }
}
