/*
 * Requests a fault reset by setting its flag in the shared status. The background service sends
 * the flag once and then clears it, so a call leads to one reset being sent rather than a standing
 * command.
 */
using ArchitectureLayer.Architecture;
using System;

namespace Ats48PlusCommandServices
{
    public class ResetCommandService : CommandBaseService
    {
        #region Fields

        public const string ServiceId = "ResetCommandService";

        #endregion

        #region Constructor

        public ResetCommandService(IArchitectureElement serviceOwner) : base(ServiceId, serviceOwner)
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
                    // Command assigment
                    CommandStatus.IsFaultResetCommandActive = true;
                }
                else
                {
                    // Returns false only when the shared status is unavailable; an exception while
                    // setting the flag still returns true.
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
