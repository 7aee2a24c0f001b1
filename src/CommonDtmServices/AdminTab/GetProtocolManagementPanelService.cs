/*
 * Registers a synchronous service under a fixed ID whose execution ignores its arguments and
 * returns a one-element array holding true. The constructor also resolves the owning device brick
 * and its root device into fields that subclasses can use.
 */
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using CommonDtmShared.Common;
using RENLAVO.SysDev.Architecture;

namespace CommonDtmServices.AdminTab
{
    public class GetProtocolManagementPanelService : SynchronousService
    {
        #region Private Constants

        private const string _serviceId = "GetProtocolManagementPanelService";
        #endregion

        #region Protected Fields
        protected readonly DeviceBrick DeviceBrickInstance;
        protected readonly IDeviceBrick SystemDeviceBrick;
        #endregion

        #region Public Constructors

        /// <summary>
        /// The owner must be both an IServiceOwner and a DeviceBrick; either cast throws
        /// InvalidCastException otherwise.
        /// </summary>
        public GetProtocolManagementPanelService(IArchitectureElement serviceOwner)
            : base(_serviceId, (IServiceOwner)serviceOwner)
        {
            DeviceBrickInstance = (DeviceBrick)serviceOwner;
            SystemDeviceBrick = DeviceBrickInstance.GetRootDevice();
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Execute the service
        /// </summary>
        /// <param name="arguments">Service parameters</param>
        /// <returns>true</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            return new object[] { true };
        }
        #endregion
    }
}
