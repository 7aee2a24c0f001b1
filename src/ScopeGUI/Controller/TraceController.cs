namespace ScopeGUI.Controller
{
    using System.Collections.Generic;
    using ScopeGUI.Architecture.ScopeModel;
    using ScopeGUI.IView;
    using ScopeGUI.Services;

    /// <summary>Clears the traces and shows or hides their legend.</summary>
    public class TraceController : Controller<IScopeView>
    {
        public TraceController(ServiceManager servicesManager)
            : base(servicesManager)
        {
        }

        public void DeleteAllTrace()
        {
            foreach (TraceData trace in servicesManager.GetService<IScopeConfiguration>().TraceDataList)
            {
                trace.Type = ScopeCommon.TraceType.None;
                trace.TimeData = new Dictionary<double, double>();
                trace.Data = new Dictionary<double, double>();
            }
            SendInfoToHMI(ScopeCommon.MessageIds.Event.ClearTraceHMI, string.Empty);
        }

        public void ShowLegend(bool show)
        {
            SendInfoToHMI("ShowLegend", show);
        }
    }
}
