using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace FortisCommandServices.Commands
{
    /// <summary>
    /// Reset command service.
    /// Used to perform a reset command on the device.
    /// </summary>
    public class FortisResetCommandService : FortisCommandBaseService
    {
        #region Attributes

        /// <summary>
        /// Service id const.
        /// </summary>
        public const string ServiceId = "ResetCommandService";
        
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="serviceOwner">service owner</param>
        public FortisResetCommandService(IArchitectureElement serviceOwner)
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
                // Set here and cleared by the background loop once sent, so a reset is sent on one
                // cycle unless requested again.
                serviceTool.ResetOrder = true;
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
