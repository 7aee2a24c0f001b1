using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Messages;
using GUILibraryInterfaces.BaseClassContainer;
using GUILibraryInterfaces.DialogBox;
using GUILibraryInterfaces.PopUpManager;
using GUILibraryInterfaces.UIPresenter;
using GUIManager.Common;
using KernelInterfaces.Techno;
using UIMessagesLibrary.UIGenericMessage;
using UIMessagesLibrary.UISpecificMessages;

namespace GUIManager.Architecture
{
    /// <summary>
    /// The GUI manager of a device domain ("GUIModule.CD.GUIManager" in module "GUIModule"): knows
    /// the panels its context declares, creates their panels and business presenters, and is the
    /// UI messaging between them: each request goes to the business presenter of the panel it
    /// names, and the presenters' events go to the panels.
    /// </summary>
    /// <remarks>
    /// Context: &lt;Panel id="..." type="panel class" presenter="business presenter class"&gt;
    /// &lt;Configuration&gt;...&lt;/Configuration&gt;&lt;/Panel&gt;, one per panel.
    /// </remarks>
    public class GUIManagerBrick : Brick, IAKUIMessaging, IPanelProvider
    {
        private const string _GUIManagerPortName = "GUIManagerPort";

        [ProvidedPort(_GUIManagerPortName)]
        public IGUIManagerPort guiManagerPort;

        private readonly Dictionary<string, PanelData> panels = new Dictionary<string, PanelData>();
        private readonly Dictionary<string, BusinessPresenter> presenters = new Dictionary<string, BusinessPresenter>();
        private readonly List<PanelContainer> shownPanels = new List<PanelContainer>();
        private readonly Dictionary<string, Dictionary<string, object>> functionalProperties = new Dictionary<string, Dictionary<string, object>>();

        /// <summary>The panel id the events for the HMI manager (the frame side of the screens) carry.</summary>
        public const string HmiManagerId = "HMIManager";

        /// <summary>Whether CreatePanel creates panels; the system device pauses it while the topology changes.</summary>
        public bool PanelsLoadingEnabled { get; set; } = true;

        /// <summary>The events the business presenters send to their panels.</summary>
        public event DtmEventOccuredEventHandler DtmSpecificEventOccured;

        public PanelData GetPanelData(string panelId)
        {
            PanelData panelData;
            lock (panels)
                return panelId != null && panels.TryGetValue(panelId, out panelData) ? panelData : null;
        }

        /// <summary>Declares a panel, as a Panel element of the context does.</summary>
        public void RegisterPanel(PanelData panelData)
        {
            lock (panels)
                panels[panelData.Id] = panelData;
        }

        /// <summary>
        /// The business presenter of the panel, created, given the kernel and initialized on
        /// first use; null when the panel is unknown, has no presenter or refuses to initialize
        /// (it is created again on the next use).
        /// </summary>
        public BusinessPresenter GetBusinessPresenter(string panelId)
        {
            lock (presenters)
            {
                BusinessPresenter presenter;
                if (panelId != null && presenters.TryGetValue(panelId, out presenter))
                    return presenter;
                PanelData panelData = GetPanelData(panelId);
                if (panelData?.PresenterType == null)
                    return null;
                presenter = (BusinessPresenter)Activator.CreateInstance(panelData.PresenterType);
                presenter.SetKernel(kernel);
                // Known and subscribed before it initializes: the states it sends meanwhile reach
                // the panel, and the requests the panel sends back reach it.
                presenters[panelId] = presenter;
                presenter.HMIEventOccured += OnHMIEventOccured;
                bool initialized = false;
                try
                {
                    initialized = presenter.InitializePresenter(panelId);
                }
                finally
                {
                    // One that refuses (or fails) is created again on the next use.
                    if (!initialized)
                    {
                        presenter.HMIEventOccured -= OnHMIEventOccured;
                        presenters.Remove(panelId);
                    }
                }
                if (!initialized)
                    return null;
                panelData.Presenter = presenter;
                return presenter;
            }
        }

        /// <summary>Creates the panel with the kernel and its configuration, its HMI presenter connected to this messaging.</summary>
        public PanelContainer CreatePanel(string panelId)
        {
            PanelData panelData = GetPanelData(panelId);
            if (panelData?.PanelType == null || !PanelsLoadingEnabled)
                return null;
            var panel = (PanelContainer)Activator.CreateInstance(panelData.PanelType);
            panel.SetKernel(kernel);
            if (!string.IsNullOrEmpty(panelData.Configuration))
                panel.SetConfiguration(panelData.Configuration);
            panel.PanelProvider = this;
            panel.Connect(panelId, this);
            lock (shownPanels)
            {
                Dictionary<string, object> properties;
                if (functionalProperties.TryGetValue(panelId, out properties))
                {
                    foreach (KeyValuePair<string, object> property in properties)
                        panel.SetPropertyValue(property.Key, property.Value);
                }
                shownPanels.Add(panel);
            }
            panel.Disposed += (sender, e) => { lock (shownPanels) shownPanels.Remove(panel); };
            return panel;
        }

        /// <summary>Sets a property of the panels of that id, those shown and those created later.</summary>
        public void SetFunctionalProperty(string panelId, string propertyName, object propertyValue)
        {
            List<PanelContainer> targets;
            lock (shownPanels)
            {
                Dictionary<string, object> properties;
                if (!functionalProperties.TryGetValue(panelId, out properties))
                    functionalProperties[panelId] = properties = new Dictionary<string, object>();
                properties[propertyName] = propertyValue;
                targets = shownPanels.FindAll(p => p.PanelId == panelId);
            }
            foreach (PanelContainer panel in targets)
                panel.SetPropertyValue(propertyName, propertyValue);
        }

        /// <summary>Sets a property of every panel shown.</summary>
        public void SetFunctionalProperty(string propertyName, object propertyValue)
        {
            List<PanelContainer> targets;
            lock (shownPanels)
            {
                targets = new List<PanelContainer>(shownPanels);
            }
            foreach (PanelContainer panel in targets)
                panel.SetPropertyValue(propertyName, propertyValue);
        }

        /// <summary>Sends an event (e.g. "ShowDtmCHMFile") to the HMI manager, the frame side of the screens.</summary>
        public void SendEventToHmiManager(string eventName, object value)
        {
            OnHMIEventOccured(new UiEventMessage[] { new HMIEventMessage(HmiManagerId, eventName, value) });
        }

        /// <summary>
        /// Shows a dialog box panel modally; returns its result, null for an unknown id. The
        /// dialog's business presenter lives while it shows: the next showing starts a new one.
        /// </summary>
        public object[] DisplayComplexDialogBox(string panelId, bool showBorder, params object[] userData)
        {
            PanelData panelData = GetPanelData(panelId);
            if (panelData?.PanelType == null)
                return null;
            var dialogBox = (PSDialogBoxGeneric)Activator.CreateInstance(panelData.PanelType);
            dialogBox.SetKernel(kernel);
            dialogBox.PanelProvider = this;
            if (!string.IsNullOrEmpty(panelData.Configuration))
                dialogBox.SetConfiguration(panelData.Configuration);
            try
            {
                using (dialogBox)
                    return DialogBoxDisplayer.Display(dialogBox, panelId, this, showBorder, null, userData);
            }
            finally
            {
                BusinessPresenter presenter;
                lock (presenters)
                {
                    if (presenters.TryGetValue(panelId, out presenter))
                    {
                        presenters.Remove(panelId);
                        ReleaseBusinessPresenter(presenter);
                    }
                }
            }
        }

        private void ReleaseBusinessPresenter(BusinessPresenter presenter)
        {
            presenter.HMIEventOccured -= OnHMIEventOccured;
            presenter.ReleasePresenter();
            PanelData panelData = GetPanelData(presenter.PanelId);
            if (panelData != null)
                panelData.Presenter = null;
        }

        #region IAKUIMessaging

        /// <summary>Each request goes to the business presenter of its panel; a request nobody treats answers null.</summary>
        public UiResponseMessage[] SendMessages(UiRequestMessage[] requests)
        {
            var responses = new UiResponseMessage[requests.Length];
            for (int i = 0; i < requests.Length; i++)
            {
                BusinessPresenter presenter = GetBusinessPresenter((requests[i] as PanelRequest)?.PanelId);
                responses[i] = presenter?.TreatCurrentRequest(requests[i]);
            }
            return responses;
        }

        /// <summary>Treats the requests on the thread pool; the callback (an AsyncCallback) gets the result.</summary>
        public IAsyncResult BeginSendMessages(UiRequestMessage[] requests, Delegate callbackSendComplete, object asyncState)
        {
            var asyncResult = new CustomAsyncResult((AsyncCallback)callbackSendComplete, asyncState);
            ThreadPool.QueueUserWorkItem(state => asyncResult.SetCompleted(SendMessages(requests), false));
            return asyncResult;
        }

        public UiResponseMessage[] EndSendMessages(IAsyncResult asyncResult)
        {
            asyncResult.AsyncWaitHandle.WaitOne();
            return (UiResponseMessage[])((CustomAsyncResult)asyncResult).Result;
        }

        /// <summary>A send cannot be stopped once queued: the call waits for it to end.</summary>
        public void CancelSendMessages(IAsyncResult asyncResult)
        {
            asyncResult.AsyncWaitHandle.WaitOne();
        }

        #endregion

        private void OnHMIEventOccured(UiEventMessage[] eventMessages)
        {
            DtmSpecificEventOccured?.Invoke(eventMessages);
        }

        #region Brick

        protected override void Loading(XmlDocument architectureElementConfiguration)
        {
            guiManagerPort = new GUIManagerPort(this);
        }

        protected override void OnLoadContext(XmlElement elementContext)
        {
            if (elementContext == null)
                return;
            foreach (XmlElement panel in elementContext.SelectNodes("Panel"))
            {
                string presenter = panel.GetAttribute("presenter");
                RegisterPanel(new PanelData(panel.GetAttribute("id"), ResolveType(panel.GetAttribute("type")),
                    presenter.Length > 0 ? ResolveType(presenter) : null,
                    panel.SelectSingleNode("Configuration")?.InnerXml));
            }
        }

        private static Type ResolveType(string typeName)
        {
            Type type = Type.GetType(typeName) ??
                        AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null);
            if (type == null)
                throw new TypeLoadException("The type '" + typeName + "' named in the GUI manager's context cannot be found.");
            return type;
        }

        // The GUI manager consumes no port, keeps no data and runs nothing between Start and
        // Stop: the life steps below have nothing to do.

        protected override void Initializing()
        {
        }

        protected override void LoadingData(XmlElement dataElement)
        {
        }

        protected override void Saving(XmlElement savedDataElement)
        {
        }

        /// <summary>Releases the business presenters it created.</summary>
        protected override void Releasing()
        {
            lock (presenters)
            {
                foreach (BusinessPresenter presenter in presenters.Values)
                    ReleaseBusinessPresenter(presenter);
                presenters.Clear();
            }
        }

        protected override void PortInitialized(string consumedPortId, IFunctionalPort initializedFunctionalPort)
        {
        }

        protected override void PortReleasing(string consumedPortId, IFunctionalPort releasingFunctionalPort)
        {
        }

        protected override void DomainInformationsListChanged(string domainId, List<string> addedInformations, List<string> removedInformations)
        {
        }

        protected override void RemoteDomainAdded(string addedRemoteDomainId, List<string> addedRemoteDomainInformationsList)
        {
        }

        protected override void RemoteDomainRemoved(string removedRemoteDomainId)
        {
        }

        public override void BeforeRelease()
        {
        }

        public override void Start()
        {
        }

        public override void Stop()
        {
        }

        #endregion
    }
}
