using ArchitectureLayer.SecureCommunication;
using CommonParameterTemplates;
using GUILibraryInterfaces.UIPresenter;
using KernelInterfaces.Techno;
using ParametersManager.Architecture;
using RENLAVO.SysDev.Architecture;
using UIMessagesLibrary.UISpecificMessages;

namespace CommonDtmPresenter.AdminTab
{
    /// <summary>
    /// The business side of a channel's user management panel of the admin tab. It gives the
    /// panel the channel's security policy (GetInfo "SecurityPolicyParameter": the drive's
    /// CALSecurityPolicyParameters at SecurityPolicyParameterPath) and whether that policy is in
    /// force on the channel the device is connected through (GetInfo "IsSecurityApplied").
    /// </summary>
    public abstract class AdminUserManagementBusinessPresenter : FunctionalBusinessPresenter
    {
        public const string SecurityPolicyParameterInfo = "SecurityPolicyParameter";
        public const string IsSecurityAppliedInfo = "IsSecurityApplied";

        private const string DeviceParameterModelPath = "#DEV#Drive#DeviceModule.CD.ParameterModel";
        private const string SystemDevicePath = "#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice";

        /// <summary>The path of the channel's policy in the drive's parameters (the embedded serial channel's by default).</summary>
        protected virtual string SecurityPolicyParameterPath => "MDL#DeviceParameters|CFG#SecurityPolicyConfiguration|PRM#SecurityPolicyPrmMbSl";

        /// <summary>The channel's slot.</summary>
        protected abstract SlotId SlotId { get; }

        protected SystemDeviceBrick SystemDeviceBrick => kernel?.ElementsProvider.GetElement<SystemDeviceBrick>(kernel.DomainId + SystemDevicePath);

        /// <summary>The channel's security policy; null while the drive's model holds none.</summary>
        protected CALSecurityPolicyParameters SecurityParameter =>
            kernel?.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + DeviceParameterModelPath)?.parameterManagerPort?.GetElement(SecurityPolicyParameterPath) as CALSecurityPolicyParameters;

        /// <summary>Whether the channel's policy is in force on the active channel.</summary>
        protected abstract bool IsSecurityAppliedForActiveChannel();

        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            if (request is GetInfoRqst getInfo && getInfo.InfoId == SecurityPolicyParameterInfo)
                return new GetInfoRsp(panelId) { InfoId = getInfo.InfoId, Value = SecurityParameter };
            if (request is GetInfoRqst applied && applied.InfoId == IsSecurityAppliedInfo)
                return new GetInfoRsp(panelId) { InfoId = applied.InfoId, Value = SecurityParameter != null && SystemDeviceBrick != null && IsSecurityAppliedForActiveChannel() };
            return base.TreatCurrentRequest(request);
        }
    }
}
