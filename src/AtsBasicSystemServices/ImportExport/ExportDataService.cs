/*
 * Gathers configuration package bytes for export from the sub-devices of the owning system device.
 * This only happens after the checksum of minizip.exe in the kernel's bin path matches one of the
 * accepted hash keys. Each sub-device that offers a synchronous ExportDtmDataService is called,
 * and a byte array in the first slot of its reply becomes the payload, so when several answer the
 * last one visited wins. Exceptions are reported through the kernel's error notification instead
 * of being thrown.
 */
using System;
using System.IO;
using ArchitectureLayer.Services;
using AtsBasicSystemServices.Properties;
using CommonDtmServices.ImportExport;
using AtsBasicChecksumManager;
using DllCheckSumManager;
using RENLAVO.SysDev.Architecture;

namespace AtsBasicSystemServices.ImportExport
{
    public class ExportDataService : ExportDtmDataService
    {
        private readonly SystemDeviceBrick _systemDeviceBrick;
        public ExportDataService(ArchitectureLayer.Architecture.IArchitectureElement serviceOwner)
            : base(serviceOwner)
        {
            // Stays null when the owner is not a SystemDeviceBrick; DoExecute then finds no
            // sub-devices and returns a null payload.
            _systemDeviceBrick = serviceOwner as SystemDeviceBrick;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            byte[] pckFileInByteArray = null;
            var zipPath = Path.Combine(kernel?.GetFullAbsoluteBinPath(string.Empty), "minizip.exe");
            var validDll = new ValidateDllCheckSum();
            try
            {
                if (!string.IsNullOrEmpty(zipPath) && validDll.ValidateChecksum(zipPath, AtsBasicChecksumManager.AtsBasicChecksumManager.PossibleExeHashKeys))
                {
                    var retrievedDeviceBrick = _systemDeviceBrick?.SubDevices;

                    if (retrievedDeviceBrick != null && retrievedDeviceBrick.Count > 0)
                    {
                        foreach (IDeviceBrick subDevice in retrievedDeviceBrick.Values)
                        {
                            if (subDevice.SynchronousServiceExists("ExportDtmDataService") == false)
                                continue;

                            var exportedData = subDevice.ExecuteSynchronousDeviceService("ExportDtmDataService", null);

                            // Only a non-empty reply whose first element is a byte array replaces
                            // the payload; a null or differently typed first element keeps the
                            // earlier value.
                            if (exportedData != null && exportedData is object[] && exportedData.Length > 0)
                            {
                                var data = exportedData[0] as byte[];
                                if (data != null)
                                    pckFileInByteArray = data;
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                var message = exception.Message ?? string.Empty;
                kernel.ServicesManager.NotifyError(ErrorLevel.Error,
                    Resource.CYBERSECURITY_ERROROPENINGFILEPATH
                    + (message.Length >= 67 ? message.Substring(4, 63) : message)
                    + " " + Resource.CYBERSECURITY_TRYAGAINORCANCEL);
            }

            return new object[] { pckFileInByteArray };
        }
    }
}
