/*
 * Releases command of the drive by sending UnlockDevice, but only when the protocols manager
 * exists, is not in timeout, and the environment reports the device as synchronized. On success it
 * clears IsCommandActive and sets the local-forcing attribute to false, using the same lookup as
 * the background service. The published forcing state is thus cleared together with command
 * ownership.
 */
using ArchitectureLayer.Architecture;
using System;

namespace Ats48PlusCommandServices
{
    public class DisconnectCommandService : CommandBaseService
    {
        #region Fields

        public const string ServiceId = "DisconnectCommandService";

        #endregion

        #region Constructor

        public DisconnectCommandService(IArchitectureElement serviceOwner) : base(ServiceId, serviceOwner)
        {

        }

        #endregion

        #region Methods

        protected override object[] DoExecute(params object[] arguments)
        {
            var result = false;

            try
            {
                if (ProtocolsManagerPort != null && !ProtocolsManagerPort.IsInTimeout() && IsOnline())
                {
                    // Close connection
                    object[] connectResult = ProtocolsManagerPort.ExecuteCommunicationService("UnlockDevice", null);
                    // Uses the same acceptance rule as connecting: the first element must be a
                    // bool that is true. Anything else leaves the result false.
                    if (connectResult != null && connectResult[0] is bool && (bool)connectResult[0])
                    {
                        if (CommandStatus != null)
                        {
                            CommandStatus.IsCommandActive = false;
                            var environmentModel = ExtraDataParameterMgrPort?.GetModel("Environment");
                            var _forcedLocalAttribute = environmentModel?.GetConfiguration("ATVCommandState")?.GetParameter("State_LocalForcingActive")?.GetAttribute("command.state");
                            _forcedLocalAttribute?.ChangeFrom(this, false, true);
                        }
                        // Success depends only on the unlock. A missing status object or attribute
                        // does not change the result.
                        result = true;
                    }
                }
            }
            catch (Exception)
            {
            }
           
            return new object[] { result };
        }

        #endregion
    }
}
