/*
 * Defines three public string constants, and each value starts with System while the constant
 * names do not.
 */
using System;

namespace DevicesDomainTechnoInterfaces.Devices.Comm.CANopen
{
    public class CANopenServices
    {
        public const string EDSProvider = "SystemEDSFileProvider";
        public const String GetParameters = "SystemGetParameters";
        public const String SetParameters = "SystemSetParameters";  
    }
}
