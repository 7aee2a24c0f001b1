using ScopeGUI.Architecture.ScopeModel;
using ScopeGUI.Services;

namespace ScopeGUI.ScopeData
{
    /// <summary>The data behind the settings panel: the scope configuration its controller edits.</summary>
    public class SettingsData
    {
        public SettingsData(ServiceManager servicesManager)
        {
            Configuration = servicesManager.GetService<IScopeConfiguration>();
        }

        public IScopeConfiguration Configuration { get; }
    }
}
