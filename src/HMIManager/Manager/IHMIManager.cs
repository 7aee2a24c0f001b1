using System.Windows.Forms;
using GUILibraryInterfaces.Common;

namespace HMIManager.Manager
{
    /// <summary>
    /// Interface for HMIManager
    /// </summary>
    public interface IHMIManager
    {
        /// <summary>
        /// Runs the action configured on the widget for the given event name.
        /// </summary>
        void ExecuteAction(GUILibraryInterfaces.LinkerWidgetToPM.IActionsControl widget
            , string eventName, GUILibraryInterfaces.Common.ActionProperty action);

        /// <summary>
        /// Gets the full absolute bin path.
        /// </summary>
        /// <returns></returns>
        object GetFullAbsoluteBinPath();
    }
}
