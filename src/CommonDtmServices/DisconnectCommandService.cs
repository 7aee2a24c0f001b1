/*
 * Disconnects by sending UnlockDevice when the port is present, not in timeout, and IsOnline is
 * true. A true reply clears the command-active flag and the forced-local command-state attribute
 * that CommandBackGroundService sets.
 */
using ArchitectureLayer.Architecture;
using System;
using CommonDtmServiceBase;

namespace CommonDtmServices
{
    /// <summary>
    /// Service to DisConnect from device
    /// </summary>
    public class DisconnectCommandService : CommandBaseService
    {
        public new const string ServiceId = "DisconnectCommandService";
        public DisconnectCommandService(IArchitectureElement serviceOwner)
            : base(ServiceId, serviceOwner)
        {
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            bool success = false;
            try
            {
                // A failed precondition, a false or malformed reply, or an exception returns
                // false.
                if (ProtocolsManagerPort != null && !ProtocolsManagerPort.IsInTimeout() && IsOnline())
                {
                    object[] result = ProtocolsManagerPort.ExecuteCommunicationService("UnlockDevice", null);
                    if (result != null && result.Length >= 1 && (result[0] is bool) && (bool)result[0])
                    {
                        if (CommandStatus != null)
                        {
                            CommandStatus.IsCommandActive = false;
                            // Cleared only when CommandStatus exists; success below does not
                            // depend on it.
                            ExtraDataParameterMgrPort?.GetModel("Environment")?.GetConfiguration("ATVCommandState")?.GetParameter("State_LocalForcingActive")?.GetAttribute("command.state")?.ChangeFrom(this, false, true);
                        }
                        success = true;
                    }
                }
            }
            catch (Exception e)
            {
            }

            return new object[] { success };
        }
    }
}
