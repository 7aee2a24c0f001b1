using System.Collections.Generic;
using ArchitectureLayer.Architecture;
using DeviceView.ControlPanel.Common;

namespace ControlPanelBusinessPresenter.BaseZone
{
    /// <summary>
    /// Joins a control panel zone to the kernel: raises the zone's states when their attributes
    /// change, and runs the service of its commands when the zone writes them.
    /// </summary>
    public class CommandPanelManager
    {
        private readonly IKernel _kernel;
        private readonly List<Command> _commands = new List<Command>();

        public CommandPanelManager(IKernel kernel)
        {
            _kernel = kernel;
        }

        public void RegisterZoneIdStates(List<State> states)
        {
            foreach (State state in states)
            {
                state.Attribute.ValueChanged += (sender, attribute) => state.stateChanged?.Invoke(state);
            }
        }

        public void RegisterServiceIdCommands(List<Command> commands)
        {
            _commands.AddRange(commands);
        }

        /// <summary>Runs the service of each command registered at path with the value written; a service that is not registered gives a null result.</summary>
        public void ExecuteCommands(string path, object value)
        {
            foreach (Command command in _commands.FindAll(c => c.Path == path))
            {
                object[] result = _kernel.ServicesManager.SynchronousServiceRegistered(command.ServiceId)
                    ? _kernel.ServicesManager.ExecuteInternalService(command.ServiceId, value)
                    : null;
                command.commandChanged?.Invoke(command, result);
            }
        }
    }
}
