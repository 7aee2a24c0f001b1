using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.ElementsProvider;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;

namespace FortisCommandServices.Commands
{
    /// <summary>
    /// Fortis command service tool.
    /// Contain all current command witch be moved between command services.
    /// </summary>
    public class FortisCommandServiceTool : IAccessible
    {
        #region Attributes

        /// <summary>
        /// device brick id const.
        /// </summary>
        private const string NeraDeviceBrickId =
            "FORTIS#DEV#Drive#DeviceModule.DD.Device";


        /// <summary>
        /// Error message: can not get the protocol manager.
        /// </summary>
        public const string _ErrorMsgCanNotGetProtocolManager = "{0}-{1} : can not get protocol manager.";

        /// <summary>
        /// The Protocol manager.
        /// </summary>
        private IProtocolsManagerPort protocolManager;

        #endregion

        #region Accessors

        /// <summary>
        /// Gets or sets the run command.
        /// </summary>
        /// <value>The run.</value>
        public bool RunOrder { get; set; }

        /// <summary>
        /// Gets or sets the IsCommandActive.
        /// </summary>
        /// <value>The command active state.</value>
        public bool IsCommandActive { get; set; }

        /// <summary>
        /// Gets or sets the fault reset command.
        /// </summary>
        /// <value>The fault reset.</value>
        public bool ResetOrder { get; set; }

        /// <summary>
        /// Gets or sets the reverse commmand.
        /// </summary>
        /// <value>The reverse command.</value>
        public bool ReverseOrder { get; set; }

        /// <summary>
        /// Gets the Protocol manager.
        /// </summary>
		/// <param name="kernel">Kernel that we want to get access to its brick</param>
		public IProtocolsManagerPort GetProtocolsManager(IKernel kernel)
        {
            // The manager is cached after the first success; until the device brick is registered
            // each call returns null. A null kernel throws.
            if ((protocolManager == null) && (kernel.ElementsProvider.ContainsElement(NeraDeviceBrickId)))
            {
                DeviceBrick device = kernel.ElementsProvider.GetElement<DeviceBrick>(NeraDeviceBrickId);
                // The drive brick is looked up by a fixed element id, so only that device is
                // commanded.
                protocolManager = device.ProtocolManager;
            }

            return protocolManager;
        }

        #endregion
    }
}
