/*
 * Feeds drive events into the warning-group settings dialog. Each EventInfo's id and value go to
 * SetEventInfoIdValue, which acts only on "MotorRunning": the dialog's grid is disabled while that
 * value is true and enabled when it is false. Responses to async requests are ignored.
 */
using System;
using GUILibraryInterfaces.UIPresenter;
using GUILibraryInterfaces.BaseClassContainer;
using KernelInterfaces.Techno;
using UIMessagesLibrary.UISpecificMessages;
using ATS48PlusDriveCommon;

namespace ATS48PlusDrivePanels.Diagnostic
{
    public class WarningGroupsSettingsHmiPresenter : HMIPresenter
    {
        private readonly WarningGroupsSettingsPanel _panelControl;

        public WarningGroupsSettingsHmiPresenter(WarningGroupsSettingsPanel panelControl)
            : base(panelControl.PanelId, panelControl)
        {
            _panelControl = panelControl;
        }

        public override void SetMessagesFromExternal(UiEventMessage[] eventMessages)
        {
            // Any exception, such as one from a null array or a non-bool MotorRunning value, ends
            // the loop, skips the base call and is discarded.
            try
            {
                for (int i = 0; i < eventMessages.Length; i++)
                {
                    if (eventMessages[i] is EventInfo eventInfo)
                    {
                        string infoId = eventInfo.InfoId;
                        object newValue = eventInfo.Value;
                        SetEventInfoIdValue(infoId, newValue);
                    }
                }

                base.SetMessagesFromExternal(eventMessages);
            }
            catch (Exception)
            {

            }
        }

        protected override void NotifyAsyncRequestFinish(UiResponseMessage[] responseMessages)
        {
            // do nothing
        }

        private void SetEventInfoIdValue(string infoId, object newValue)
        {
            if (infoId == "MotorRunning")
            {
                _panelControl?.ActivateWarningGroupSettingsPanelGrid((bool)newValue);
            }
        }
    }
}
