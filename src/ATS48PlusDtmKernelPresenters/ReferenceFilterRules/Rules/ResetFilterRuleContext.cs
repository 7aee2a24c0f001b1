using ATS48PlusDtmModel;
using ATS48PlusDtmModel.TopologyDataModel;
using TopologyModel = AtsOptimumDtmModel.AtsOptimumDtmTopologyModel;

namespace ATS48PlusDtmKernelPresenters.ReferenceFilterRules.Rules
{
    /// <summary>
    /// This class provides resetting of reference combo boxes to a
    /// default value.
    /// </summary>
    public class ResetFilterRuleContext : BaseRule
    {
        /// <summary>
        /// Constructor to construct ResetFilterRuleContext
        /// </summary>
        /// <param name="currentTopology">Current Topology</param>
        /// <param name="firmWareReferenceCollection">Firmware collection</param>
        public ResetFilterRuleContext(TopologyModel currentTopology, FirmwareReferenceInfoCollection firmWareReferenceCollection)
            : base(currentTopology, firmWareReferenceCollection)
        {
        }

        /// <summary>
        /// Method to represent reset of all combo box selected values.
        /// </summary>
        public override void Execute()
        {
            // Null-conditional clears so the reset works before the lists have been created;
            // existing list objects are emptied, not replaced.
            CurrentTopologyData.AvailableFirmwareVersions?.Clear();
            CurrentTopologyData.AvailableMaxCurrent?.Clear();
            CurrentTopologyData.AvailableReferenceList?.Clear();
            // Empty strings, not null, match the IsNullOrEmpty checks the other rules use for
            // "nothing chosen".
            CurrentTopologyData.CurrentFirmwareVersion = string.Empty;
            CurrentTopologyData.CurrentMaxCurrent = string.Empty;
            CurrentTopologyData.CurrentReference = string.Empty;
        }
    }
}
