using System;
using ArchitectureLayer.Architecture;
using CommonDtmServiceBase;

namespace CommonDtmServices.ControlPanel
{
    /// <summary>
    /// Run Comamnd Service Class
    /// </summary>
    public class RunCommandService : CommandBaseService
    {
        public const string ServiceId = "RunCommandService";

        /// <summary>
        /// Initializes a new instance of the <see cref="RunCommandService" /> class.
        /// </summary>
        /// <param name="serviceOwner">Service Owner</param>
        public RunCommandService(IArchitectureElement serviceOwner) : base(RunCommandService.ServiceId, serviceOwner)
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
                // Without a command status nothing is set and false is returned.
                if (this.CommandStatus != null)
                {
                    // The flag is only set here; acting on it is left to whatever reads the
                    // command status.
                    this.CommandStatus.IsRunCommandActive = true;
                }
                else
                {
                    serviceStatus = false;
                }
            }
            catch(Exception ex)
            {

            }

            // Exceptions are swallowed, so true can come back even when the flag was not set.
            return new object[] { serviceStatus };
        }
    }
}
