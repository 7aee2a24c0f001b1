using DriveTransportServices.DriveTransportTypes;
using ParametersManager.Valorizations.Attributes;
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
        private const string ReadParamsNonConsServiceId = "ReadParamsNonCons";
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

        /// <summary>
        /// The drive state (HMIS) read from the drive; 0, which no state has, when it can't be read.
        /// </summary>
        public ushort ReadHmisParameter()
        {
            return ReadRamParameter("HMIS");
        }

        /// <summary>
        /// The status word (ETA) read from the drive; 0 when it can't be read.
        /// </summary>
        public ushort ReadEtaParameter()
        {
            return ReadRamParameter("ETA");
        }

        /// <summary>
        /// The drive's current fault (LFT) read from the drive; 0 when it can't be read.
        /// </summary>
        public ushort ReadCurrentFault()
        {
            return ReadRamParameter("LFT");
        }

        /// <summary>
        /// Reads one RAM parameter at the Modbus address its descriptor holds (mbAddress).
        /// </summary>
        private ushort ReadRamParameter(string parameterId)
        {
            IDeviceBrick deviceBrick = _deviceBrick ?? _systemDeviceBrick;
            IProtocolsManagerPort protocolsManager = deviceBrick?.ProtocolsManager ?? _systemDeviceBrick?.ProtocolsManager;
            UInt16Attribute address = deviceBrick?.ParametersManager?.GetAttribute("MDL#DeviceParameters|CFG#RAM|PRM#" + parameterId + "|ATB#mbAddress") as UInt16Attribute;
            if (address == null || protocolsManager == null || protocolsManager.IsInTimeout())
            {
                return 0;
            }
            object[] response = protocolsManager.ExecuteCommunicationService(ReadParamsNonConsServiceId, (short)address.Value);
            if (response != null && response.Length == 2 && response[0] is bool succeeded && succeeded &&
                response[1] is ReadParamResult[] results && results.Length == 1 && results[0].result == eReadWriteParam.OK)
            {
                return (ushort)results[0].value;
            }
            return 0;
        }
    }
}
