using ArchitectureLayer.Architecture;
using CommonDtmShared.SafetyModule;

namespace ControlPanelBusinessPresenter.BaseZone
{
    /// <summary>Shows the safety screens of the control panel through the kernel's functions manager.</summary>
    public class DisplaySafetyDialogBox
    {
        private const string LocalStopWarningScreen = "DeviceView.CommandPanel.LocalStopWarningScreen";
        private const string ControlPanelDisableDangerScreen = "DeviceView.CommandPanel.ControlPanelDisableDangerScreen";

        public void DisplayLocalStopScreen(IKernel kernel)
        {
            new SafetyModuleUtilityClass().DisplayComplexDialogBox(kernel, LocalStopWarningScreen, new object[0]);
        }

        /// <summary>Whether the user confirms, with OK (answer 1), that the control panel gives up the control of the motor.</summary>
        public bool DisplayControlPanelDisableScreen(IKernel kernel)
        {
            object[] answer = new SafetyModuleUtilityClass().DisplayComplexDialogBox(kernel, ControlPanelDisableDangerScreen, new object[0]);
            return answer != null && answer.Length > 0 && System.Convert.ToInt32(answer[0]) == 1;
        }
    }
}
