/*
 * Specialises the advanced drive I/O profile presenter with this drive's Ethernet profile
 * attribute path and the IOScanningConfiguration configuration name.
 */
using CommonDtmPresenter.Ethernet.Settings;

namespace ATVK2SketchViewBusiness.ProtocolAndDriveProfile
{
    public class AtvK2DriveIoProfilePresenter : AdvanceDriveIOProfilePresenter
    {
        #region Overrides of AdvanceDriveIOProfilePresenter

        protected override string EthernetProfilePath => "MDL#DeviceParameters|CFG#IOScanningConfiguration|PRM#EthernetProfilePath|ATB#Value";

        protected override string GetIoScanningConfiguration()
        {
            return "IOScanningConfiguration";
        }

        #endregion
    }
}
