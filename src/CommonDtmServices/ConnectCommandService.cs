/*
 * Connects by first querying GetCommandStatus and, if the reply's first element is a bool of any
 * value, sending LockDevice. A true lock reply marks CommandStatus as command-active and returns
 * true.
 */
using ArchitectureLayer.Architecture;
using System;
using CommonDtmServiceBase;

namespace CommonDtmServices
{
    /// <summary>
    /// Service to Connect to device
    /// </summary>
    public class ConnectCommandService : CommandBaseService
    {
        public new const string ServiceId = "ConnectCommandService";

        public ConnectCommandService(IArchitectureElement serviceOwner)
            : base(ServiceId, serviceOwner)
        {
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            bool success = false;
            try
            {
                // A missing port or a port in timeout returns false without any request;
                // exceptions also return false.
                if (ProtocolsManagerPort != null && !ProtocolsManagerPort.IsInTimeout())
                {
                    object[] result = ProtocolsManagerPort.ExecuteCommunicationService("GetCommandStatus", null);
                    if (result!= null && result.Length >= 1 && (result[0] is bool))
                    {
                        // Both the type and the value of the lock reply are checked, so a false
                        // reply does not count as success.
                        var results = ProtocolsManagerPort.ExecuteCommunicationService("LockDevice", null);
                        if (results != null && results.Length >= 1 && (results[0] is bool) && (bool)results[0])
                        {
                            success = true;
                            // Success does not depend on CommandStatus; when it is null the lock
                            // still counts, but no flag is set.
                            if (CommandStatus != null)
                            {
                                CommandStatus.IsCommandActive = true;
                            }
                        }
                    }
                }
            }
            catch ( Exception e)
            {
            }
            return new object[] { success };
        }

        
    }
}
