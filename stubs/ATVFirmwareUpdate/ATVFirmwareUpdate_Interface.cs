// Stand-in for the drive firmware update library (ATV.ATVFirmwareUpdate_Interface), outside code
// that cannot be had and that updates a device: it updates no device and supports no package. A
// package file that does not exist is reported as not found, any other one as not supported.
namespace ATV
{
    using System.IO;

    public class ATVFirmwareUpdate_Interface
    {
        public FirmwarePackageSelection SelectFirmwarePackage(string packagePath)
        {
            return File.Exists(packagePath) ? FirmwarePackageSelection.NotSupported : FirmwarePackageSelection.PackageNotFound;
        }
    }
}
