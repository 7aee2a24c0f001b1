/*
 * Requests the motor to run by setting the run flag in the shared status, which the background
 * service sends on its next write. It leaves any coast-to-stop request unchanged.
 */
using ArchitectureLayer.Architecture;
using System;

namespace Ats48PlusCommandServices
{
    public class RunCommandService : CommandBaseService
    {
        #region Fields

        public const string ServiceId = "RunCommandService";

        #endregion

        #region Constructor

        public RunCommandService(IArchitectureElement serviceOwner) : base(ServiceId, serviceOwner)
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
                    CommandStatus.IsRunCommandActive = true;
                }
                else
                {
                    // Returns false only when no status object can be obtained; an exception still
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
