using System;
using ArchitectureLayer.Architecture;
using CommonDtmServiceBase;

namespace CommonDtmServices.ControlPanel
{
    /// <summary>
    /// Stops commands service class
    /// </summary>
    public class StopCommandService : CommandBaseService
    {
        public const string ServiceId = "StopCommandService";

        /// <summary>
        /// Initializes a new instance of the <see cref="StopCommandService" /> class.
        /// </summary>
        /// <param name="serviceOwner">Service Owner</param>
        public StopCommandService(IArchitectureElement serviceOwner) : base(StopCommandService.ServiceId, serviceOwner)
        {
        }

        /// <summary>
        /// Performs a service driven business logic
        /// </summary>
        /// <param name="arguments">Arguments object array in-case to pass any parameters.
        /// If no arguments is needed then pass null</param>
        /// <returns>Return a statuses as object array containing bool, string, Enum Types</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            var serviceStatus = true;

            try
            {
                // A missing command status gives false; otherwise stopping only clears the run
                // flag.
                if (this.CommandStatus != null)
                {
                    // Clears the same flag RunCommandService sets, so a stop cancels a pending
                    // run.
                    this.CommandStatus.IsRunCommandActive = false;
                }
                else
                {
                    serviceStatus = false;
                }
            }
            catch(Exception ex)
            {

            }
            

            // A swallowed exception still yields true.
            return new object[] { serviceStatus };
        }
    }
}
