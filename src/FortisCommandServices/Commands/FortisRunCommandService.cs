using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace FortisCommandServices.Commands
{
    /// <summary>
    /// Run command service.
    /// Used to perform a run command on the device.
    /// </summary>
    public class FortisRunCommandService : FortisCommandBaseService
    {
        #region Attributes

        /// <summary>
        /// Service id const.
        /// </summary>
        public const string ServiceId = "RunCommandService";
        
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="serviceOwner">service owner</param>
        public FortisRunCommandService(IArchitectureElement serviceOwner)
            : base(ServiceId, serviceOwner)
        {
        }

        #endregion

        #region IService implementation

        /// <summary>
        /// Really performs the service work.
        /// </summary>
        /// <param name="arguments">service entry</param>
        /// <returns>service result(true if is synchronized, else false)</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            //this return value is used to enable the command loop
            bool result = true;

            FortisCommandServiceTool serviceTool = ServiceTool;
            if (serviceTool != null)
            {
                // Run stays set until the stop service clears it; the background loop resends it
                // every cycle.
                serviceTool.RunOrder = true;               
            }
            else
            {
                // Returning false stops the command loop when no shared tool exists.
                result = false;
            }

            return new object[] { result };
        }

        #endregion
    }
}
