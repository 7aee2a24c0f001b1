using System.Collections.Generic;

namespace CommonDtmPresenter.DiagnosticsTab
{
    /// <summary>
    /// The warning groups settings grid shared by the devices: the grid of the warning groups
    /// settings screen, writing to an online drive the warning-group parameters that the device's
    /// subclass lists in AlarmSettingParamList.
    /// </summary>
    public class WarningGroupsSettingsGridBusinessPresenter : Ats48PlusDrivePanelPresenters.Diagnostics.WarningGroupsSettingsGridBusinessPresenter
    {
        /// <summary>The device's warning-group parameter codes; empty until a subclass adds them.</summary>
        protected List<string> AlarmSettingParamList { get; } = new List<string>();

        protected override IList<string> AlarmSettingParams => AlarmSettingParamList;
    }
}
