using System.Collections.Generic;
using System.Linq;
using DeviceView.ControlPanel.Common;
using GUILibraryInterfaces.UIPresenter;
using KernelInterfaces.Techno;
using ParametersManager.Architecture;
using RENLAVO.SysDev.Architecture;
using UIMessagesLibrary.UISpecificMessages;

namespace ControlPanelBusinessPresenter.BaseZone
{
    /// <summary>
    /// The business side of a control panel zone: its states and commands are attributes of the
    /// system device's Environment model, joined to the kernel by a command panel manager; the
    /// zone's get and set info requests go to GetInfoIdValue and SetInfoIdValue, and its events to
    /// the zone as EventInfo.
    /// </summary>
    public abstract class ZoneBaseBusinessPresenter : FunctionalBusinessPresenter
    {
        /// <summary>Null when the kernel holds no system device.</summary>
        protected CommandPanelManager _commandPanelManager;
        private IParametersManagerPort _environment;

        public override bool InitializePresenter(string id)
        {
            base.InitializePresenter(id);
            _environment = kernel?.ElementsProvider.GetElements<ISystemDevice>().FirstOrDefault()?.ExtraDataParametersManager;
            if (_environment != null)
            {
                _commandPanelManager = new CommandPanelManager(kernel);
            }
            return true;
        }

        protected abstract List<State> StatesPathToRegister();

        protected abstract List<Command> CommandsPathToRegister();

        /// <summary>Null when the path names no attribute.</summary>
        protected State RetreiveStateFromPath(string path)
        {
            var attribute = _environment?.GetAttribute(path);
            return attribute != null ? new State(attribute) : null;
        }

        /// <summary>Null when the path names no attribute.</summary>
        protected Command RetreiveCommandFromPath(string path)
        {
            return _environment?.GetAttribute(path) != null ? new Command(path) : null;
        }

        /// <summary>Writes the attribute, then carries out the commands registered at its path.</summary>
        protected void WriteCommand_StateInExtraPM(string path, object value)
        {
            _environment?.GetAttribute(path)?.ChangeFrom(this, value, true);
            _commandPanelManager?.ExecuteCommands(path, value);
        }

        protected void SendInfoToHMI(string infoId, object value = null)
        {
            NotifyHMIEventOccured(new EventInfo(panelId) { InfoId = infoId, Value = value });
        }

        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            switch (request)
            {
                case GetInfoRqst getInfo:
                    return GetInfoIdValue(getInfo.InfoId);
                case SetInfoRqst setInfo:
                    return SetInfoIdValue(setInfo.InfoId, setInfo.Value);
                default:
                    return base.TreatCurrentRequest(request);
            }
        }

        /// <summary>Unknown ids answer with no value.</summary>
        protected virtual UiResponseMessage GetInfoIdValue(string infoId)
        {
            return new GetInfoRsp(panelId) { InfoId = infoId };
        }

        /// <summary>No information can be set at this level: the response reports failure.</summary>
        protected virtual UiResponseMessage SetInfoIdValue(string infoId, object newValue)
        {
            return new SetInfoRsp(panelId) { InfoId = infoId };
        }
    }
}
