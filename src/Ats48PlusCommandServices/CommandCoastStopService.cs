/*
 * Requests a coast-to-stop by setting that flag and clearing the run flag in the shared command
 * status. Nothing is sent here; the background service carries the flags to the drive on its next
 * write.
 */
using ArchitectureLayer.Architecture;
using System;

namespace Ats48PlusCommandServices
{
    public class CommandCoastStopService : CommandBaseService
    {
        #region Fields

        public const string ServiceId = "CoastStopCommandService";

        #endregion

        #region Constructor

        public CommandCoastStopService(IArchitectureElement serviceOwner) : base(ServiceId, serviceOwner)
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
                    // Commands asigments
                    CommandStatus.IsCoastToStopCommandActive = true;
                    // Clearing run in the same step keeps the next write from carrying both run
                    // and coast-to-stop.
                    CommandStatus.IsRunCommandActive = false;
                }
                else
                {
                    // Returns false only when the shared status cannot be obtained. An exception
                    // while setting the flags still returns true.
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
