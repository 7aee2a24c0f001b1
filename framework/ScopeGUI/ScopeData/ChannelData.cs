using ScopeGUI.Architecture.ScopeModel;
using ScopeGUI.Services;

namespace ScopeGUI.ScopeData
{
    /// <summary>The data behind the channels panel: the scope configuration its controller edits.</summary>
    public class ChannelData
    {
        public ChannelData(ServiceManager servicesManager)
        {
            Configuration = servicesManager.GetService<IScopeConfiguration>();
        }

        public IScopeConfiguration Configuration { get; }
    }
}
