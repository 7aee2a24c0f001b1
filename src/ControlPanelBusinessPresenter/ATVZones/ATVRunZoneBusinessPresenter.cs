/*
 * Drives the run/stop zone of a drive control panel. InitializePresenter looks up six model states
 * and two commands by path, attaches a handler to each one found, and registers them with the
 * command panel manager. Each state handler works out how the run and stop buttons should look and
 * sends that to the HMI through SendInfoToHMI. Several handlers ask ValidateDriveState, which
 * passes the current status label to a synchronous kernel service. HMI requests arrive through
 * SetInfoIdValue, which writes the matching path, and through GetInfoIdValue for the fault flag;
 * ReleasePresenter detaches every handler that was attached.
 */
using ControlPanelBusinessPresenter.BaseZone;
using DeviceView.ControlPanel.BaseZone;
using System;
using System.Collections.Generic;
using System.Globalization;
using UIMessagesLibrary.UISpecificMessages;
using DeviceView.ControlPanel.Common;

namespace ControlPanelBusinessPresenter.ATVZones
{
    public class ATVRunZoneBusinessPresenter: ZoneBaseBusinessPresenter
    {
        #region Methode

        /// <summary>
        /// initialize the control panel zone
        /// </summary>
        /// <param name="panelId">The panel Id.</param>
        /// <returns>The result of the method.</returns>
        public override bool InitializePresenter(string panelId)
        {
            // Stays false for a null panel id, in which case nothing is looked up, subscribed or
            // registered.
            bool result = false;
            if (panelId != null)
            {
                this.panelId = panelId;
                result = true;
                // Runs before the lookups below, so they work on an already initialised base
                // presenter.
                base.InitializePresenter(panelId);
                
                // Building the lists also attaches the change handlers, so handlers are attached
                // even when no command panel manager exists and nothing gets registered.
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


        protected override List<State> StatesPathToRegister()
        {
            // A path that resolves to null is left out of the list and gets no handler, which is
            // why ReleasePresenter null-checks every field.
            List<State> lst = new List<State>();

            // Is Runing State
            isRuning = RetreiveStateFromPath("MDL#Environment|CFG#ATVCommandState|PRM#State_Running|ATB#command.state");
            if (isRuning != null)
            {
                isRuning.stateChanged += new ZoneStateValueChangedHandler(NotifyRuningStateChanged);
                lst.Add(isRuning);
            }

            // Is Connected State
            isConnected = RetreiveStateFromPath("MDL#Environment|CFG#ATVCommandState|PRM#State_IsConnected|ATB#command.state");
            if (isConnected != null)
            {
                isConnected.stateChanged += new ZoneStateValueChangedHandler(NotifyConnectedStateChanged);
                lst.Add(isConnected);
            }

            // Run Enabled State
            runCommandEnabled = RetreiveStateFromPath("MDL#Environment|CFG#ATVCommandState|PRM#State_RunCommandEnabled|ATB#command.state");
            if (runCommandEnabled != null)
            {
                runCommandEnabled.stateChanged += new ZoneStateValueChangedHandler(NotifyRunEnabledRuningStateChanged);
                lst.Add(runCommandEnabled);
            }

            // Run Allowed State
            runAllowed = RetreiveStateFromPath("MDL#Environment|CFG#ATVCommandState|PRM#State_RunAllowed|ATB#command.state");
            if (runAllowed != null)
            {
                runAllowed.stateChanged += new ZoneStateValueChangedHandler(NotifyRunAllowedStateChanged);
                lst.Add(runAllowed);
            }

            // Is in Fault State
            isInFault = RetreiveStateFromPath("MDL#Environment|CFG#States|CFG#DeviceStates|PRM#InFault|ATB#value");
            // The fault flag, read from the device states and their value attribute, fills the
            // second element of many RUN_ENABLE and STOP_ENABLE payloads below.
            if (isInFault != null)
            {
                isInFault.stateChanged += new ZoneStateValueChangedHandler(NotifyIsInFaultStateChanged);                
                lst.Add(isInFault);
            }

            // Local stop state, whose handler resets the buttons and shows the local stop screen
            // when it turns "True".
            localStopped = RetreiveStateFromPath("MDL#Environment|CFG#ATVCommandState|PRM#State_LocalStopActive|ATB#command.state");
            if (localStopped != null)
            {
                localStopped.stateChanged += new ZoneStateValueChangedHandler(NotifyLocalStoppedChanged);
                lst.Add(localStopped);
            }

            return lst;
        }

        protected override List<Command> CommandsPathToRegister()
        {
            // Each command gets a ServiceId, under which the command panel manager registers it,
            // and a handler that receives the write outcome.
            List<Command> lst = new List<Command>();

            // Write RUN command
            Run = RetreiveCommandFromPath("MDL#Environment|CFG#ATVCommandState|PRM#Command_Run|ATB#command.state");
            if (Run != null)
            {
                Run.commandChanged += new ZoneCommandValueChangedHandler(NotifyWriteRunCommandSuccess);
                Run.ServiceId = "RunCommandService";
                lst.Add(Run);
            }

            // Write STOP command
            Stop = RetreiveCommandFromPath("MDL#Environment|CFG#ATVCommandState|PRM#Command_Stop|ATB#command.state");
            if (Stop != null)
            {
                Stop.commandChanged += new ZoneCommandValueChangedHandler(NotifyWriteStopCommandSuccess);
                Stop.ServiceId = "StopCommandService";
                lst.Add(Stop);
            }

            return lst;
        }

        /// <summary>
        /// Detaches each handler attached during registration and skips any state or command that
        /// was not found; it always returns true.
        /// </summary>
        public override bool ReleasePresenter()
        {
            if (isRuning != null)
            {
                isRuning.stateChanged -= NotifyRuningStateChanged;
            }

            if (isConnected != null)
            {
                isConnected.stateChanged -= NotifyConnectedStateChanged;
            }

            if (Run != null)
            {
                Run.commandChanged -= NotifyWriteRunCommandSuccess;
            }

            if (Stop != null)
            {
                Stop.commandChanged -= NotifyWriteStopCommandSuccess;
            }

            if (runCommandEnabled != null)
            {
                runCommandEnabled.stateChanged -= NotifyRunEnabledRuningStateChanged;
            }

            if (runAllowed != null)
            {
                runAllowed.stateChanged -= NotifyRunAllowedStateChanged;
            }

            if (isInFault != null)
            {
                isInFault.stateChanged -= NotifyIsInFaultStateChanged;
            }
            if (localStopped != null)
            {
                localStopped.stateChanged -= NotifyLocalStoppedChanged;
            }
            return true;
        }

        protected override KernelInterfaces.Techno.UiResponseMessage SetInfoIdValue(string infoId, object newValue)
        {
            // The response carries only the info id and is returned as built whatever happens
            // below; a null or empty id, or an id not in the switch, writes nothing.
            UIMessagesLibrary.UISpecificMessages.SetInfoRsp result = new SetInfoRsp(infoId);

            if (!string.IsNullOrEmpty(infoId))
            {
                switch (infoId)
                {
                    case COMMAND_STOP:
                        // Remembered so that NotifyRunEnabledRuningStateChanged does not write a
                        // second stop when the run command becomes disabled after the user pressed
                        // stop.
                        stopClicked = true;
                        WriteCommand_StateInExtraPM("MDL#Environment|CFG#ATVCommandState|PRM#Command_Stop|ATB#command.state", newValue);
                        break;
                    case COMMAND_RUN:
                        // Cleared on run, so a later loss of the run-enabled state that the user
                        // did not start leads to a stop being written.
                        stopClicked = false;
                        // Set command Run
                        WriteCommand_StateInExtraPM("MDL#Environment|CFG#ATVCommandState|PRM#Command_Run|ATB#command.state", newValue);                        
                        break;
                    case STATE_RUNNING:
                        // Set STATE
                        WriteCommand_StateInExtraPM("MDL#Environment|CFG#ATVCommandState|PRM#State_Running|ATB#command.state", newValue);
                        break;
                }
            }
            return result;
        }

        protected override KernelInterfaces.Techno.UiResponseMessage GetInfoIdValue(string infoId)
        {
            // The response is built with the panel id and takes the requested info id as a
            // property.
            UIMessagesLibrary.UISpecificMessages.GetInfoRsp result = new GetInfoRsp(panelId)
            {
                InfoId = infoId
            };

            // A null or empty id returns the response with no Value set.
            if (!string.IsNullOrEmpty(infoId))
            {
                switch (infoId)
                {
                    case IS_IN_FAULT:
                        // Value is true when the fault value reads "False", so a fault value of
                        // "True" answers false.
                        result.Value = isInFault.value == bool.FalseString;
                        break;
                    default:
                        // Any other id is answered by the base presenter.
                        return base.GetInfoIdValue(infoId);
                }
            }

            return result;
        }

        public void NotifyLocalStoppedChanged(object sender)
        {
            if (localStopped.value == bool.TrueString)
            {
                // Initialize button state to stop
                SendInfoToHMI(INITIALIZE);
                // RUN_ENABLE and STOP_ENABLE carry two booleans: a flag for the button and a
                // second that is true only while the fault value is "False". Here the run flag is
                // false while local stop is active.
                SendInfoToHMI(RUN_ENABLE, new[] { (object)false, isInFault.value == bool.FalseString });
                displaySafetyDialogBox.DisplayLocalStopScreen(kernel);
            }
            else if (ValidateDriveState())
            {
                // When ValidateDriveState reports true, the run flag is false and the fault
                // element is forced to true; every handler that calls ValidateDriveState sends
                // this same {false, true} pair.
                SendInfoToHMI(RUN_ENABLE, new[] { (object)false, true });
            }
            else
            {
                // Otherwise the run flag is true; with fault value "False" the payload is {true,
                // true}.
                SendInfoToHMI(RUN_ENABLE, new[] { (object)true, isInFault.value == bool.FalseString });
            }
        }


        /// <summary>
        /// Sends true only when the run-allowed value is exactly "True".
        /// </summary>
        public void NotifyRunAllowedStateChanged(object sender)
        {
            SendInfoToHMI(ALLOWED_ZONE, (runAllowed.value == bool.TrueString));
        }

        public void NotifyIsInFaultStateChanged(object sender)
        {
            // On entering fault, both payloads become {false, false}, because the value "True"
            // makes the second element false. On leaving fault, only the run button is recomputed.
            if (isInFault.value == bool.TrueString)
            {
                // Initialize button state to stop
                SendInfoToHMI(INITIALIZE);
                SendInfoToHMI(RUN_ENABLE, new [] { (object)false, isInFault.value == bool.FalseString });
                SendInfoToHMI(STOP_ENABLE, new[] { (object)false, isInFault.value == bool.FalseString });
            }
            else
            {
                if (ValidateDriveState())
                {
                    SendInfoToHMI(RUN_ENABLE, new[] { (object)false, true });
                }
                else
                {
                    SendInfoToHMI(RUN_ENABLE, new[] { (object)true, isInFault.value == bool.FalseString });
                }
            }
        }


        public void NotifyRuningStateChanged(object sender)
        {
            // Sends true only when the running value is exactly "True".
            SendInfoToHMI(ZONE_BUTTON_PRESSED_STATE, (isRuning.value == bool.TrueString));
        }

        public void NotifyRunEnabledRuningStateChanged(object sender)
        {
            // While the run command is enabled, run is sent false and stop true.
            if (runCommandEnabled.value == bool.TrueString)
            {
                SendInfoToHMI(RUN_ENABLE, new[] { (object)false, isInFault.value == bool.FalseString });
                SendInfoToHMI(STOP_ENABLE, new[] { (object)true, isInFault.value == bool.FalseString });
            }
            else
            {
                // When the run command becomes disabled outside a fault, a stop is written unless
                // the user's stop click already did it. The buttons are then recomputed and the
                // running state is written back to false. In fault, this branch does nothing.
                if (isInFault.value == bool.FalseString)
                {
                    if (!stopClicked)
                    {
                        WriteCommand_StateInExtraPM("MDL#Environment|CFG#ATVCommandState|PRM#Command_Stop|ATB#command.state", true);
                    }

                    if (ValidateDriveState())
                    {
                        SendInfoToHMI(RUN_ENABLE, new[] { (object)false, true });
                    }
                    else
                    {
                        SendInfoToHMI(RUN_ENABLE, new[] { (object)true, isInFault.value == bool.FalseString });
                    }

                    SendInfoToHMI(STOP_ENABLE, new[] { (object)false, isInFault.value == bool.FalseString });
                    WriteCommand_StateInExtraPM("MDL#Environment|CFG#ATVCommandState|PRM#State_Running|ATB#command.state", false);
                }
            }
        }

        /// <summary>
        /// Recomputes the run button, then enables or disables the whole zone from the connected
        /// state.
        /// </summary>
        public void NotifyConnectedStateChanged(object sender)
        {
            if (ValidateDriveState())
            {
                SendInfoToHMI(RUN_ENABLE, new[] { (object)false, true });
            }
            else
            {
                SendInfoToHMI(RUN_ENABLE, new[] { (object)true, isInFault.value == bool.FalseString });
            }
            SendInfoToHMI(ENABLED_ZONE, (isConnected.value == bool.TrueString));
        }

        public void NotifyWriteRunCommandSuccess(object sender, object[] result)
        {
            // A write counts as successful only when result[0] is a boolean true; a null, empty or
            // non-boolean result takes the failure path.
            if (result != null && result.Length > 0 && result[0] is bool && (bool)result[0])
            {
                // On success, only the running state is written here.
                WriteCommand_StateInExtraPM("MDL#Environment|CFG#ATVCommandState|PRM#State_Running|ATB#command.state", true);                
            }
            else
            {
                // On failure, the buttons are rebuilt from the current running value. With running
                // "False", fault "False" and a false drive-state check, run gets {true, true} and
                // stop {false, true}.
                SendInfoToHMI(ZONE_BUTTON_PRESSED_STATE, (isRuning.value == bool.TrueString));
                if (ValidateDriveState())
                {
                    SendInfoToHMI(RUN_ENABLE, new[] { (object)false, true });
                }
                else
                {
                    SendInfoToHMI(RUN_ENABLE, new[] { (object)(isRuning.value.ToString(CultureInfo.InvariantCulture) != bool.TrueString), isInFault.value == bool.FalseString });
                }

                SendInfoToHMI(STOP_ENABLE, new[] { (object)(isRuning.value.ToString(CultureInfo.InvariantCulture) == bool.TrueString), isInFault.value == bool.FalseString });
            }
            
        }

        public void NotifyWriteStopCommandSuccess(object sender, object[] result)
        {
            // Uses the same test as the run handler; a successful stop write sends nothing from
            // here.
            if (result == null || result.Length == 0 || !(result[0] is bool) || !(bool)result[0])
            {
                SendInfoToHMI(ZONE_BUTTON_PRESSED_STATE, (isRuning.value == bool.TrueString));

                if (ValidateDriveState())
                {
                    SendInfoToHMI(RUN_ENABLE, new[] { (object)false, true });
                }
                else
                {
                    SendInfoToHMI(RUN_ENABLE, new[] { (object)(isRuning.value.ToString(CultureInfo.InvariantCulture) != bool.TrueString), isInFault.value == bool.FalseString });
                }
                SendInfoToHMI(STOP_ENABLE, new[] { (object)(isRuning.value.ToString(CultureInfo.InvariantCulture) == bool.TrueString), isInFault.value == bool.FalseString });
            }
        }
        #endregion
        #region Private

        /// <summary>
        /// Asks the SynchronizeStatesDriveService kernel service about the current status label and
        /// returns its first answer as a bool. It returns false without a kernel, and true when
        /// that service is not registered as synchronous or answers with an empty array.
        /// </summary>
        private bool ValidateDriveState()
        {
            State driveState = RetreiveStateFromPath("MDL#Environment|CFG#ATVCommandState|PRM#State_CurrentStatusLabel|ATB#command.label");
            bool result = true;
            
            if (kernel == null)
            {
                return false;
            }

            // The status label state goes as its ToString() text, the only parameter.
            object[] parameters = { driveState.ToString() };
            if (kernel?.ServicesManager?.SynchronousServiceRegistered(SynchronizeStatesDriveService) == true)
            {
                object[] driveStateResponse = kernel.ServicesManager.ExecuteInternalService(SynchronizeStatesDriveService, parameters);
                
                if (driveStateResponse.Length != 0)
                {                    
                    // Convert.ToBoolean accepts a bool or the text "True"/"False" in any case, and
                    // throws on other text.
                    result = Convert.ToBoolean(driveStateResponse[0]);
                }
            }

            return result;
        }

        #endregion  
        #region Atributes

        /// <summary>
        /// Shows the local stop screen when local stop becomes active.
        /// </summary>
        readonly DisplaySafetyDialogBox displaySafetyDialogBox = new DisplaySafetyDialogBox();

        #region States
        
        State isRuning;
        /// <summary>
        /// isConnected and isInFault are protected so derived presenters can read them; the other
        /// states are private.
        /// </summary>
        protected State isConnected;
        State runCommandEnabled;
        State runAllowed;
        protected State isInFault;
        State localStopped;
        #endregion
        #region Commands

        Command Run;
        Command Stop;
        /// <summary>
        /// Set by SetInfoIdValue on COMMAND_STOP and cleared on COMMAND_RUN; starts false.
        /// </summary>
        bool stopClicked;
        #endregion

        // State, Command and Parameter constants

        const string COMMAND_STOP = "COMMAND_STOP";
        /// <summary>
        /// COMMAND_STOP, COMMAND_RUN and STATE_RUNNING are accepted by SetInfoIdValue and
        /// IS_IN_FAULT by GetInfoIdValue; the rest name messages sent through SendInfoToHMI.
        /// </summary>
        const string COMMAND_RUN = "COMMAND_RUN";
        const string STATE_RUNNING = "STATE_RUNNING";
        const string INITIALIZE = "INITIALIZE";
        const string RUN_ENABLE = "RUN_ENABLE";
        const string STOP_ENABLE = "STOP_ENABLE";
        const string ENABLED_ZONE = "ENABLED_ZONE";
        const string ALLOWED_ZONE = "ALLOWED_ZONE";
        const string ZONE_BUTTON_PRESSED_STATE = "ZONE_BUTTON_PRESSED_STATE";
        const string IS_IN_FAULT = "IS_IN_FAULT";
        // Service     
        const string SynchronizeStatesDriveService = "SynchronizeStatesDriveService";
        #endregion
    }
}
