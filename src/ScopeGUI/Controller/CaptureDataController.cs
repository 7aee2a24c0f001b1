namespace ScopeGUI.Controller
{
    using ScopeGUI.IView;
    using ScopeGUI.Services;

    /// <summary>The controller of the capture panel, on the scope configuration its data holds.</summary>
    public class CaptureDataController : Controller<IScopeView>
    {
        public CaptureDataController(ScopeGUI.ScopeData.CaptureData data, ServiceManager servicesManager)
            : base(servicesManager)
        {
            Data = data;
        }

        public ScopeGUI.ScopeData.CaptureData Data { get; }
    }
}
