/*
 * Asks the drive, through the protocols manager, to run DeviceVisualLocalization and returns that
 * call's boolean outcome.
 */
using ArchitectureLayer.Architecture;

namespace Ats48PlusCommandServices
{
    public class DeviceVisualLocalizationService : CommandBaseService
    {
        #region Fields

        public const string ServiceId = "DeviceVisualLocalizationCommandService";

        #endregion

        #region Constructor

        public DeviceVisualLocalizationService(IArchitectureElement serviceOwner) : base(ServiceId, serviceOwner)
        {

        }

        #endregion

        #region Methods

        protected override object[] DoExecute(params object[] arguments)
        {
            var result = false;

            object[] visualLocalizationResult = ProtocolsManagerPort?.ExecuteCommunicationService("DeviceVisualLocalization", new object[0]);
            // A null port, a null or empty result, or false all give false. A first element that
            // is not a bool makes the cast throw to the caller.
            if (visualLocalizationResult != null && visualLocalizationResult.Length > 0 && (bool)visualLocalizationResult[0])
            {
                result = (bool)visualLocalizationResult[0];
            }
            
            return new object[] { result };
        }
        #endregion
    }
}
