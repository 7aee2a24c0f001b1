using System.Collections.Generic;
using System.Linq;
using ArchitectureLayer.Architecture;
using RENLAVO.FM;
using RENLAVO.FM.Architecture;

namespace ScopeGUI.Services
{
    /// <summary>
    /// Shows message dialog boxes through the functions manager of a kernel: the one given with the
    /// message, else the one SetResource named.
    /// </summary>
    public static class DialogService
    {
        private static IKernel resourceKernel;

        /// <summary>Names the kernel whose functions manager shows the dialog boxes.</summary>
        public static void SetResource(IKernel kernel)
        {
            resourceKernel = kernel;
        }

        /// <summary>The button the user pressed; Cancel when the kernel has no functions manager to ask.</summary>
        public static MsgBt DisplayMessageDialogBox(MsgConf settings, IKernel kernel, List<string> textLinesList)
        {
            FunctionsManagerBrick functionsManager = (kernel ?? resourceKernel)?.ElementsProvider.GetElements<FunctionsManagerBrick>().FirstOrDefault();
            return functionsManager != null ? functionsManager.DisplayMessageDialogBox(settings, textLinesList) : MsgBt.Cancel;
        }

        /// <summary>The answer of the dialog panel of the id, null when the kernel has no functions manager to show it.</summary>
        public static object[] ShowDialog(string panelId, IKernel kernel, object[] userData)
        {
            FunctionsManagerBrick functionsManager = (kernel ?? resourceKernel)?.ElementsProvider.GetElements<FunctionsManagerBrick>().FirstOrDefault();
            return functionsManager?.DisplayComplexDialogBox(panelId, userData);
        }
    }
}
