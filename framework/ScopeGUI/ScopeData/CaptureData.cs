using ScopeGUI.Architecture.ScopeModel;
using ScopeGUI.Services;

namespace ScopeGUI.ScopeData
{
    /// <summary>The data behind the capture panel: the scope configuration its controller edits.</summary>
    public class CaptureData
    {
        public CaptureData(ServiceManager servicesManager)
        {
            Configuration = servicesManager.GetService<IScopeConfiguration>();
        }

        public IScopeConfiguration Configuration { get; }
    }
}
