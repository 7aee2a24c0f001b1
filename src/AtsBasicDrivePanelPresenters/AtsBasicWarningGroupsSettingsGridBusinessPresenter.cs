/*
 * Adds ten fixed alarm-setting parameter codes to the inherited AlarmSettingParamList at
 * construction; any exception thrown while adding them is swallowed.
 */
using CommonDtmPresenter.DiagnosticsTab;
using System;

namespace AtsBasicDrivePanelPresenters
{
    public class AtsBasicWarningGroupsSettingsGridBusinessPresenter : WarningGroupsSettingsGridBusinessPresenter
    {

        public AtsBasicWarningGroupsSettingsGridBusinessPresenter()
        {
            try
            {
                string[] alarmSettingParamList = { "AG1A", "AG2A", "AG3A", "AG4A", "AG5A", "AG1B", "AG2B", "AG3B", "AG4B", "AG5B" };
                AlarmSettingParamList.AddRange(alarmSettingParamList);

            }
            catch (Exception)
            {
                // ignored
            }
        }

    }
}
