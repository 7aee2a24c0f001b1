/*
 * Lists the services of one channel through ModbusSecurityManager.GetAllServices and maps each one
 * into a ServiceDataModel tagged with that channel UID. Execute needs a boxed uint channel UID as
 * its first argument. It returns a one-element array holding the list, or null on any failure.
 * Native encode and decode return null.
 */
using System;
using System.Collections.Generic;
using ArchitectureLayer.Architecture;
using RENLAVO.ProtMgr.Communication;
using QuaveFen;
using Tools.CyberSecurity;

namespace CALSecureCommunication.PortsAndServices
{
    /// <summary>
    /// Get services status for the specified channel.
    /// </summary>
    public class GetPortServicesRequest : Request
    {
        #region Constants
        private const string RequestId = "GetPortServicesRequest";
        #endregion

        #region Fields
        private readonly ModbusSecurityManager.SendRequestCallback _sendCommunicationCallback;
        private readonly ModbusSecurityManager _modbusSecurityManager;
        #endregion
        public GetPortServicesRequest(IKernel kernel, Protocol ownerProtocol, ModbusSecurityManager.SendRequestCallback communicationCallback,
            ModbusSecurityManager securityManager) : base(RequestId, ownerProtocol, kernel)
        {
            _sendCommunicationCallback = communicationCallback;
            _modbusSecurityManager = securityManager;
        }

        /// <summary>
        /// Calls the service to be able to GetPortServicesRequest 
        /// </summary>
        /// <param name="arguments"></param>
        /// <returns></returns>
        public override object[] Execute(params object[] arguments)
        {
            // Null covers every failure: a missing callback, missing or wrong-typed arguments, a
            // non-OK code, or an exception.
            List<ServiceDataModel> receivedMessage = null;
            // Any exception is swallowed. If it is thrown partway through the loop,
            // receivedMessage may already hold a partly filled list, which is then returned.
            try
            {
                if (_sendCommunicationCallback != null && arguments != null && arguments.Length > 0)
                {
                    var channelUid = arguments[0];
                    // A non-uint argument, such as a boxed int, skips the call rather than
                    // throwing.
                    if (channelUid is uint)
                    {
                        var ChannelUid = (uint)channelUid;
                        List<ModbusSecurityManager.Services> portServices;
                        var result = _modbusSecurityManager.GetAllServices(_sendCommunicationCallback, ChannelUid, out portServices);
                        // On OK each service becomes one model, in the manager's order, so an
                        // empty service list yields an empty, non-null list.
                        if (result == ModbusSecurityManager.E_SECURITY_CODE.SECURITY_CODE_OK)
                        {
                            receivedMessage = new List<ServiceDataModel>();
                            foreach (var portService in  portServices)
                            {
                                // Status takes the service's Authorized value and IsServiceLocked
                                // takes its Status value. ChannelId is the requested UID, the same
                                // for every entry. SetPortServiceRequest sends the model's Id and
                                // Status back to the device.
                                var receiveddata = new ServiceDataModel
                                {
                                    Id = portService.Id,
                                    ChannelId = ChannelUid,
                                    Status =  portService.Authorized,
                                    IsServiceLocked = portService.Status,
                                };
                                receivedMessage.Add(receiveddata);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                //Doing nothing simply return operation result.
            }
            return new object[] { receivedMessage };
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
