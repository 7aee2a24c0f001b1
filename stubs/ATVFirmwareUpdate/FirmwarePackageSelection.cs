// Part of the stand-in for the drive firmware update library (ATV.ATVFirmwareUpdate_Interface),
// outside code that cannot be had: what selecting a firmware package gives.
namespace ATV
{
    public enum FirmwarePackageSelection
    {
        Supported = 0,
        NotSupported = 1,
        PackageNotFound = 2
    }
}
