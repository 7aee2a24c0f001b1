using DriveTransportServices.DriveTransportTypes;

namespace BriraTix.Identification
{
    public partial class IdentificationTools
    {
        private const ushort DeviceCompatibilityObjectId = 144;

        /// <summary>
        /// The raw bytes of the drive's compatibility object, as the drive sends them; empty when
        /// the read fails or the drive answers anything but one result.
        /// </summary>
        private byte[] getDeviceCompatDatas()
        {
            object[] response = _deviceBrick.ProtocolsManager?.ExecuteCommunicationService(ReadObjectsActionID, new object[] { DeviceCompatibilityObjectId });
            if (response != null && response.Length == 2 && response[0] is bool && (bool)response[0]
                && response[1] is ReadObjectResult[] results && results.Length == 1 && results[0].value != null)
            {
                return results[0].value;
            }
            return new byte[0];
        }
    }
}
