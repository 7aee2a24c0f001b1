/*
 * Takes command of the drive. When the protocols manager is present and not in timeout, it asks
 * GetCommandStatus and sends LockDevice only if that answer is true. A successful lock sets
 * IsCommandActive in the shared status, which the background service requires before it reports
 * local forcing as active.
 */
using ArchitectureLayer.Architecture;
using System;

namespace Ats48PlusCommandServices
{
    public class ConnectCommandService : CommandBaseService
    {
        #region Fields

        public const string ServiceId = "ConnectCommandService";

        #endregion

        #region Constructor

        public ConnectCommandService(IArchitectureElement serviceOwner) : base(ServiceId, serviceOwner)
        {

        }

        #endregion

        #region Methods

        protected override object[] DoExecute(params object[] arguments)
        {
            var result = false;

            try
            {
                if (ProtocolsManagerPort != null && !ProtocolsManagerPort.IsInTimeout())
                {
                    object[] statusResult = ProtocolsManagerPort.ExecuteCommunicationService("GetCommandStatus", null);
                    // A null array, a non-bool first element or false all count as refusal. An
                    // empty array throws, the exception is caught, and the result is false.
                    if (statusResult != null && statusResult[0] is bool && (bool)statusResult[0])
                    {
                        // Open connection
                        object[] connectResult = ProtocolsManagerPort.ExecuteCommunicationService("LockDevice", null);
                        if (connectResult != null && connectResult[0] is bool && (bool)connectResult[0])
                        {
                            result = true;
                            if (CommandStatus != null)
                            {
                                // When the status object is unavailable the call still reports
                                // success, because the lock itself succeeded.
                                CommandStatus.IsCommandActive = true;
                            }
                        }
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
