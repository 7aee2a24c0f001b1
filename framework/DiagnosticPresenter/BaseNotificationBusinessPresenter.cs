using System;
using System.Data;
using GUIDeviceLibrary.SketchView;
using KernelInterfaces.Techno;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using UIMessagesLibrary.UISpecificMessages;

namespace DiagnosticPresenter
{
    /// <summary>
    /// The business side of a notification panel (current alarms or faults, their history): it
    /// answers the panel's "Initialize" and "Notification" requests and, for one notification, its
    /// probable cause, troubleshooting link and recorded parameters from the subclass; it follows
    /// the environment's synchronized state and sends the panel the informations the subclass
    /// gives it.
    /// </summary>
    public abstract class BaseNotificationBusinessPresenter : SketchViewBaseBusinessPresenter
    {
        private const string EnvironmentModelId = "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
        private const string SynchronizedPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";

        private IAttribute synchronized;

        public override bool InitializePresenter(string id)
        {
            bool result = base.InitializePresenter(id);
            synchronized = kernel?.ElementsProvider?.GetElement<ParametersManagerBrick>(kernel.DomainId + EnvironmentModelId)?.parameterManagerPort?.GetAttribute(SynchronizedPath);
            if (synchronized != null)
                synchronized.ValueChanged += OnSynchronizationChanged;
            return result;
        }

        public override bool ReleasePresenter()
        {
            if (synchronized != null)
                synchronized.ValueChanged -= OnSynchronizationChanged;
            return base.ReleasePresenter();
        }

        protected override UiResponseMessage GetInfoIdValue(string infoId)
        {
            return GetInfoIdValue(infoId, null);
        }

        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            if (request is GetInfoRqst getInfo)
                return GetInfoIdValue(getInfo.InfoId, getInfo.arguments);
            return base.TreatCurrentRequest(request);
        }

        private UiResponseMessage GetInfoIdValue(string infoId, object[] arguments)
        {
            string id = arguments != null && arguments.Length > 0 ? arguments[0] as string : null;
            switch (infoId)
            {
                case "Initialize":
                    return new GetInfoRsp(panelId) { InfoId = infoId, Value = Initialize() };
                case "Notification":
                    return new GetInfoRsp(panelId) { InfoId = infoId, Value = GetNotification() };
                case "GetProbableCause":
                    return new GetInfoRsp(panelId) { InfoId = infoId, Value = GetProbableCause(id) };
                case "GetTroubleshootLink":
                    return new GetInfoRsp(panelId) { InfoId = infoId, Value = GetTroubleshootLink(id) };
                case "GetNotificationParameterList":
                    int controlId = arguments != null && arguments.Length > 1 ? Convert.ToInt32(arguments[1]) : 0;
                    return new GetInfoRsp(panelId) { InfoId = infoId, Value = GetNotificationParameterList(id, controlId) };
                default:
                    return base.GetInfoIdValue(infoId);
            }
        }

        /// <summary>Finds what the notifications are read from; false when it cannot.</summary>
        protected abstract bool Initialize();

        /// <summary>The notifications the panel shows.</summary>
        protected abstract object GetNotification();

        protected abstract string GetProbableCause(string id);

        protected abstract string GetTroubleshootLink(string id);

        /// <summary>The parameters recorded with the notification the panel's control shows.</summary>
        protected abstract DataTable GetNotificationParameterList(string id, int controlId);

        /// <summary>The drive was connected or disconnected (the synchronized state reads "YES" or "NO").</summary>
        protected virtual void OnSynchronizationChanged(object sender, IAttribute attribute)
        {
        }

        /// <summary>Sends the panel a new value of one of its informations.</summary>
        protected void SendInfoToHMI(string infoId, object value)
        {
            NotifyHMIEventOccured(new EventInfo(panelId) { InfoId = infoId, Value = value });
        }
    }
}
