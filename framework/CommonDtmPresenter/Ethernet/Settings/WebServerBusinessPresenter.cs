using GUIDeviceLibrary.SketchView;
using KernelInterfaces.Techno;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using UIMessagesLibrary.UISpecificMessages;

namespace CommonDtmPresenter.Ethernet.Settings
{
    /// <summary>
    /// The business side of the web server page: whether the drive's web server is enabled, the
    /// drive's parameter the presenter names (EnableWebParameter, in the RAM configuration) being
    /// 1; the panel reads it (GetInfo "EnableWebServer") and sets it (SetInfo, a boolean).
    /// </summary>
    public abstract class WebServerBusinessPresenter : SketchViewBaseBusinessPresenter
    {
        private const string EnableWebServer = "EnableWebServer";
        private const string DeviceParameterModelPath = "#DEV#Drive#DeviceModule.CD.ParameterModel";

        protected abstract string EnableWebParameter { get; }

        private IAttribute EnableWebAttribute => kernel?.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + DeviceParameterModelPath)
            ?.parameterManagerPort?.GetAttribute("MDL#DeviceParameters|CFG#RAM|PRM#" + EnableWebParameter + "|ATB#Value");

        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            if (request is SetInfoRqst setInfo && setInfo.InfoId == EnableWebServer)
            {
                IAttribute enableWeb = EnableWebAttribute;
                bool success = enableWeb != null && setInfo.Value is bool enable && enableWeb.ChangeFromString(this, enable ? "1" : "0");
                return new SetInfoRsp(panelId) { InfoId = setInfo.InfoId, Success = success };
            }
            return base.TreatCurrentRequest(request);
        }

        protected override UiResponseMessage GetInfoIdValue(string infoId)
        {
            if (infoId == EnableWebServer)
                return new GetInfoRsp(panelId) { InfoId = infoId, Value = EnableWebAttribute?.AsString() == "1" };
            return base.GetInfoIdValue(infoId);
        }
    }
}
