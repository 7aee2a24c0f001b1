/*
 * Warning-group settings presenter whose constructor adds fifteen fixed parameter codes to the
 * inherited AlarmSettingParamList, swallowing any exception.
 */
using System;
using CommonDtmPresenter.DiagnosticsTab;

namespace AtsOptimumDrivePanelPresenters
{
    /// <summary>
    /// <para>Presenter for Warning group settings Panel .</para>
    /// </summary>
    public class AtsOptimumWarningGroupsSettingsGridBusinessPresenter : WarningGroupsSettingsGridBusinessPresenter
    {
        public AtsOptimumWarningGroupsSettingsGridBusinessPresenter()
        {
            try
            {
                // The base constructor runs first, so these codes are appended after anything it
                // put in the list.
                string[] tempParamList = { "AG1A", "AG2A", "AG3A", "AG4A", "AG5A", "AG12", "AG22", "AG32", "AG42", "AG52", "AG1B", "AG2B", "AG3B", "AG4B", "AG5B" };
                AlarmSettingParamList.AddRange(tempParamList);
            }
            catch (Exception)
            {
                // ignored
            }
        }
    }
}
