using System.Collections.Generic;
using ArchitectureLayer.Architecture;
using CommonDtmServices.HelpValidation;

namespace BriraTix.HelpFileService
{
    /// <summary>
    /// class that is used to set files and checksum
    /// </summary>
    public class FortisSetFootPrintDataService : SetHelpFileFootPrintDataService
    {
        /// <summary>
        /// Override the programmingManualHashKeyList
        /// </summary>
        protected override Dictionary<string, string> ProgrammingManualHashKeyList { get; }

        /// <summary>
        /// Override the onlineHelpHashKeyList
        /// </summary>
        protected override Dictionary<string, string> OnlineHelpHashKeyList { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="FortisSetFootPrintDataService"/> class.
        /// </summary>
        /// <param name="serviceOwner">The service owner.</param>
        public FortisSetFootPrintDataService(IArchitectureElement serviceOwner)
            : base(serviceOwner)
        {
            // Both tables are assigned once, at construction, and the getters have no setter. The
            // base class must not read them before this constructor body runs.
            ProgrammingManualHashKeyList = FortisChecksumManager.FortisChecksumManager.ProgrammingManualHashKeys;
            OnlineHelpHashKeyList = FortisChecksumManager.FortisChecksumManager.OnlineHelpHashKeys;
        }
    }
}
