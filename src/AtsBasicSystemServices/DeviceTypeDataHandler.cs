/*
 * Decides whether a drive is of the expected type from its compatibility words, and reports an
 * unknown drive type error otherwise. The text from words 0 and 1 must contain "ATS4", and word 9
 * must equal one of two power type codes.
 */
using RENLAVO.SysDev.Architecture;
using System;
using AtsBasicSystemServices.ServiceHelper;
using RENLAVO.ProtMgr.Architecture;
using AtsBasicSystemServices.Properties;

namespace AtsBasicSystemServices
{
    public class DeviceTypeDataHandler
    {
        private readonly IDeviceBrick deviceBrickInstance;
        public DeviceTypeDataHandler(IDeviceBrick deviceBrick)
        {
            deviceBrickInstance = deviceBrick;
        }
        public bool ValidateDeviceType(UInt16[] deviceCompatibilityData)
        {
            bool deviceTypeMatched = false;
            string devicetype = string.Empty;
            bool isPowerTypeATSA = false;
            System.Text.RegularExpressions.Regex rx = new System.Text.RegularExpressions.Regex(@"ATS4.*");
            try
            {
                // Null data leaves the text empty and the flag false, so it falls into the error
                // branch.
                if (deviceCompatibilityData != null && deviceCompatibilityData.Length >= 9)
                {
                    for (UInt16 itr = 0; itr < 2; itr++)
                    {
                        // Each word passes through its uppercase hex form into
                        // ConvertHexStringToString, and the two results are concatenated.
                        devicetype += CommonUtilities.ConvertHexStringToString(deviceCompatibilityData[itr].ToString("X"));
                    }
                    isPowerTypeATSA = (deviceCompatibilityData[9] == 0x0042 || deviceCompatibilityData[9] == 0x6942);
                }
                // The unanchored pattern matches "ATS4" anywhere in the text, and the
                // non-short-circuit & evaluates both sides before combining them.
                if (rx.IsMatch(devicetype) & isPowerTypeATSA)
                {
                    deviceTypeMatched = true;
                }
                else
                {
                    deviceBrickInstance?.Kernel?.ServicesManager?.NotifyError(ArchitectureLayer.Services.ErrorLevel.Error, Resource.DriveTypeIsUnknown);
                    deviceTypeMatched = false;
                }
            }
            catch { }
            return deviceTypeMatched;
        }
    }
}
