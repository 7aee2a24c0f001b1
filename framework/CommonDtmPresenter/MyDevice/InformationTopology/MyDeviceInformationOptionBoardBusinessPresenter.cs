namespace CommonDtmPresenter.MyDevice.InformationTopology
{
    /// <summary>
    /// The device structure table of a drive with an option board slot: the row RowOb1 shows the
    /// serial number, checksum and firmware version of the board in slot 1, linked from the
    /// attributes whose global paths ("{0}" standing for the domain id) the drive's presenter gives.
    /// </summary>
    public abstract class MyDeviceInformationOptionBoardBusinessPresenter : MyDeviceInformationEmbeddedCommBusinessPresenter
    {
        private const string Ob1SerialNumberLinkId = "OB1_SERIAL_NUMBER_PATH";
        private const string Ob1CheckSumLinkId = "OB1_CHECKSUM_PATH";
        private const string Ob1FirmwareVersionLinkId = "OB1_FIRMWARE_VERSION_PATH";

        protected abstract int RowOb1 { get; }

        protected abstract string Ob1SerialNumberSelectedItemPath { get; }

        protected abstract string Ob1CheckSumSelectedItemPath { get; }

        protected abstract string Ob1FirmwareVersionSelectedItemPath { get; }

        public override bool InitializePresenter(string id)
        {
            bool initialized = base.InitializePresenter(id);
            Linker.RegisterLink(Ob1SerialNumberLinkId, string.Format(Ob1SerialNumberSelectedItemPath, kernel?.DomainId));
            Linker.RegisterLink(Ob1CheckSumLinkId, string.Format(Ob1CheckSumSelectedItemPath, kernel?.DomainId));
            Linker.RegisterLink(Ob1FirmwareVersionLinkId, string.Format(Ob1FirmwareVersionSelectedItemPath, kernel?.DomainId));
            return initialized;
        }

        protected override void UpdateGridData(string controlId, string value)
        {
            base.UpdateGridData(controlId, value);
            if (RowOb1 >= DeviceInformationStructureList.Count)
            {
                return;
            }
            switch (controlId)
            {
                case Ob1SerialNumberLinkId:
                    DeviceInformationStructureList[RowOb1].SerialNumber = value;
                    break;
                case Ob1CheckSumLinkId:
                    DeviceInformationStructureList[RowOb1].Checksum = value;
                    break;
                case Ob1FirmwareVersionLinkId:
                    DeviceInformationStructureList[RowOb1].Version = value;
                    break;
            }
        }
    }
}
