/*
 * Holds the command flags that the command services share. The setter services change them, and
 * the background service copies them into each WriteCommand request it sends to the drive.
 */
using ArchitectureLayer.Architecture.ElementsProvider;

namespace Ats48PlusCommandServices
{
    public class Ats48PlusCommandStatus : IAccessible
    {
        #region Properties

        public bool IsRunCommandActive { get; set; }

        public bool IsCommandActive { get; set; }

        public bool IsFaultResetCommandActive { get; set; }

        public bool IsPreHeatCommandActive { get; set; }

        public bool IsSecondMotorCommandActive { get; set; }

        public bool IsCoastToStopCommandActive { get; set; }

        #endregion
    }
}
