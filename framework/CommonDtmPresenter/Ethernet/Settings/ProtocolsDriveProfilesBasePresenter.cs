using System.Linq;
using GUIDeviceLibrary.SketchView;
using KernelInterfaces.Techno;
using ParametersManager.Architecture;
using ParametersManager.Services;
using ParametersManager.Valorizations.Attributes;
using RENLAVO.SysDev.Architecture;
using UIMessagesLibrary.UISpecificMessages;

namespace CommonDtmPresenter.Ethernet.Settings
{
    /// <summary>
    /// The business side of the protocols and drive profiles page: the communication hold-up time,
    /// the fallback mode and the Ethernet I/O profile of the drive, at the paths the drive's
    /// presenter names in its parameters. The panel reads them (GetInfo "HoldupTime",
    /// "FallbackMode", "EthernetProfile": displayed values; "EthernetProfiles": the profiles the
    /// drive offers) and sets them (SetInfo with the same ids: a displayed value); a profile the
    /// user picks (PerformAction, the profile as action id) is refused unless the drive's
    /// presenter takes it. Where the drive names them, the Modbus TCP I/O profile and the profile
    /// and EtherNet/IP profile information are read and set the same way ("ModbusTcpIoProfile",
    /// "ProfileInfo", "EIPInfo"); a "{0}" in their paths stands for the I/O scanning configuration.
    /// </summary>
    public class ProtocolsDriveProfilesBasePresenter : SketchViewBaseBusinessPresenter
    {
        private const string DeviceParameterModelPath = "#DEV#Drive#DeviceModule.CD.ParameterModel";
        private const string DeviceBrickPath = "#DEV#Drive#DeviceModule.DD.Device";
        private const string SystemDevicePath = "#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice";

        private IAttribute holdupTime;
        private IAttribute fallbackMode;
        private IAttribute ethernetProfile;
        private IAttribute modbusTcpioProfile;
        private IAttribute profileInfo;
        private IAttribute eipInfo;

        /// <summary>The drive's page asks the least and greatest hold-up time with these ids.</summary>
        protected const string TOutMinValue = "TOutMinValue";
        protected const string TOutMaxValue = "TOutMaxValue";

        protected virtual string HoldupTimePath => null;

        protected virtual string EthernetProfilePath => null;

        protected virtual string FallbackModeParameterValuePath => null;

        protected virtual string ModbusTcpioProfilePath => null;

        protected virtual string ProfileInfoPath => null;

        protected virtual string EIPInfoPath => null;

        /// <summary>The configuration of the drive's model holding the I/O scanning.</summary>
        public virtual string GetIOScanningConfiguration()
        {
            return "IOScanningConfiguration";
        }

        /// <summary>The drive's parameter model.</summary>
        protected ParametersManagerBrick DevicePm { get; private set; }

        /// <summary>The drive's device.</summary>
        protected DeviceBrick DeviceBrick { get; private set; }

        protected SystemDeviceBrick SystemDevice { get; private set; }

        public override bool InitializePresenter(string id)
        {
            bool initialized = base.InitializePresenter(id);
            DevicePm = kernel?.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + DeviceParameterModelPath);
            DeviceBrick = kernel?.ElementsProvider.GetElement<DeviceBrick>(kernel.DomainId + DeviceBrickPath);
            SystemDevice = kernel?.ElementsProvider.GetElement<DeviceBrick>(kernel.DomainId + SystemDevicePath) as SystemDeviceBrick;
            ReadPreSettingParameters();
            return initialized;
        }

        /// <summary>Finds the page's parameters in the drive's model.</summary>
        protected virtual void ReadPreSettingParameters()
        {
            IParametersManagerPort port = DevicePm?.parameterManagerPort;
            holdupTime = HoldupTimePath == null ? null : port?.GetAttribute(HoldupTimePath);
            fallbackMode = FallbackModeParameterValuePath == null ? null : port?.GetAttribute(FallbackModeParameterValuePath);
            ethernetProfile = EthernetProfilePath == null ? null : port?.GetAttribute(EthernetProfilePath);
            modbusTcpioProfile = ModbusTcpioProfilePath == null ? null : port?.GetAttribute(string.Format(ModbusTcpioProfilePath, GetIOScanningConfiguration()));
            profileInfo = ProfileInfoPath == null ? null : port?.GetAttribute(string.Format(ProfileInfoPath, GetIOScanningConfiguration()));
            eipInfo = EIPInfoPath == null ? null : port?.GetAttribute(string.Format(EIPInfoPath, GetIOScanningConfiguration()));
        }

        /// <summary>Gives the drive's I/O parameters the values of the chosen profile; the drive's presenter knows them.</summary>
        protected virtual void UpdatePresetParameter()
        {
        }

        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            if (request is SetInfoRqst setInfo)
            {
                IAttribute attribute = PageAttribute(setInfo.InfoId);
                return new SetInfoRsp(panelId) { InfoId = setInfo.InfoId, Success = attribute != null && attribute.ChangeFromDisplayedString(this, setInfo.Value?.ToString()) };
            }
            if (request is PerformActionRqst action)
                return new PerformActionRspExt(panelId) { ActionId = action.ActionId, Success = true, Result = false };
            return base.TreatCurrentRequest(request);
        }

        protected override UiResponseMessage GetInfoIdValue(string infoId)
        {
            if (infoId == "EthernetProfiles")
            {
                object[] possibleValues = ethernetProfile == null ? null : kernel.ServicesManager.ExecuteInternalService("ParametersManagerServices", PMServicesType.GetPossibleValuesOfEditionAttribute, ethernetProfile);
                return new GetInfoRsp(panelId) { InfoId = infoId, Value = possibleValues?.FirstOrDefault() };
            }
            IAttribute attribute = PageAttribute(infoId);
            if (attribute != null)
                return new GetInfoRsp(panelId) { InfoId = infoId, Value = attribute.AsDisplayedValue() };
            return base.GetInfoIdValue(infoId);
        }

        private IAttribute PageAttribute(string infoId)
        {
            switch (infoId)
            {
                case "HoldupTime":
                    return holdupTime;
                case "FallbackMode":
                    return fallbackMode;
                case "EthernetProfile":
                    return ethernetProfile;
                case "ModbusTcpIoProfile":
                    return modbusTcpioProfile;
                case "ProfileInfo":
                    return profileInfo;
                case "EIPInfo":
                    return eipInfo;
                default:
                    return null;
            }
        }
    }
}
