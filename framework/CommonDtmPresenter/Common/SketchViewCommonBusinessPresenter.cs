using System.Collections.Generic;
using GUIDeviceLibrary.SketchView;
using KernelInterfaces.Techno;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using UIMessagesLibrary.UISpecificMessages;

namespace CommonDtmPresenter.Common
{
    /// <summary>
    /// The business side of a sketch view showing drive parameters: the panel hands its controls
    /// (SetInfo "Initialize", each naming a parameter of the drive's RAM configuration), which take
    /// the parameters' displayed values and visibility, and releases them (SetInfo "Unload"); its
    /// actions go to PerformAction, and it tells whether the drive is online ("IsOnline").
    /// </summary>
    public class SketchViewCommonBusinessPresenter : SketchViewBaseBusinessPresenter
    {
        private const string DeviceParameterModelPath = "#DEV#Drive#DeviceModule.CD.ParameterModel";

        /// <summary>The drive's parameter model.</summary>
        protected ParametersManagerBrick _devicePm;

        /// <summary>The controls the panel shows, by id.</summary>
        protected Dictionary<string, SketchviewControlInfo> SketchviewControlsInfo { get; set; } = new Dictionary<string, SketchviewControlInfo>();

        /// <summary>The drive's model "DeviceParameters"; null without a drive parameter model.</summary>
        protected IModel DeviceModel
        {
            get { return _devicePm?.GetModel("DeviceParameters"); }
        }

        public override bool InitializePresenter(string id)
        {
            base.InitializePresenter(id);
            _devicePm = kernel?.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + DeviceParameterModelPath);
            return true;
        }

        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            if (request is SetInfoRqst setInfo && (setInfo.InfoId == "Initialize" || setInfo.InfoId == "Unload"))
            {
                SetInfoRsp response = new SetInfoRsp(panelId) { InfoId = setInfo.InfoId, Success = true };
                if (setInfo.InfoId == "Initialize")
                    response.Success = Initialize(setInfo.Value as Dictionary<string, SketchviewControlInfo>);
                else
                    Unload();
                return response;
            }
            if (request is PerformActionRqst action)
                return PerformAction(action.ActionId, action.Arguments);
            return base.TreatCurrentRequest(request);
        }

        /// <summary>
        /// Takes the panel's controls: each control whose parameter stands in the drive's RAM
        /// configuration gets its displayed value and is enabled unless the parameter is hidden.
        /// False without controls or without the drive's model.
        /// </summary>
        public virtual bool Initialize(Dictionary<string, SketchviewControlInfo> controlsInfo)
        {
            SketchviewControlsInfo = controlsInfo ?? new Dictionary<string, SketchviewControlInfo>();
            IModel model = DeviceModel;
            if (controlsInfo == null || model == null)
                return false;
            foreach (SketchviewControlInfo control in controlsInfo.Values)
            {
                IParameter parameter = string.IsNullOrEmpty(control.ParameterCode) ? null : model.GetConfiguration("RAM")?.GetParameter(control.ParameterCode);
                if (parameter != null)
                {
                    control.Value = parameter.GetAttribute("Value")?.AsDisplayedValue();
                    control.ValueControlEnabled = parameter.GetAttribute("Hidden")?.AsBoolean() != true;
                }
            }
            return true;
        }

        /// <summary>Forgets the panel's controls.</summary>
        public virtual void Unload()
        {
            SketchviewControlsInfo.Clear();
        }

        /// <summary>No action is known at this level: the response reports failure.</summary>
        public virtual UiResponseMessage PerformAction(string actionId, object arguments)
        {
            return new PerformActionRspExt(panelId) { ActionId = actionId, Success = false };
        }

        protected override UiResponseMessage GetInfoIdValue(string infoId)
        {
            if (infoId == "IsOnline")
                return new GetInfoRsp(panelId) { InfoId = infoId, Value = IsOnline };
            return base.GetInfoIdValue(infoId);
        }

        /// <summary>Sends an information to the panel.</summary>
        protected void SendInfoToHmi(string infoId, object value)
        {
            NotifyHMIEventOccured(new EventInfo(panelId) { InfoId = infoId, Value = value });
        }
    }
}
