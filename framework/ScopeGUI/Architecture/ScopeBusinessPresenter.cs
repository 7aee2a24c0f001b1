using System.Linq;
using GUILibraryInterfaces.UIPresenter;
using KernelInterfaces.Techno;
using ScopeCommon;
using ScopeGUI.Architecture.ScopeModel;
using ScopeGUI.Controller;
using ScopeGUI.IView;
using ScopeGUI.Services;
using UIMessagesLibrary.UISpecificMessages;

namespace ScopeGUI.Architecture
{
    /// <summary>
    /// Joins the scope controllers to the faceplate that shows the scope. As the business presenter
    /// of the faceplate's panel ("Oscilloscope"), it creates the ScopeController on the device's
    /// scope brick, hands the controllers' information to the panel as events of the same id,
    /// answers the panel's "Channels", "Traces" and "ScopeType" and performs its actions: the scope
    /// functions' calls, "DeleteAllTraces" and "SaveTraceImage".
    /// </summary>
    public class ScopeBusinessPresenter : BusinessPresenter, IScopeView
    {
        private ScopeGUIBrick brick;

        public ScopeBusinessPresenter()
        {
            View = this;
        }

        public ScopeBusinessPresenter(IScopeView view)
        {
            View = view;
        }

        public IScopeView View { get; }

        public ScopeController Controller { get; private set; }

        /// <summary>Refuses while the DTM holds no device with a scope.</summary>
        public override bool InitializePresenter(string id)
        {
            brick = kernel?.ElementsProvider.GetElements<ScopeGUIBrick>().FirstOrDefault();
            if (brick == null)
            {
                return false;
            }
            Controller = new ScopeController(brick, brick.Services);
            Controller.SetBusinessPresenter(this);
            brick.Controller = Controller;
            return base.InitializePresenter(id);
        }

        public override bool ReleasePresenter()
        {
            if (brick?.Controller == Controller)
            {
                brick.Controller = null;
            }
            return base.ReleasePresenter();
        }

        public void ReceiveInfo(string infoId, object data)
        {
            NotifyHMIEventOccured(new HMIEventMessage(panelId, infoId, data));
        }

        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            GetInfoRqst info = request as GetInfoRqst;
            if (info != null)
            {
                return new GetInfoRsp(panelId) { InfoId = info.InfoId, Value = Info(info.InfoId) };
            }
            PerformActionRqst action = request as PerformActionRqst;
            if (action != null)
            {
                return new PerformActionRspExt(panelId) { Result = Perform(action.ActionId) };
            }
            return base.TreatCurrentRequest(request);
        }

        private object Info(string infoId)
        {
            switch (infoId)
            {
                case "Channels":
                    return Controller.GetCurrentChannelParameters();
                case "Traces":
                    return brick.Services.GetService<IScopeConfiguration>().TraceDataList.Where(t => t.Type != TraceType.None)
                        .Select(t => new TraceControlInfo { TraceId = t.Id, Type = t.Type, Data = t.Data }).ToList();
                case "ScopeType":
                    return Controller.SelectedScopeType;
                default:
                    return null;
            }
        }

        private object Perform(string actionId)
        {
            switch (actionId)
            {
                case "DeleteAllTraces":
                    return Controller.DeleteAllTraces();
                case "SaveTraceImage":
                    return Controller.SaveTraceImage();
                default:
                    return ScopeFunctionService.Calls.ContainsKey(actionId) && ScopeFunctionService.Calls[actionId](Controller);
            }
        }
    }
}
