/*
 * Counterpart of the forward command: it sets the reverse flag on the CommandStatus inherited from
 * CommandBaseService and returns the outcome as a one-element boolean array.
 */
using System;
using ArchitectureLayer.Architecture;
using CommonDtmServiceBase;

namespace CommonDtmServices.ControlPanel
{
    public class ReverseCommandService : CommandBaseService
    {
        #region Constant

        private const string ServiceId = "ReverseCommandService";

        #endregion

        public ReverseCommandService(IArchitectureElement serviceOwner)
            : base(ServiceId, serviceOwner)
        {

        }

        /// <summary>
        /// A null CommandStatus yields { false }. Exceptions are swallowed, so a throw from the
        /// flag setter still returns { true }.
        /// </summary>
        protected override object[] DoExecute(params object[] arguments)
        {
            bool result = true;

            try
            {
                if (CommandStatus != null)
                {
                    CommandStatus.IsReverseCommandActive = true;
                }
                else
                {
                    result = false;
                }
            }
            catch (Exception)
            {
                // ignored
            }

            return new object[] { result };
        }
    }
}
