using System.Collections.Generic;
using System.Linq;
using CommonParameterTemplates;
using GUILibraryInterfaces.UIPresenter;
using KernelInterfaces.Techno;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Configurations;
using UIMessagesLibrary.UISpecificMessages;

namespace CommonDtmPresenter.AdminTab
{
    /// <summary>
    /// The business side of the admin tab's password policy panel. On initialization it takes the
    /// drive's security policies (the one at SecurityPolicyParameterPath, or, without a path,
    /// each CALSecurityPolicyParameters of its SecurityPolicyConfiguration) and gives the panel
    /// them (GetInfo "SecurityPolicyParameters") and whether a secured channel is active
    /// (GetInfo "SecurityChannelState").
    /// </summary>
    public class AdminTabPasswordPolicyManagement : FunctionalBusinessPresenter
    {
        public const string SecurityPolicyParametersInfo = "SecurityPolicyParameters";
        public const string SecurityChannelStateInfo = "SecurityChannelState";

        private const string DeviceParameterModelPath = "#DEV#Drive#DeviceModule.CD.ParameterModel";
        private const string SecurityPolicyConfigurationPath = "MDL#DeviceParameters|CFG#SecurityPolicyConfiguration";

        protected readonly List<CALSecurityPolicyParameters> securityPolicyParametersList = new List<CALSecurityPolicyParameters>();

        /// <summary>The path of the one policy the panel manages; null: all the drive's policies.</summary>
        protected virtual string SecurityPolicyParameterPath => null;

        public override bool InitializePresenter(string id)
        {
            bool initialized = base.InitializePresenter(id);
            IParametersManagerPort port = kernel?.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + DeviceParameterModelPath)?.parameterManagerPort;
            securityPolicyParametersList.Clear();
            if (SecurityPolicyParameterPath != null)
            {
                if (port?.GetElement(SecurityPolicyParameterPath) is CALSecurityPolicyParameters policy)
                    securityPolicyParametersList.Add(policy);
            }
            else if (port?.GetElement(SecurityPolicyConfigurationPath) is IConfiguration configuration)
            {
                securityPolicyParametersList.AddRange(configuration.GetParameters().OfType<CALSecurityPolicyParameters>());
            }
            return initialized;
        }

        /// <summary>Whether security is enabled on the managed policy (the first one).</summary>
        protected virtual bool GetSecurityChannelState()
        {
            return securityPolicyParametersList.FirstOrDefault()?.SecurityEnabled ?? false;
        }

        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            if (request is GetInfoRqst getInfo && getInfo.InfoId == SecurityPolicyParametersInfo)
                return new GetInfoRsp(panelId) { InfoId = getInfo.InfoId, Value = securityPolicyParametersList.ToList() };
            if (request is GetInfoRqst state && state.InfoId == SecurityChannelStateInfo)
                return new GetInfoRsp(panelId) { InfoId = state.InfoId, Value = GetSecurityChannelState() };
            return base.TreatCurrentRequest(request);
        }
    }
}
