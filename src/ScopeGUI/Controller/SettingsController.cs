namespace ScopeGUI.Controller
{
    using ScopeGUI.IView;
    using ScopeGUI.Services;

    /// <summary>The controller of the drive settings panel, on the scope configuration its data holds.</summary>
    public class SettingsController : Controller<IScopeView>
    {
        public SettingsController(ScopeGUI.ScopeData.SettingsData data, ServiceManager servicesManager)
            : base(servicesManager)
        {
            Data = data;
        }

        public ScopeGUI.ScopeData.SettingsData Data { get; }
    }
}
