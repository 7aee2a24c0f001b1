using System.Threading;
using ArchitectureLayer.Architecture;
using KernelInterfaces.Techno;
using UIMessagesLibrary.UISpecificMessages;

namespace GUILibraryInterfaces.UIPresenter
{
    /// <summary>
    /// The business side of a panel: treats the requests its HMI presenter sends and raises the
    /// events meant for the panel. The GUI manager creates it for the panel id, gives it the
    /// kernel and initializes it.
    /// </summary>
    public class BusinessPresenter
    {
        protected IKernel kernel;
        protected string panelId;

        public string PanelId => panelId;

        private DataLinker linker;

        /// <summary>The links of this presenter to the kernel's data; all are removed when the presenter is released.</summary>
        protected DataLinker Linker => linker ?? (linker = new DataLinker(this, kernel));

        /// <summary>Raised with the events this presenter sends to its panel.</summary>
        public event DtmEventOccuredEventHandler HMIEventOccured;

        public virtual void SetKernel(IKernel kernel)
        {
            this.kernel = kernel;
        }

        public virtual bool InitializePresenter(string id)
        {
            panelId = id;
            return true;
        }

        /// <summary>Called when the panel is released; the presenter stops sending events.</summary>
        public virtual bool ReleasePresenter()
        {
            linker?.UnRegisterAllLinks();
            HMIEventOccured = null;
            return true;
        }

        /// <summary>Treats a request of the panel; those this class does not know go to TreatCurrentExternalRequest.</summary>
        public virtual UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            return TreatCurrentExternalRequest(request);
        }

        /// <summary>Treats a request that no presenter of the hierarchy knows; null: no answer.</summary>
        public virtual UiResponseMessage TreatCurrentExternalRequest(UiRequestMessage request)
        {
            return null;
        }

        /// <summary>The data linked to one of the panel's properties changed: the panel is told.</summary>
        public virtual void NotificationLinkedDataHasChanged(object objectId, object newValue)
        {
            NotifyHMIEventOccured(new NotificationLinkedPropertyChanged(panelId)
            {
                PropertyName = objectId?.ToString(),
                PropertyValue = newValue
            });
        }

        protected void NotifyHMIEventOccured(UiEventMessage eventMessage)
        {
            NotifyHMIEventOccured(new[] { eventMessage }, true);
        }

        protected void NotifyHMIEventOccured(UiEventMessage[] eventMessages)
        {
            NotifyHMIEventOccured(eventMessages, true);
        }

        /// <summary>
        /// Sends events to the panel: at once on this thread when synchronous, else from the
        /// thread pool so that the caller goes on.
        /// </summary>
        protected void NotifyHMIEventOccured(UiEventMessage[] eventMessages, bool synchronous)
        {
            DtmEventOccuredEventHandler handler = HMIEventOccured;
            if (handler == null || eventMessages == null)
                return;
            if (synchronous)
                handler(eventMessages);
            else
                ThreadPool.QueueUserWorkItem(state => handler(eventMessages));
        }
    }
}
