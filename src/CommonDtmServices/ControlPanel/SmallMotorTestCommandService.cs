using System;
using ArchitectureLayer.Architecture;
using CommonDtmServiceBase;

namespace CommonDtmServices.ControlPanel
{ 
    /// <summary>
    /// Small Motor test service class
    /// </summary>
    public class SmallMotorTestCommandService : CommandBaseService
    {
        /// <summary>
        /// ServiceId
        /// </summary>
        private const string ServiceId = "SmallMotorTestCommandService";

        /// <summary>
        /// Initializes a new instance of the <see cref="SmallMotorTestCommandService" /> class.
        /// </summary>
        /// <param name="serviceOwner">Service Owner</param>
        public SmallMotorTestCommandService(IArchitectureElement serviceOwner) : base(ServiceId, serviceOwner)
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
                if (this.CommandStatus != null)
                {
                    // Any missing link in the Environment, ATVCommandState or
                    // Command_SmallMotorTest chain yields null.
                    var smallMotorTestAttribute = this.ExtraDataParameterMgrPort?.GetModel("Environment")?.GetConfiguration("ATVCommandState" )?.GetParameter("Command_SmallMotorTest" )?.GetAttribute("command.state");                    
                    // A missing attribute turns the test off rather than leaving the previous
                    // state.
                    this.CommandStatus.IsSmallMotorTestActive = smallMotorTestAttribute?.AsBoolean() ?? false;
                }
                else
                {
                    serviceStatus = false;
                }
            }
            catch(Exception ex)
            {

            }

            // True whenever a command status exists, whether or not the attribute was found.
            return new object[] { serviceStatus };
        }
    }
}
