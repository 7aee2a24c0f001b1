/*
 * Checks a block of words read from a device to decide if it is a compatible drive: the first two
 * words form an identifier that must match ATH6.*, and word 9 must be an accepted firmware value.
 * On any mismatch it reports an information message through the kernel, when one is reachable, and
 * returns false.
 */
using System.Text.RegularExpressions;
using ATVK2SystemServices.ServiceHelper;
using ArchitectureLayer.Services;
using AtvK2DtmConstants;
using RENLAVO.SysDev.Architecture;
using System.Linq;

namespace ATVK2SystemServices.src.ServiceHelper
{
    public class DeviceTypeDataHandler
    {
        private readonly IDeviceBrick deviceBrickInstance;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceTypeDataHandler"/> class.
        /// </summary>
        /// <param name="deviceBrick">IDeviceBrick object</param>
        public DeviceTypeDataHandler(IDeviceBrick deviceBrick)
        {
            this.deviceBrickInstance = deviceBrick;
        }

        /// <summary>
        /// Validates the type of device.
        /// </summary>
        /// <param name="deviceCompatibilityData">Device ID data</param>
        /// <returns>valid return as True</returns>
        public bool ValidateDeviceType(ushort[] deviceCompatibilityData)
        {
            bool deviceIsCompatible = false;
            var deviceID = string.Empty;
            var firmwareIsCompatible = false;
            Regex driveMatch = new Regex("ATH6.*");

            try
            {
                // At least ten words are needed since index 9 is read; null or shorter data leaves
                // deviceID empty, so the match below fails.
                if (deviceCompatibilityData != null && deviceCompatibilityData.Length > 9)
                {
                    for (ushort index = 0; index < 2; index++)
                    {
                        // Each word is formatted as uppercase hex without padding before
                        // conversion, and the two results are concatenated in order.
                        deviceID += CommonUtilities.ConvertHexStringToString(deviceCompatibilityData[index].ToString("X"));
                    }
                    firmwareIsCompatible = deviceCompatibilityData[9] == 77 || CommonConstants.C1CTParameterAcceptableInternalFirmwareValues.Contains(deviceCompatibilityData[9]);
                }
                // IsMatch is unanchored, so ATH6 may appear anywhere in deviceID.
                if (driveMatch.IsMatch(deviceID) && firmwareIsCompatible)
                {
                    deviceIsCompatible = true;
                }
                else
                {
                    deviceBrickInstance?.Kernel?.ServicesManager?.NotifyError(ErrorLevel.INFORMATION, Properties.Resources.DriveTypeIsUnknown);
                    deviceIsCompatible = false;
                }
            }
            catch
            {
            }
            return deviceIsCompatible;
        }
    }
}
