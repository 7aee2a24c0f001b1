/*
 * Turns the port configuration read by the base service into a lookup from each interface to a
 * PortHeader holding the interface's name and a channel id. DoExecute runs the base read and takes
 * its first element as a Configuration. It then passes that to GetInterfaceNameAndChannelId, which
 * matches each interface to a channel detail by ModelId.
 */
using ArchitectureLayer.Services;
using CommonDtmShared.BruteForceMitigationAndSessionTimeOut.Model;
using CommonDtmShared.PortsAndServices.Models.ProductConfiguration;
using CommonDtmServiceBase;
using RENLAVO.SysDev.Architecture;
using System.Collections.Generic;
using Tools.CyberSecurity;

namespace CommonDtmServices.BruteForceMitigationAndSessionTimeOut
{
    /// <summary>
    /// ReadPortHeaderService class
    /// </summary>
    public class ReadPortHeaderService : ReadPortsConfigurationServiceBase
    {
        private const string ServiceId = "ReadPortHeaderService";
        private readonly IDeviceBrick _ownerDeviceBrick;
        public ReadPortHeaderService(IServiceOwner serviceOwner) : base(ServiceId, serviceOwner)
        {
            _ownerDeviceBrick = serviceOwner as IDeviceBrick;
        }

        /// <summary>
        /// Reads all ethernet ports and gets the port header
        /// </summary>
        /// <returns>The port header</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            // Stays null when the base read returns nothing or its first element is not a
            // Configuration, so callers get null rather than an empty array.
            object[] result = null;
            object[] commandResult = base.DoExecute();
            if (commandResult != null && commandResult.Length > 0)
            {
                if (commandResult[0] is Configuration configuration)
                {
                    // The dictionary is returned as the single element of the result array.
                    result = new object[] { GetInterfaceNameAndChannelId(configuration) };
                }
            }
            return result;
        }

        private Dictionary<Interface, PortHeader> GetInterfaceNameAndChannelId(Configuration rootConfiguration)
        {
            Dictionary<Interface, PortHeader> dicInterfaceToPortHeader = new Dictionary<Interface, PortHeader>();
            foreach (Interface interfaceItem in rootConfiguration.Interfaces.Interface)
            {
                PortHeader portHeader = new PortHeader();
                portHeader.Name = interfaceItem.Name;

                // Find returns the first channel whose ModelId equals the interface's, or null
                // when none does.
                ChannelDetails channelHeader = AllChannelDetailsList.Find(channel => channel.ModelId.Equals(interfaceItem.ModelId));
                // Interfaces without a matching channel are dropped. For example, three interfaces
                // where only two ModelIds are known yield a dictionary of two entries.
                if (channelHeader != null)
                {
                    portHeader.ChannelId = channelHeader.ChannelUid;
                    // Add throws if a key equal to this interface was already added.
                    dicInterfaceToPortHeader.Add(interfaceItem, portHeader);
                }
            }

            return dicInterfaceToPortHeader;
        }
    }
}
