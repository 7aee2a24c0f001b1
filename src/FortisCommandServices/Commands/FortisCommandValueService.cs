using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace FortisCommandServices.Commands
{
    /// <summary>
    /// Command value service.
    /// </summary>
    public class FortisCommandValueService : FortisCommandBaseService
    {
        #region Attributes

        /// <summary>
        /// Service id const.
        /// </summary>
        public const string ServiceId = "CommandValueService";
        
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="serviceOwner">service owner</param>
        public FortisCommandValueService(IArchitectureElement serviceOwner)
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
            // Always succeeds; it sends nothing to the drive.
            return new object[1]{true};
        }

        #endregion
    }
}
