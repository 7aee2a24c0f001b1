/*
 * Clears every available list and blanks the current firmware, max current and reference on the
 * shared model. The null-conditional calls skip lists that do not exist. SearchedText and the
 * Previous values are left as they are.
 */
using AtsBasicDtmModel;
using AtsBasicDtmModel.TopologyDataModel;

namespace AtsBasicDtmKernelPresenters.ReferenceFilterRules.Rules
{
    public class ResetFilterRuleContext : BaseRule
    {
        public ResetFilterRuleContext(TopologyModel currentTopology, FirmwareReferenceInfoCollection firmWareReferenceCollection) : base(currentTopology, firmWareReferenceCollection)
        {
        }

        public override void Execute()
        {
            CurrentTopologyData.AvailableFirmwareVersions?.Clear();
            CurrentTopologyData.AvailableMaxCurrent?.Clear();
            CurrentTopologyData.AvailableReferenceList?.Clear();
            CurrentTopologyData.CurrentFirmwareVersion = string.Empty;
            CurrentTopologyData.CurrentMaxCurrent = string.Empty;
            CurrentTopologyData.CurrentReference = string.Empty;
        }
    }
}
