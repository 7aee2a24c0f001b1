/*
 * Toggles second-motor selection in the shared command status, but only while the environment
 * reports the device as synchronized. The change reaches the drive with the background service's
 * next write.
 */
using ArchitectureLayer.Architecture;
using System;

namespace Ats48PlusCommandServices
{
    public class CommandMotor2Service : CommandBaseService
    {
        #region Fields

        public const string ServiceId = "Motor2CommandService";

        #endregion

        #region Constructor

        public CommandMotor2Service(IArchitectureElement serviceOwner) : base(ServiceId, serviceOwner)
        {

        }

        #endregion

        #region Methods

        protected override object[] DoExecute(params object[] arguments)
        {
            bool result = false;
            try
            {
                if (IsOnline() && CommandStatus != null)
                {
                    // This is a toggle, so two calls return the selection to its previous state.
                    // The result stays false when offline, when the status is missing, or when an
                    // exception occurs.
                    CommandStatus.IsSecondMotorCommandActive = !CommandStatus.IsSecondMotorCommandActive;
                    result = true;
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
