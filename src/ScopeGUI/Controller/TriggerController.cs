namespace ScopeGUI.Controller
{
    using ScopeGUI.IView;
    using ScopeGUI.Services;

    /// <summary>The controller of the trigger panel, on the scope configuration its data holds.</summary>
    public class TriggerController : Controller<IScopeView>
    {
        public TriggerController(ScopeGUI.ScopeData.TriggerData data, ServiceManager servicesManager)
            : base(servicesManager)
        {
            Data = data;
        }

        public ScopeGUI.ScopeData.TriggerData Data { get; }
    }
}
