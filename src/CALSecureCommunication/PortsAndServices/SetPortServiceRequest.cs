/*
 * Changes one service on one channel by sending a ServiceDataModel's channel ID, service ID and
 * status to ModbusSecurityManager.SetService. The manager's code is folded into a nullable flag
 * returned in a one-element array. Native encode and decode return null.
 */
using System;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using RENLAVO.ProtMgr.Communication;
using QuaveFen;
using Tools.CyberSecurity;

namespace CALSecureCommunication.PortsAndServices
{
    /// <summary>
    /// WriteOperation marks this request, unlike GetPortServicesRequest which only reads.
    /// </summary>
    [WriteOperation]
    public class SetPortServiceRequest : Request
    {
        #region Constants

        private const string RequestId = "SetPortServiceRequest";

        #endregion
        #region Fields
        private readonly ModbusSecurityManager.SendRequestCallback _sendCommunicationCallback;
        private readonly ModbusSecurityManager _modbusSecurityManager;
        #endregion
        public SetPortServiceRequest(IKernel kernel, Protocol ownerProtocol, ModbusSecurityManager.SendRequestCallback communicationCallback,
            ModbusSecurityManager securityManager) : base(RequestId, ownerProtocol, kernel)
        {
            _sendCommunicationCallback = communicationCallback;
            _modbusSecurityManager = securityManager;
        }

        /// <summary>
        /// Calls the service to be able to SetPortServiceRequest 
        /// </summary>
        /// <param name="arguments"></param>
        /// <returns></returns>
        public override object[] Execute(params object[] arguments)
        {
            // There are three results. It is true when the manager reports the service
            // unauthorised for the current user role, and null when it reports it authorised. It
            // is false for any other code, a skipped call or an exception.
            bool? serviceLockStatus = false;
            try
            {
                if (_sendCommunicationCallback != null && arguments != null && arguments.Length > 0)
                {
                    // A non-ServiceDataModel argument becomes null and skips the call, leaving
                    // false.
                    var serviceDataModel = arguments[0] as ServiceDataModel;
                    if (serviceDataModel != null)
                    {
                        // Id and Status are converted with Convert.ToUInt16. A numeric value
                        // outside 0..65535, such as 70000 or -1, throws OverflowException, which
                        // the catch turns into false.
                        var serviceLockResult = _modbusSecurityManager.SetService(_sendCommunicationCallback, serviceDataModel.ChannelId,
                            Convert.ToUInt16(serviceDataModel.Id), Convert.ToUInt16(serviceDataModel.Status));
                        if ((serviceLockResult == ModbusSecurityManager.E_SECURITY_CODE.SECURITY_CODE_SERVICE_IS_UNAUTHORISED_TO_MODIFY_FROM_CURRENT_USER_ROLE))
                        {
                            serviceLockStatus = true;
                        }
                        else if ((serviceLockResult == ModbusSecurityManager.E_SECURITY_CODE.SECURITY_CODE_SERVICE_IS_AUTHORISED_TO_MODIFY_FROM_CURRENT_USER_ROLE))
                        {
                            serviceLockStatus = null;
                        }
                    }
                }
            }
            catch (Exception)
            {
                //Doing nothing simply return operation result as false.
            }
            return new object[] { serviceLockStatus};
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
