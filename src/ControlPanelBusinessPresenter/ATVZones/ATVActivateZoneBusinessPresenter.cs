using System.Collections.Generic;
using ControlPanelBusinessPresenter.BaseZone;
using DeviceView.ControlPanel.Common;
using UIMessagesLibrary.UISpecificMessages;

namespace ControlPanelBusinessPresenter.ATVZones
{
    /// <summary>
    /// Presenter for the activate zone, where the user takes and releases the control of the drive:
    /// the zone is enabled while the DTM is online; taking control runs the ConnectCommandService
    /// and sets the connected state, which enables the run zone; releasing it, once the user
    /// confirms, or a disconnect command set by another service, runs the DisconnectCommandService
    /// and clears that state. The commands reach the drive through the Connect function's command
    /// loop (CommandSynchroService).
    /// </summary>
    public class ATVActivateZoneBusinessPresenter : ZoneBaseBusinessPresenter
    {
        #region Atributes

        private readonly DisplaySafetyDialogBox displaySafetyDialogBox = new DisplaySafetyDialogBox();

        private State online;
        private State isConnected;
        private State disconnect;
        private Command connect;

        private const string ConnexionStatusPath = "MDL#Environment|CFG#ApplicativeStates|PRM#ConnexionStatus|ATB#value";
        private const string IsConnectedPath = "MDL#Environment|CFG#ATVCommandState|PRM#State_IsConnected|ATB#command.state";
        private const string ConnectPath = "MDL#Environment|CFG#ATVCommandState|PRM#Command_Connect|ATB#command.state";
        private const string DisconnectPath = "MDL#Environment|CFG#ATVCommandState|PRM#Command_Disconnect|ATB#command.state";
        private const string Online = "1";

        private const string COMMAND_CONNECT = "COMMAND_CONNECT";
        private const string COMMAND_DISCONNECT = "COMMAND_DISCONNECT";
        private const string STATE_IS_CONNECTED = "STATE_IS_CONNECTED";
        private const string STOP_BACKGROUND_SERVICE = "STOP_BACKGROUND_SERVICE";
        private const string IS_CONNECTED_STATUS = "IS_CONNECTED_STATUS";
        private const string SERVICE_BACKGROUND_RUN = "SERVICE_BACKGROUND_RUN";
        private const string ControlPanelDisableScreen = "ControlPanelDisableScreen";
        private const string ENABLED_ZONE = "ENABLED_ZONE";
        private const string UPDATE_ZONE_BUTTONS = "UPDATE_ZONE_BUTTONS";

        private const string CommandSynchroService = "CommandSynchroService";
        private const string DisconnectCommandService = "DisconnectCommandService";

        #endregion

        public override bool InitializePresenter(string panelId)
        {
            base.InitializePresenter(panelId);
            _commandPanelManager?.RegisterZoneIdStates(StatesPathToRegister());
            _commandPanelManager?.RegisterServiceIdCommands(CommandsPathToRegister());
            return true;
        }

        protected override List<State> StatesPathToRegister()
        {
            List<State> lst = new List<State>();
            online = RetreiveStateFromPath(ConnexionStatusPath);
            if (online != null)
            {
                online.stateChanged += NotifyOnlineStateChanged;
                lst.Add(online);
            }
            isConnected = RetreiveStateFromPath(IsConnectedPath);
            if (isConnected != null)
            {
                isConnected.stateChanged += NotifyConnectedStateChanged;
                lst.Add(isConnected);
            }
            disconnect = RetreiveStateFromPath(DisconnectPath);
            if (disconnect != null)
            {
                disconnect.stateChanged += NotifyDisconnectCommandChanged;
                lst.Add(disconnect);
            }
            return lst;
        }

        protected override List<Command> CommandsPathToRegister()
        {
            List<Command> lst = new List<Command>();
            connect = RetreiveCommandFromPath(ConnectPath);
            if (connect != null)
            {
                connect.commandChanged += NotifyWriteConnectCommandSuccess;
                connect.ServiceId = "ConnectCommandService";
                lst.Add(connect);
            }
            return lst;
        }

        public override bool ReleasePresenter()
        {
            if (online != null)
            {
                online.stateChanged -= NotifyOnlineStateChanged;
            }
            if (isConnected != null)
            {
                isConnected.stateChanged -= NotifyConnectedStateChanged;
            }
            if (disconnect != null)
            {
                disconnect.stateChanged -= NotifyDisconnectCommandChanged;
            }
            if (connect != null)
            {
                connect.commandChanged -= NotifyWriteConnectCommandSuccess;
            }
            return true;
        }

        protected override KernelInterfaces.Techno.UiResponseMessage SetInfoIdValue(string infoId, object newValue)
        {
            switch (infoId)
            {
                case COMMAND_CONNECT:
                    WriteCommand_StateInExtraPM(ConnectPath, newValue);
                    break;
                case COMMAND_DISCONNECT:
                    WriteCommand_StateInExtraPM(DisconnectPath, newValue);
                    break;
                case STATE_IS_CONNECTED:
                    WriteCommand_StateInExtraPM(IsConnectedPath, newValue);
                    break;
                case STOP_BACKGROUND_SERVICE:
                    kernel?.ServicesManager.Stop(CommandSynchroService);
                    break;
            }
            return new SetInfoRsp(infoId);
        }

        protected override KernelInterfaces.Techno.UiResponseMessage GetInfoIdValue(string infoId)
        {
            GetInfoRsp result = new GetInfoRsp(panelId) { InfoId = infoId };
            switch (infoId)
            {
                case IS_CONNECTED_STATUS:
                    // The zone asks as it starts: it is offered at once when the DTM is already online.
                    NotifyOnlineStateChanged(online);
                    result.Value = isConnected?.value == bool.TrueString;
                    break;
                case SERVICE_BACKGROUND_RUN:
                    result.Value = kernel?.ServicesManager.IsRunning(CommandSynchroService) == true;
                    break;
                case ControlPanelDisableScreen:
                    result.Value = displaySafetyDialogBox.DisplayControlPanelDisableScreen(kernel);
                    break;
            }
            return result;
        }

        /// <summary>The zone is offered while the DTM is online.</summary>
        public void NotifyOnlineStateChanged(object sender)
        {
            SendInfoToHMI(ENABLED_ZONE, online?.value == Online);
        }

        public void NotifyConnectedStateChanged(object sender)
        {
            SendInfoToHMI(UPDATE_ZONE_BUTTONS, isConnected.value == bool.TrueString);
        }

        /// <summary>Control is taken when the drive grants it; else the zone is offered again with control released.</summary>
        public void NotifyWriteConnectCommandSuccess(object sender, object[] result)
        {
            bool taken = result != null && result.Length > 0 && result[0] is bool && (bool)result[0];
            WriteCommand_StateInExtraPM(IsConnectedPath, taken);
            SendInfoToHMI(UPDATE_ZONE_BUTTONS, taken);
            SendInfoToHMI(ENABLED_ZONE, online?.value == Online);
        }

        /// <summary>A disconnect command, of this zone or of another service, gives the control of the drive back.</summary>
        public void NotifyDisconnectCommandChanged(object sender)
        {
            if (disconnect.value == bool.TrueString)
            {
                if (kernel?.ServicesManager.SynchronousServiceRegistered(DisconnectCommandService) == true)
                {
                    kernel.ServicesManager.ExecuteInternalService(DisconnectCommandService);
                }
                WriteCommand_StateInExtraPM(IsConnectedPath, false);
                WriteCommand_StateInExtraPM(DisconnectPath, false);
            }
        }
    }
}
