namespace ScopeGUI.Controller
{
    using System.Threading;
    using ArchitectureLayer.Architecture;
    using ScopeGUI.Architecture;
    using ScopeGUI.Architecture.ScopeModel;
    using ScopeGUI.IView;
    using ScopeGUI.Services;

    /// <summary>
    /// The base of the scope controllers: the services and kernel they work with, the faceplate
    /// they send information to (their view, else the business presenter's) and the scope menu.
    /// </summary>
    public abstract class Controller<TView> where TView : class, IScopeView
    {
        protected readonly ServiceManager servicesManager;
        protected IKernel kernel;
        protected ScopeGUIBrick scopeGUIBrick;
        protected string funcModelId;
        private TView view;
        private ScopeBusinessPresenter businessPresenter;

        protected Controller(ServiceManager servicesManager)
        {
            this.servicesManager = servicesManager;
        }

        public bool Loading { get; set; }

        public TView View
        {
            get { return view; }
            set
            {
                view = value;
                OnViewSet();
            }
        }

        public void SetKernel(IKernel kernel)
        {
            this.kernel = kernel;
        }

        public virtual void SetBusinessPresenter(ScopeBusinessPresenter presenter)
        {
            businessPresenter = presenter;
        }

        protected virtual void OnViewSet()
        {
        }

        protected void SendInfoToHMI(string infoId, object data)
        {
            ((IScopeView)view ?? businessPresenter?.View)?.ReceiveInfo(infoId, data);
        }

        protected void SendInfoToHMIAsync(string infoId, object data)
        {
            ThreadPool.QueueUserWorkItem(state => SendInfoToHMI(infoId, data));
        }

        protected void SetMenuCheckedState(string functionId, bool state)
        {
            scopeGUIBrick?.FunctionManager?.ChangeFunctionState(funcModelId, functionId, "Status.checked", state.ToString().ToLowerInvariant());
        }

        /// <summary>Checks the menu entry of the scope type the configuration now holds.</summary>
        protected void ConfigureScopeService()
        {
            IScopeConfiguration configuration = servicesManager.GetService<IScopeConfiguration>();
            SetMenuCheckedState(ScopeCommon.ScopeFunctionServiceConstants.ScopeSlowService, configuration.ActiveScopeType == ScopeCommon.ScopeType.Slow);
            SetMenuCheckedState(ScopeCommon.ScopeFunctionServiceConstants.ScopeFastService, configuration.ActiveScopeType == ScopeCommon.ScopeType.Fast);
        }
    }
}
