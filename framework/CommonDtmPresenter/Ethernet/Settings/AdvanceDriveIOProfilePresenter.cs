using GUIDeviceLibrary.SketchView;
using KernelInterfaces.Techno;
using UIMessagesLibrary.UISpecificMessages;

namespace CommonDtmPresenter.Ethernet.Settings
{
    /// <summary>
    /// The business side of the drive I/O profile page: it names the grid panels of the I/O
    /// scanning inputs and outputs (GetInfo "InPutGridPanel", "OutPutPanel") and the data source
    /// they show (GetInfo "IoScanningConfiguration"), and follows the drive's Ethernet profile
    /// (GetInfo "Profile", and its panel's property "Profile" on each change), given as the name
    /// of its preset values.
    /// </summary>
    public abstract class AdvanceDriveIOProfilePresenter : SketchViewBaseBusinessPresenter
    {
        private const string DeviceParameterModelPath = "#DEV#Drive#DeviceModule.CD.ParameterModel|";
        private string profile;

        protected abstract string EthernetProfilePath { get; }

        protected virtual string InPutGridPanel => "ScannerInPutGridPanel";

        protected virtual string OutPutPanel => "ScannerOutPutGridPanel";

        /// <summary>The name of a profile's preset values.</summary>
        protected virtual string GetProfileName(string profile)
        {
            return profile ?? string.Empty;
        }

        /// <summary>The configuration of the drive's model holding the I/O scanning.</summary>
        protected virtual string GetIoScanningConfiguration()
        {
            return "IOScanningConfiguration";
        }

        public override bool InitializePresenter(string id)
        {
            bool initialized = base.InitializePresenter(id);
            Linker.RegisterLink("Profile", kernel.DomainId + DeviceParameterModelPath + EthernetProfilePath);
            return initialized;
        }

        public override void NotificationLinkedDataHasChanged(object objectId, object newValue)
        {
            if (objectId as string != "Profile")
                return;
            profile = newValue?.ToString();
            base.NotificationLinkedDataHasChanged(objectId, GetProfileName(profile));
        }

        protected override UiResponseMessage GetInfoIdValue(string infoId)
        {
            switch (infoId)
            {
                case "InPutGridPanel":
                    return new GetInfoRsp(panelId) { InfoId = infoId, Value = InPutGridPanel };
                case "OutPutPanel":
                    return new GetInfoRsp(panelId) { InfoId = infoId, Value = OutPutPanel };
                case "IoScanningConfiguration":
                    return new GetInfoRsp(panelId) { InfoId = infoId, Value = GetIoScanningConfiguration() };
                case "Profile":
                    return new GetInfoRsp(panelId) { InfoId = infoId, Value = GetProfileName(profile) };
                default:
                    return base.GetInfoIdValue(infoId);
            }
        }
    }
}
