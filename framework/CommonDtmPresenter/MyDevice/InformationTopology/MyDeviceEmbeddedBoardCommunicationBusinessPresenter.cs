using RENLAVO.SysDev.Architecture;

namespace CommonDtmPresenter.MyDevice.InformationTopology
{
    /// <summary>
    /// The device communication table of a drive with an embedded communication board and an
    /// option board slot: beside the two Modbus rows, the embedded board's row (IndexEmb), whose
    /// address follows the drive identification's embedded card fieldbus address, and the option
    /// board's row (IndexOb1).
    /// </summary>
    public class MyDeviceEmbeddedBoardCommunicationBusinessPresenter : MyDeviceCommunicationTableBusinessPresenter
    {
        private const string SystemDevicePath = "#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice";
        private const string EmbeddedAddressLinkId = "EMBEDDED_FIELDBUS_ADDRESS_PATH";

        /// <summary>The system device, whose topology model holds the drive identification.</summary>
        protected SystemDeviceBrick _systemDevice;

        protected virtual int IndexEmb
        {
            get { return 2; }
        }

        protected virtual int IndexOb1
        {
            get { return 3; }
        }

        public override bool InitializePresenter(string id)
        {
            _systemDevice = kernel?.ElementsProvider.GetElement<DeviceBrick>(kernel.DomainId + SystemDevicePath) as SystemDeviceBrick;
            return base.InitializePresenter(id);
        }

        /// <summary>Linking the rows also registers the embedded board's row.</summary>
        protected override void LinkDeviceCommunicationInformation(bool linkState)
        {
            base.LinkDeviceCommunicationInformation(linkState);
            if (linkState)
            {
                RegisterEmbeddedBoardCommunication();
            }
            else
            {
                Linker.UnRegisterLink(EmbeddedAddressLinkId);
            }
        }

        /// <summary>Links the drive identification's embedded card fieldbus address to the embedded board's row.</summary>
        protected virtual void RegisterEmbeddedBoardCommunication()
        {
            Linker.RegisterLink(EmbeddedAddressLinkId, string.Format(CurrentDriveIdentificationPath + "ATB#Drive_Embedded Card Fieldbus Address", kernel?.DomainId));
        }

        protected override void UpdateCommunicationData(string controlId, string value)
        {
            base.UpdateCommunicationData(controlId, value);
            if (controlId == EmbeddedAddressLinkId && IndexEmb < deviceCommunicationData.Count)
            {
                deviceCommunicationData[IndexEmb].Address = value;
            }
        }
    }
}
