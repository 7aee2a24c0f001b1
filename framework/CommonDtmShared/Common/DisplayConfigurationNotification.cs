using System.Collections.Generic;
using System.Linq;
using ArchitectureLayer.Architecture;
using RENLAVO.FM;
using RENLAVO.FM.Architecture;

namespace CommonDtmShared.Common
{
    /// <summary>
    /// Asks the user, through the kernel's functions manager, to confirm a restore that replaces
    /// the device's configuration.
    /// </summary>
    public class DisplayConfigurationNotification
    {
        private readonly IKernel _kernel;

        public DisplayConfigurationNotification(IKernel kernel)
        {
            _kernel = kernel;
        }

        /// <summary>
        /// Shows a Yes/No warning naming the file, whose Yes is the Continue its callers read (023's
        /// restore backup, 094's restore security configuration); gives Cancel when no functions
        /// manager can show it.
        /// </summary>
        public MsgBt ShowRestoreWarningMessage(string filePath)
        {
            FunctionsManagerBrick functionsManager = _kernel?.ElementsProvider?.GetElements<FunctionsManagerBrick>()?.FirstOrDefault();
            if (functionsManager == null)
            {
                return MsgBt.Cancel;
            }
            var settings = new MsgConf(MsgIco.Warning, MsgStyle.YesNo, MsgBt.No, "Restore");
            return functionsManager.DisplayMessageDialogBox(settings, new List<string>
            {
                "The configuration in " + filePath + " will replace the device's current configuration.",
                "Continue?"
            });
        }
    }
}
