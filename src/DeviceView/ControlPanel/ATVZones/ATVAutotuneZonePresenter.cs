/*
 * Routes event messages to the autotune zone and remembers the latest fault and motor-running
 * flags. Each of those two events stores its own flag and then passes the OR of both to
 * ChangeZoneState. Button-update and allowed-flag events are passed to the zone unchanged.
 */
using DeviceView.ControlPanel.BaseZone;
using KernelInterfaces.Techno;
using UIMessagesLibrary.UISpecificMessages;

namespace DeviceView.ControlPanel.ATVZones
{
    public class ATVAutotuneZonePresenter : ZoneBasePresenter
    {
        #region Keys

        private const string UPDATE_ZONE_BUTTONS = "UPDATE_ZONE_BUTTONS";
        private const string IN_FAULT_STATUS_CHANGE = "IN_FAULT_VALUE_CHANGE";
        private const string AUTO_TUNE_ALLOWED_VALUE_CHANGE = "AUTO_TUNE_ALLOWED_VALUE_CHANGE";
        private const string MOTOR_RUNNING_STATUS_CHANGE = "MOTOR_RUNNING_STATUS_CHANGE";
        #endregion
        public readonly ATVAutotuneZone atvAutotuneZone;
        /// <summary>
        /// Both flags start false, so until a fault or running event arrives the zone treats the
        /// drive as neither faulted nor running.
        /// </summary>
        private bool inFault;
        private bool motorRunning;

        public ATVAutotuneZonePresenter(string panelId, ATVAutotuneZone atvAutotuneZone) : base(panelId, atvAutotuneZone)
        {
            this.atvAutotuneZone = atvAutotuneZone;
        }

        /// <summary>
        /// Same dispatch as the activate presenter: entries that are not EventInfo are skipped, a
        /// null or empty array skips the loop, and the base handler always gets the array
        /// afterwards.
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
        /// The first matching id wins and returns; unknown ids are dropped. Every handled id
        /// unboxes value as bool.
        /// </summary>
        private void SetEventInfoIdValue(string infoId, object value)
        {
            if (infoId == UPDATE_ZONE_BUTTONS)
            {
                atvAutotuneZone.SetUpdateZoneButtons((bool)value);
                return;
            }
            // Example: fault true, then motor false, still passes true and keeps the buttons off.
            // Only a later fault false, with motor still false, passes false to ChangeZoneState.
            if (infoId == IN_FAULT_STATUS_CHANGE)
            {
                inFault = (bool)value;
                atvAutotuneZone.ChangeZoneState(inFault || motorRunning);
                return;
            }
            if (infoId == AUTO_TUNE_ALLOWED_VALUE_CHANGE)
            {
                atvAutotuneZone.SetAutotuneAllowedStatus((bool)value);
                return;
            }
            // Motor running and fault both use ChangeZoneState, so true from either disables the
            // buttons. The buttons stay disabled while either condition still holds.
            if (infoId == MOTOR_RUNNING_STATUS_CHANGE)
            {
                motorRunning = (bool)value;
                atvAutotuneZone.ChangeZoneState(inFault || motorRunning);
            }
        }
    }
}
