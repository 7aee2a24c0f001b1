/*
 * Stops the motor by clearing the run flag in the shared status, which the next background write
 * sends to the drive. Unlike the coast-stop service, it sets no other flag.
 */
using System;
using ArchitectureLayer.Architecture;

namespace Ats48PlusCommandServices
{
    public class StopCommandService : CommandBaseService
    {
        #region Fields

        public const string ServiceId = "StopCommandService";

        #endregion

        #region Constructor

        public StopCommandService(IArchitectureElement serviceOwner) : base(ServiceId, serviceOwner)
        {

        }

        #endregion

        #region Methods

        protected override object[] DoExecute(params object[] arguments)
        {
            bool result = true;
            try
            {
                if (CommandStatus != null)
                {
                    CommandStatus.IsRunCommandActive = false;
                }
                else
                {
                    // Returns false only when the shared status is unavailable; an exception still
                    // reports true.
                    result = false;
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
