/*
 * Sets the fault-reset flag on the shared command status when the service runs. It reports, in a
 * one-element result array, whether that status object was present.
 */
using System;
using ArchitectureLayer.Architecture;
using CommonDtmServiceBase;

namespace CommonDtmServices.ControlPanel
{
    public class ResetCommandService : CommandBaseService
    {
        public const string ServiceId = "ResetCommandService";

        public ResetCommandService(IArchitectureElement serviceOwner) : base(ResetCommandService.ServiceId, serviceOwner)
        {
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            var serviceStatus = true;
            try
            {
                if (this.CommandStatus != null)
                {
                    this.CommandStatus.IsFaultResetCommandActive = true;
                }
                else
                {
                    // A missing CommandStatus is the only case that reports false, and nothing is
                    // set then.
                    serviceStatus = false;
                }
            }
            catch(Exception ex)
            {

            }

            return new object[] { serviceStatus };
        }
    }
}
