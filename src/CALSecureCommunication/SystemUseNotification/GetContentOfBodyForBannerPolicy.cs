/*
 * A request that asks ModbusSecurityManager for the body text of the banner policy and returns
 * that text together with the status code. The native encode and decode hooks return null. All the
 * work happens in Execute, which does not read its arguments.
 */
using System;
using ArchitectureLayer.Architecture;
using RENLAVO.ProtMgr.Communication;
using static QuaveFen.ModbusSecurityManager;

namespace CALSecureCommunication.SystemUseNotification
{
    public class GetContentOfBodyForBannerPolicy : Request
    {
        const string RequestId = "GetContentOfBodyForBannerPolicy";
        /// <summary>
        /// Both dependencies are stored without checks. When either one is null, Execute skips the
        /// manager call instead of throwing.
        /// </summary>
        private readonly SendRequestCallback _sendCommunicationCallback;
        private readonly ModbusSecurityManager _modbusSecurityManager;
        
        public GetContentOfBodyForBannerPolicy(IKernel kernel,
                                        Protocol ownerProtocol,
                                        SendRequestCallback communicationCallback,
                                        ModbusSecurityManager securityManager)
            : base(RequestId, ownerProtocol, kernel)
        {
            _sendCommunicationCallback = communicationCallback;
            _modbusSecurityManager = securityManager;
        }

        public override byte[] EncodeInNativeFormat(params object[] arguments)
        {
            //Not implemented as this not uses the Native Secure Format
            return null;
        }

        public override object[] DecodeFromNativeFormat(byte[] response)
        {
            //Not implemented as this not uses the Native Secure Format
            return null;
        }

        public override object[] Execute(params object[] arguments)
        {
            // Because these start at OK and an empty string, a skipped call returns OK with empty
            // text. An exception from the manager leaves securityCode at OK.
            var securityCode = E_SECURITY_CODE.OK;
            var contentBody = String.Empty;
            
            try
            {
                if (_sendCommunicationCallback != null && _modbusSecurityManager != null)
                {
                    securityCode = _modbusSecurityManager.GetContentOfBodyForBannerPolicy(_sendCommunicationCallback, out contentBody);
                }
            }
            catch (Exception)
            {
            }

            // Always two elements: index 0 holds the E_SECURITY_CODE and index 1 holds the body
            // text.
            return new object[2]{securityCode,contentBody};
        }
    }
}
