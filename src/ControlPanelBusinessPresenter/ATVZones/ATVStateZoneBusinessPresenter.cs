/*
 * Keeps the HMI's status text in step with the drive. Two label states are looked up by path, both
 * wired to one handler, and registered with the command panel manager at initialisation; the zone
 * has no commands. Whichever label changes, the handler sends the current status label, not the
 * main one, as UPDATE_STATUS, and GetInfoIdValue answers the same value on request.
 */
using ControlPanelBusinessPresenter.BaseZone;
using System;
using System.Collections.Generic;
using DeviceView.ControlPanel.Common;

namespace ControlPanelBusinessPresenter.ATVZones
{
    public class ATVStateZoneBusinessPresenter : ZoneBaseBusinessPresenter
    {
        #region Atributes
        State statusLabel;
        /// <summary>
        /// Only triggers updates; its own value is not sent anywhere in this class.
        /// </summary>
        State mainStatusLabel;
        
        const string UPDATE_STATUS = "UPDATE_STATUS";
        #endregion

        protected override List<State> StatesPathToRegister()
        {
            List<State> lst = new List<State>();

            statusLabel = RetreiveStateFromPath("MDL#Environment|CFG#ATVCommandState|PRM#State_CurrentStatusLabel|ATB#command.label");
            if (statusLabel != null)
            {
                statusLabel.stateChanged += new ZoneStateValueChangedHandler(NotifyCurrentStatusStateChanged);
                lst.Add(statusLabel);
            }

            mainStatusLabel = RetreiveStateFromPath("MDL#Environment|CFG#ATVCommandState|PRM#State_StatusLabel|ATB#command.label");
            if (mainStatusLabel != null)
            {
                mainStatusLabel.stateChanged += new ZoneStateValueChangedHandler(NotifyCurrentStatusStateChanged);
                lst.Add(mainStatusLabel);
            }

            return lst;
        }

        /// <summary>
        /// The zone has no commands, so an empty list is registered.
        /// </summary>
        protected override List<Command> CommandsPathToRegister()
        {
            List<Command> lst = new List<Command>();
            return lst;
        }
        
        /// <summary>
        /// initialize the control panel zone
        /// </summary>
        /// <param name="panelId">The panel Id.</param>
        /// <returns>The result of the method.</returns>
        public override bool InitializePresenter(string panelId)
        {
            bool result = false;
            // A null panel id returns false and registers nothing. Otherwise the order matches the
            // run zone: base initialisation, lookups that attach handlers, then registration if a
            // manager exists.
            if (panelId != null)
            {
                this.panelId = panelId;
                result = true;
                base.InitializePresenter(panelId);
                List<State> lstStates = StatesPathToRegister();

                List<Command> lstCommands = CommandsPathToRegister();

                if (_commandPanelManager != null)
                {
                    _commandPanelManager.RegisterZoneIdStates(lstStates);
                    _commandPanelManager.RegisterServiceIdCommands(lstCommands);
                }
            }
            return result;
        }

        public override bool ReleasePresenter()
        {
            // Skips a label that was never found or that has no handlers attached.
            if (statusLabel != null && statusLabel.stateChanged != null)
            {
                statusLabel.stateChanged -= NotifyCurrentStatusStateChanged;
            }

            if (mainStatusLabel != null && mainStatusLabel.stateChanged != null)
            {
                mainStatusLabel.stateChanged -= NotifyCurrentStatusStateChanged;
            }

            return true;
        }

        /// <summary>UPDATE_STATUS answers the current status label, which the zone shows as it starts.</summary>
        protected override KernelInterfaces.Techno.UiResponseMessage GetInfoIdValue(string infoId)
        {
            // Any other id gets a null Value, as does UPDATE_STATUS when the status label was not
            // found.
            return new UIMessagesLibrary.UISpecificMessages.GetInfoRsp(panelId) { InfoId = infoId, Value = infoId == UPDATE_STATUS ? statusLabel?.value : null };
        }

        public void NotifyCurrentStatusStateChanged(object sender)
        {
            // Sent as a one-element array, even when the main status label is the one that
            // changed.
            SendInfoToHMI(UPDATE_STATUS, new object[] { statusLabel.value });
        }
    }
}
