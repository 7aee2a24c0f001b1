/*
 * Receives event messages for the activate zone and turns each recognised EventInfo id into a call
 * on one of the zone's public methods. All of those methods except SetInactiveBtnState move onto
 * the UI thread themselves. The presenter keeps a typed reference to the same zone it hands to the
 * base presenter, so it can reach members that PanelContainer lacks.
 */
using DeviceView.ControlPanel.BaseZone;
using KernelInterfaces.Techno;
using UIMessagesLibrary.UISpecificMessages;

namespace DeviceView.ControlPanel.ATVZones
{
    public class ATVActiveZonePresenter : ZoneBasePresenter
    {
        #region Properties

        private readonly ATVActivateZone atvActivateZone;

        #endregion

        #region Keys
        private const string ALLOWED_ZONE = "ALLOWED_ZONE";
        private const string UPDATE_ZONE_BUTTONS = "UPDATE_ZONE_BUTTONS";
        private const string SERVICE_BACKGROUND_RUN = "SERVICE_BACKGROUND_RUN";
        private const string INITIALIZE = "INITIALIZE";
        private const string ENABLED_ZONE = "ENABLED_ZONE";
        private const string DISABLE_INACTIVATE_BTN = "DISABLE_INACTIVATE_BTN";
        #endregion

        public ATVActiveZonePresenter(string panelId, ATVActivateZone atvActivateZone) : base(panelId, atvActivateZone)
        {
            this.atvActivateZone = atvActivateZone;
        }

        /// <summary>
        /// Entries that are not EventInfo are skipped, and a null or empty array skips the loop,
        /// but the base handler still receives the full array in every case.
        /// </summary>
        public override void SetMessagesFromExternal(UiEventMessage[] eventMessages)
        {
            if (eventMessages != null && eventMessages.Length != 0)
            {
                for (int i = 0; i < eventMessages.Length; i++)
                {
                    if (eventMessages[i] is EventInfo eventInfo)
                    {
                        SetEventInfoIdValue(eventInfo.InfoId, eventInfo.Value);
                    }
                }
            }
            base.SetMessagesFromExternal(eventMessages);
        }

        /// <summary>
        /// Ids are checked in turn, and the first match returns; unmatched ids are ignored. Every
        /// matched id except INITIALIZE unboxes value as bool, so those messages must carry a
        /// boolean; INITIALIZE ignores value.
        /// </summary>
        private void SetEventInfoIdValue(string infoId, object value)
        {
            if (infoId == ALLOWED_ZONE)
            {
                atvActivateZone.SetAllowedZone((bool)value);
                return;
            }

            if (infoId == UPDATE_ZONE_BUTTONS)
            {
                atvActivateZone.SetUpdateZoneButtons((bool)value);
                return;
            }

            if (infoId == INITIALIZE)
            {
                atvActivateZone.Initialize();
                return;
            }
            
            if (infoId == ENABLED_ZONE)
            {
                atvActivateZone.SetEnabledZone((bool)value);
                return;
            }

            if (infoId == DISABLE_INACTIVATE_BTN)
            {
                atvActivateZone.SetInactiveBtnState((bool)value);
            }
        }
    }
}
