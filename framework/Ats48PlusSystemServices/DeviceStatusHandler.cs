using DriveTransportServices.DriveTransportTypes;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;

namespace Ats48PlusSystemServices
{
    /// <summary>
    /// Reads the drive's status word and velocity (object 257, as in the other drives' command
    /// loop) through the device's protocols manager, or its system device's when the device has
    /// none.
    /// </summary>
    public class DeviceStatusHandler
    {
        private const ushort StatusAndVelocityObject = 257;
        private const string ReadObjectsServiceId = "ReadObjects";
        private const int StatusWordLength = 4;

        private IDeviceBrick _deviceBrick;
        private IDeviceBrick _systemDeviceBrick;

        public DeviceStatusHandler(IDeviceBrick deviceBrick, IDeviceBrick systemDeviceBrick)
        {
            _deviceBrick = deviceBrick;
            _systemDeviceBrick = systemDeviceBrick;
        }

        /// <summary>
        /// The object's bytes, the four status bytes first; null when the link is down, in
        /// timeout or the drive refuses the read.
        /// </summary>
        public byte[] ReadStatusAndVelocityObject()
        {
            IProtocolsManagerPort protocolsManager = _deviceBrick?.ProtocolsManager ?? _systemDeviceBrick?.ProtocolsManager;
            if (protocolsManager == null || protocolsManager.IsInTimeout())
            {
                return null;
            }
            object[] response = protocolsManager.ExecuteCommunicationService(ReadObjectsServiceId, StatusAndVelocityObject);
            if (response != null && response.Length == 2 && response[0] is bool succeeded && succeeded &&
                response[1] is ReadObjectResult[] results && results.Length == 1 &&
                results[0].result == eReadWriteObj.OK && results[0].value.Length >= StatusWordLength)
            {
                return results[0].value;
            }
            return null;
        }

        /// <summary>
        /// Lets go of the devices; a released handler reads nothing.
        /// </summary>
        public void ReleaseDriveStatusHandler()
        {
            _deviceBrick = null;
            _systemDeviceBrick = null;
        }
    }
}
