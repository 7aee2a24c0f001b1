/*
 * Sends one DeviceVisualLocalization request and returns its outcome as a single bool.
 */
using ArchitectureLayer.Architecture;
using CommonDtmServiceBase;
using CommonDtmShared;

namespace CommonDtmServices
{
    public class DeviceVisualLocalizationService : CommandBaseService
    {
        public new const string ServiceId = "DeviceVisualLocalizationCommandService";
        public DeviceVisualLocalizationService(IArchitectureElement serviceOwner) : base(ServiceId, serviceOwner)
        {
        }
        protected override object[] DoExecute(params object[] arguments)
        {
            bool success = false;
            var results = ProtocolsManagerPort?.ExecuteCommunicationService("DeviceVisualLocalization");
            // Only a non-empty reply whose first element is a bool gives that value; a null port,
            // a null or empty reply, or another type gives false.
            if (results != null && results.Length != 0)
            {
                if (results[0] is bool)
                {
                    success = (bool)results[0];
                }
            }

            return new object[] { success };
        }
    }
}
