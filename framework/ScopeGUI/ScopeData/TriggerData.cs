using ScopeGUI.Architecture.ScopeModel;
using ScopeGUI.Services;

namespace ScopeGUI.ScopeData
{
    /// <summary>The data behind the trigger panel: the scope configuration its controller edits.</summary>
    public class TriggerData
    {
        public TriggerData(ServiceManager servicesManager)
        {
            Configuration = servicesManager.GetService<IScopeConfiguration>();
        }

        public IScopeConfiguration Configuration { get; }
    }
}
