/*
 * Keeps the speed/frequency setpoint zone on screen in step with the drive model and lets the
 * screen write a new setpoint. InitializePresenter first runs the base initialization, then
 * resolves each state and command path, attaching a handler to each one that resolves, and passes
 * the lists to the command panel manager when there is one. Each state handler forwards its
 * state's current value to the screen under a fixed message id. A setpoint written from the screen
 * enters through SetInfoIdValue and goes to the model, and the screen learns of the result through
 * the value state's handler. ReleasePresenter detaches what registration attached.
 */
using ControlPanelBusinessPresenter.BaseZone;
using System;
using System.Collections.Generic;
using DeviceView.ControlPanel.Common;

namespace ControlPanelBusinessPresenter.ATVZones
{
    /// <summary>
    /// Presenter for the speed/frequency setpoint zone: it forwards limits, labels and the current
    /// setpoint to the screen and writes new setpoint values.
    /// </summary>
    public class ATVSpeedFrequencyZoneBusinessPresenter : ZoneBaseBusinessPresenter
    {
        /// <summary>
        /// Each field stays null when its path does not resolve. The handlers read their field
        /// without a null check, which holds because a handler is attached only after its field was
        /// found non-null.
        /// </summary>
        State minValue;
        State minValueLabel;
        State maxValue;
        State maxValueLabel;
        State valueLabel;
        State isConnected;
        State valueAllowed;
        State value;
        Command valueCommand;

        /// <summary>
        /// Message ids passed to SendInfoToHMI; COMMAND_VALUE is instead the one id that
        /// SetInfoIdValue accepts from the screen.
        /// </summary>
        const string ALLOWED_ZONE = "ALLOWED_ZONE";
        const string ENABLED_ZONE = "ENABLED_ZONE";
        const string MIN_VALUE_CHANGED = "MIN_VALUE_CHANGED";
        const string MAX_VALUE_CHANGED = "MAX_VALUE_CHANGED";
        const string MIN_VALUE_LABEL_CHANGED = "MIN_VALUE_LABEL_CHANGED";
        const string MAX_VALUE_LABEL_CHANGED = "MAX_VALUE_LABEL_CHANGED";
        const string VALUE_LABEL_CHANGED = "VALUE_LABEL_CHANGED";
        const string COMMAND_VALUE = "COMMAND_VALUE";
        const string COMMAND_VALUE_CHANGED = "COMMAND_VALUE_CHANGED";

        protected override List<State> StatesPathToRegister()
        {
            List<State> lst = new List<State>();

            // Every block follows the same steps: resolve the path, attach the handler, add the
            // state to the list. A path that does not resolve is skipped without error, so the
            // list can hold fewer than its eight possible entries.
            isConnected = RetreiveStateFromPath("MDL#Environment|CFG#ATVCommandState|PRM#State_IsConnected|ATB#command.state");
            if (isConnected != null)
            {
                isConnected.stateChanged += new ZoneStateValueChangedHandler(NotifyConnectedStateChanged);
                lst.Add(isConnected);
            }

            // The limits are read from the command.value attribute and their labels from
            // command.label; both are sent to the screen unconverted and are never compared with
            // each other here.
            minValue = RetreiveStateFromPath("MDL#Environment|CFG#ATVCommandState|PRM#State_MinValue|ATB#command.value");
            if (minValue != null)
            {
                minValue.stateChanged += new ZoneStateValueChangedHandler(MinValueChanged);
                lst.Add(minValue);
            }

            maxValue = RetreiveStateFromPath("MDL#Environment|CFG#ATVCommandState|PRM#State_MaxValue|ATB#command.value");
            if (maxValue != null)
            {
                maxValue.stateChanged += new ZoneStateValueChangedHandler(MaxValueChanged);
                lst.Add(maxValue);
            }

            maxValueLabel = RetreiveStateFromPath("MDL#Environment|CFG#ATVCommandState|PRM#State_MaxValueLabel|ATB#command.label");
            if (maxValueLabel != null)
            {
                maxValueLabel.stateChanged += new ZoneStateValueChangedHandler(MaxValueLabelChanged);
                lst.Add(maxValueLabel);
            }
	    
            minValueLabel = RetreiveStateFromPath("MDL#Environment|CFG#ATVCommandState|PRM#State_MinValueLabel|ATB#command.label");
            if (minValueLabel != null)
            {
                minValueLabel.stateChanged += new ZoneStateValueChangedHandler(MinValueLabelChanged);
                lst.Add(minValueLabel);
            }

            valueLabel = RetreiveStateFromPath("MDL#Environment|CFG#ATVCommandState|PRM#State_ValueLabel|ATB#command.label");
            if (valueLabel != null)
            {
                valueLabel.stateChanged += new ZoneStateValueChangedHandler(ValueLabelChanged);
                lst.Add(valueLabel);
            }
            
            valueAllowed = RetreiveStateFromPath("MDL#Environment|CFG#ATVCommandState|PRM#State_ValueAllowed|ATB#command.state");
            if (valueAllowed != null)
            {
                valueAllowed.stateChanged += new ZoneStateValueChangedHandler(NotifyValueAllowedStateChanged);
                lst.Add(valueAllowed);
            }

            // The same path is registered both as a state, so the screen follows the setpoint, and
            // as a command in CommandsPathToRegister, so the screen can write it.
            value = RetreiveStateFromPath("MDL#Environment|CFG#ATVCommandState|PRM#Command_Value|ATB#command.value");
            if (value != null)
            {
                value.stateChanged += new ZoneStateValueChangedHandler(CommandValueChanged);
                lst.Add(value);
            }

            return lst;
        }

        protected override List<Command> CommandsPathToRegister()
        {
            List<Command> lst = new List<Command>();

            // Write value command
            valueCommand = RetreiveCommandFromPath("MDL#Environment|CFG#ATVCommandState|PRM#Command_Value|ATB#command.value");
            // A missing command path means screen writes still reach the model through
            // SetInfoIdValue, but no command is registered with the manager.
            if (valueCommand != null)
            {
                valueCommand.commandChanged += new ZoneCommandValueChangedHandler(NotifyWriteValueCommandSuccess); 
                // The command carries this ServiceId into RegisterServiceIdCommands.
                valueCommand.ServiceId = "CommandValueService";
                lst.Add(valueCommand);
            }

            return lst;
        }
        
        protected override KernelInterfaces.Techno.UiResponseMessage SetInfoIdValue(string infoId, object newValue)
        {
            // The response is built before the id is checked, so a null, empty or unknown id gets
            // the same response with nothing written.
            UIMessagesLibrary.UISpecificMessages.SetInfoRsp result = new UIMessagesLibrary.UISpecificMessages.SetInfoRsp(infoId);

            if (!string.IsNullOrEmpty(infoId))
            {
                switch (infoId)
                {
                    case COMMAND_VALUE:
                        // The new value is written as given, with no check against the min or max
                        // values shown on the screen.
                        this.WriteCommand_StateInExtraPM("MDL#Environment|CFG#ATVCommandState|PRM#Command_Value|ATB#command.value", newValue);
                        break;
                }
            }
            return result;
        }
        
        /// <summary>
        /// initialize the control panel zone
        /// </summary>
        /// <param name="panelId">The panel Id.</param>
        /// <returns>The result of the method.</returns>
        public override bool InitializePresenter(string panelId)
        {
            // A null panelId returns false and leaves the zone with no states, commands or
            // handlers.
            bool result = false;
            if (panelId != null)
            {
                this.panelId = panelId;
                result = true;
                // Runs before the paths are resolved, because the retrieval helpers called next
                // may depend on what the base sets up.
                base.InitializePresenter(panelId);
                List<State> lstStates = StatesPathToRegister();

                List<Command> lstCommands = CommandsPathToRegister();

                // Without a manager the handlers remain attached but nothing is registered, so no
                // state change will reach this zone.
                if (_commandPanelManager != null)
                {
                    _commandPanelManager.RegisterZoneIdStates(lstStates);
                    _commandPanelManager.RegisterServiceIdCommands(lstCommands);
                }
            }
            return result;
        }

        /// <summary>
        /// As in registration, any path that failed to resolve is skipped when the handlers
        /// are detached.
        /// </summary>
        public override bool ReleasePresenter()
        {
            // Returns true in every case; removal order does not matter because each handler is
            // removed from its own state.
            if (isConnected != null) isConnected.stateChanged -= NotifyConnectedStateChanged;
            if (minValue != null) minValue.stateChanged -= MinValueChanged; 
            if (maxValue != null) maxValue.stateChanged -= MaxValueChanged;
            if (maxValueLabel != null) maxValueLabel.stateChanged -= MaxValueLabelChanged;
            if (minValueLabel != null) minValueLabel.stateChanged -= MinValueLabelChanged;
            if (valueLabel != null) valueLabel.stateChanged -= ValueLabelChanged;
            if (valueAllowed != null) valueAllowed.stateChanged -= NotifyValueAllowedStateChanged;
            if (valueCommand != null) valueCommand.commandChanged -= NotifyWriteValueCommandSuccess;
            if (value != null) value.stateChanged -= CommandValueChanged;
            
            return true;
        }

        /// <summary>
        /// String equality is ordinal and case-sensitive, so only "True" enables the zone; "true",
        /// "False" or null all send false.
        /// </summary>
        public void NotifyValueAllowedStateChanged(object sender)
        {
            SendInfoToHMI(ALLOWED_ZONE, (valueAllowed.value == bool.TrueString));
        }

        /// <summary>
        /// The outcome of a setpoint write is ignored; the screen is updated only through the
        /// change of the value state.
        /// </summary>
        public void NotifyWriteValueCommandSuccess(object sender, object[] result)
        {
        }

        /// <summary>
        /// For example, a connection value of "True" sends ENABLED_ZONE with true, and any other
        /// value sends false.
        /// </summary>
        public void NotifyConnectedStateChanged(object sender)
        {
            SendInfoToHMI(ENABLED_ZONE, (isConnected.value == bool.TrueString));
        }

        /// <summary>
        /// The raw value string goes to the screen, so any formatting or unit handling happens on
        /// the receiving side.
        /// </summary>
        public void MinValueChanged(object sender)
        {
            SendInfoToHMI(MIN_VALUE_CHANGED, minValue.value);
        }

        public void MaxValueChanged(object sender)
        {
            SendInfoToHMI(MAX_VALUE_CHANGED, maxValue.value);
        }

        public void MinValueLabelChanged(object sender)
        {
            SendInfoToHMI(MIN_VALUE_LABEL_CHANGED, minValueLabel.value);
        }

        public void MaxValueLabelChanged(object sender)
        {
            SendInfoToHMI(MAX_VALUE_LABEL_CHANGED, maxValueLabel.value);
        }

        public void ValueLabelChanged(object sender)
        {
            SendInfoToHMI(VALUE_LABEL_CHANGED, valueLabel.value);
        }

        /// <summary>
        /// Fires for any change of the setpoint state, whether it follows a screen write or comes
        /// from the model itself, so the screen shows the model's value rather than what was typed.
        /// </summary>
        public void CommandValueChanged(object sender)
        {
            SendInfoToHMI(COMMAND_VALUE_CHANGED, value.value);
        }
   }
}
