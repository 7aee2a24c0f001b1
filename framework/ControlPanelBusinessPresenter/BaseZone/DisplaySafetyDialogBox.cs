using ArchitectureLayer.Architecture;
using CommonDtmShared.SafetyModule;

namespace ControlPanelBusinessPresenter.BaseZone
{
    /// <summary>Shows the safety screens of the control panel through the kernel's functions manager.</summary>
    public class DisplaySafetyDialogBox
    {
        private const string LocalStopWarningScreen = "DeviceView.CommandPanel.LocalStopWarningScreen";

        public void DisplayLocalStopScreen(IKernel kernel)
        {
            new SafetyModuleUtilityClass().DisplayComplexDialogBox(kernel, LocalStopWarningScreen, new object[0]);
        }
    }
}
