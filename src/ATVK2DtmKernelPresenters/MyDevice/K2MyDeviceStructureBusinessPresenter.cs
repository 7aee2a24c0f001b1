/*
 * Builds the drive's structure rows. After the base rows, it appends an embedded communication
 * board row with help links that can be hidden, then a display terminal row, then a slot A row.
 * RowEmbeddedBoard, RowDisplayTerminal and RowOb1 give their positions as 3, 4 and 5.
 */
using CommonDtmPresenter.MyDevice.InformationTopology;
using CommonDtmShared.MyDevice;
using ATVK2DtmKernelPresenters.Properties;

namespace ATVK2DtmKernelPresenters.MyDevice
{
    public class K2MyDeviceStructureBusinessPresenter : MyDeviceInformationEmbeddedCommBusinessPresenter
    {
        protected override string MaterialType
        {
            get { return Resources.VariableSpeedDrive; }
        }

        protected override int RowEmbeddedBoard
        {
            get { return 3; }
        }

        protected override int RowDisplayTerminal
        {
            get { return 4; }
        }

        protected override int RowOb1
        {
            get { return 5; }
        }

        protected override void InitializeDeviceInformation()
        {
            base.InitializeDeviceInformation();
            // The order of these three adds must match the row numbers above.
            AddDeviceInformation(new DeviceInformationStructureModel { Material = Resources.EmbeddedComm_Board, DataAlignment = DeviceInformationStructureModel.Alignment.Right, HelpLinkOpen = Resources.HelpManualOpenIcon, HelpLinkUpload = Resources.HelpManualIcon, CanBeHidden = true });
            AddDeviceInformation(new DeviceInformationStructureModel { Material = Resources.Display_Terminal });
            AddDeviceInformation(new DeviceInformationStructureModel { Slot = Resources.SLOT_A });
        }
    }
}
