using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace FortisCommandServices.Commands
{
    /// <summary>
    /// Reverse command service.
    /// Used to perform a reverse command on the device.
    /// </summary>
    public class FortisReverseCommandService : FortisCommandBaseService
    {
        #region Attributes

        /// <summary>
        /// Service id const.
        /// </summary>
        public const string ServiceId = "ReverseCommandService";
        
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="serviceOwner">service owner</param>
        public FortisReverseCommandService(IArchitectureElement serviceOwner)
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
                // Only the shared order changes; the background loop sends it on its next cycle,
                // together with the current run order.
                serviceTool.ReverseOrder = true;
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
