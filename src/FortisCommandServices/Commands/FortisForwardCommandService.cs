using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace FortisCommandServices.Commands
{
    /// <summary>
    /// Forward command service.
    /// Used to perform a forward command on the device.
    /// </summary>
    public class FortisForwardCommandService : FortisCommandBaseService
    {
        #region Attributes

        /// <summary>
        /// Service id const.
        /// </summary>
        public const string ServiceId = "ForwardCommandService";
        
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="serviceOwner">service owner</param>
        public FortisForwardCommandService(IArchitectureElement serviceOwner)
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
                // Only the shared order changes; the background loop sends it on its next cycle.
                serviceTool.ReverseOrder = false;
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
