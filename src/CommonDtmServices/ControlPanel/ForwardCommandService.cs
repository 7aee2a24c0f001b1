/*
 * Clears the reverse flag on the inherited CommandStatus so commands run forward, and reports the
 * outcome as a one-element boolean array.
 */
using System;
using ArchitectureLayer.Architecture;
using CommonDtmServiceBase;

namespace CommonDtmServices.ControlPanel
{
    public class ForwardCommandService : CommandBaseService
    {
        public const string ServiceId = "ForwardCommandService";

        public ForwardCommandService(IArchitectureElement serviceOwner) : base(ServiceId, serviceOwner)
        {
        }

        /// <summary>
        /// Returns { false } when CommandStatus is null. Any exception while setting the flag is
        /// swallowed, and the result then stays { true }.
        /// </summary>
        protected override object[] DoExecute(params object[] arguments)
        {
            bool result = true;

            try
            {
                if (CommandStatus != null)
                {
                    CommandStatus.IsReverseCommandActive = false;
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
