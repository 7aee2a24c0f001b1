using ArchitectureLayer.Architecture.ElementsProvider;

namespace CommonDtmServiceBase
{
    /// <summary>
    /// The command flags of the control panel. CommandBaseService registers one instance under
    /// "CommandStatus", so every command service reads and writes the same values.
    /// </summary>
    public class CommandStatus : IAccessible
    {
        public bool IsCommandActive { get; set; }

        public bool IsRunCommandActive { get; set; }

        public bool IsReverseCommandActive { get; set; }

        public bool IsFaultResetCommandActive { get; set; }

        public bool IsSmallMotorTestActive { get; set; }
    }
}
