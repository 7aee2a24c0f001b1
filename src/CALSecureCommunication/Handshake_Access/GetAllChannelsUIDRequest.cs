/*
 * Reads the device's channel list through ModbusSecurityManager.GetAllChannelsUID. Each returned
 * ChannelDescription is copied into a ChannelDetails carrying slot, channel UID, model ID and
 * protocol ID. Execute ignores its arguments and returns a one-element array holding the list. The
 * list is null when the callback is missing or the manager reports any code other than
 * SECURITY_CODE_OK. Native encode and decode return null.
 */
using System.Collections.Generic;
using ArchitectureLayer.Architecture;
using RENLAVO.ProtMgr.Communication;
using QuaveFen;
using Tools.CyberSecurity;

namespace CALSecureCommunication.Handshake_Access
{
    /// <summary>
    /// Gets all the channels uid along with model id and protocol Id from the device.
    /// </summary>
    public class GetAllChannelsUIDRequest : Request
    {
        #region Constants
        private const string RequestId = "GetAllChannelsUID";
        #endregion

        #region Fields
        private readonly ModbusSecurityManager.SendRequestCallback _sendCommunicationCallback;
        private readonly ModbusSecurityManager _modbusSecurityManager;
        #endregion
        public GetAllChannelsUIDRequest(IKernel kernel, Protocol ownerProtocol, ModbusSecurityManager.SendRequestCallback communicationCallback,
            ModbusSecurityManager securityManager) : base(RequestId, ownerProtocol, kernel)
        {
            _sendCommunicationCallback = communicationCallback;
            _modbusSecurityManager = securityManager;
        }

        /// <summary>
        /// Calls the service to be able to GetAllChannels 
        /// </summary>
        /// <param name="arguments"></param>
        /// <returns></returns>
        public override object[] Execute(params object[] arguments)
        {
            // Stays null on failure, so callers can tell a failed read (null) from a device that
            // reports no channels (an empty list).
            List<ChannelDetails> receivedMessage = null;
            // The && short-circuits, so with a null callback the manager is not called at all.
            if (_sendCommunicationCallback != null &&
                _modbusSecurityManager.GetAllChannelsUID(_sendCommunicationCallback, out List<ModbusSecurityManager.ChannelDescription> channelDescriptions) == ModbusSecurityManager.E_SECURITY_CODE.SECURITY_CODE_OK)
            {
                receivedMessage = new List<ChannelDetails>();
                // Adds one entry per description in the order the manager returned them; nothing
                // is filtered or sorted.
                foreach (var channelInfo in channelDescriptions)
                {
                    var channel = new ChannelDetails
                    {
                        SlotId = channelInfo.SlotID,
                        ChannelUid = channelInfo.ChannelUID,
                        ModelId = channelInfo.ModelID,
                        ProtocolId = channelInfo.ProtocolID
                    };
                    receivedMessage.Add(channel);
                }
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
