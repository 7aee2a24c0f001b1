using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;

namespace FortisCommandServices.Commands
{
    /// <summary>
    /// Fortis Device Visual Localization Service
    /// </summary>
    public class FortisDeviceVisualLocalizationService : FortisCommandBaseService
    {
        #region Attributes

        /// <summary>
        /// Service id const.
        /// </summary>
        public const string ServiceId = "DeviceVisualLocalizationCommandService";

        #endregion Attributes

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="serviceOwner">service owner</param>
        public FortisDeviceVisualLocalizationService(IArchitectureElement serviceOwner)
            : base(ServiceId, serviceOwner)
        {
        }

        #endregion Constructors

        #region Base protocol implementation

        /// <summary>
        /// Really performs the service work.
        /// </summary>
        /// <param name="arguments">service entry</param>
        /// <returns>service result(true if is synchronized, else false)</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            // Starts as failure; only an explicit true from the device turns it to success.
            object[] result = new object[] { false };

            //Retrieve visual Localization sent order message result
            //We check if the device is connected by using the systemdevice because when the nera is not connected
            //the DeviceBrick has a null visualization

            if (systemDevice != null && systemDevice.ProtocolManager != null)
            {
                // The null check above is on ProtocolManager while this call uses
                // ProtocolsManager; both come from the system device.
                object[] resultVisualLocalization = systemDevice.ProtocolsManager.ExecuteCommunicationService("DeviceVisualLocalization");
                // An empty or null result counts as failure rather than throwing.
                if (resultVisualLocalization != null && resultVisualLocalization.Length > 0 && (bool)resultVisualLocalization[0])
                {
                    result[0] = true;
                }
            }

            return result;
        }

        #endregion Base protocol implementation

    }
}
