/*
 * Clears every list of available values and every chosen value in the shared CurrentTopologyData,
 * and sets the power unit back to kW, giving the other rules a blank start.
 */
using K2Dtm.Common.TopologyDataModel;

namespace ATVK2DtmKernelPresenters.ReferenceFilterRules.Rules
{
    /// <summary>
    ///   class which helps in reset of data
    /// </summary>
    public class ResetFilterRuleContext : BaseRule
    {
        public ResetFilterRuleContext(TopologyModel currentTopology, FamilyFirmwareReferenceInfoCollection firmWareReferenceCollection) : base(currentTopology, firmWareReferenceCollection)
        {
        }

        /// <summary>
        ///   Overrided execute method which resets available reference data and current property data
        /// </summary>
        public override void Execute()
        {
            // The first three lists are skipped if null; the IP and power lists must exist.
            CurrentTopologyData.AvailableFirmwareVersions?.Clear();
            CurrentTopologyData.AvailableMaxCurrent?.Clear();
            CurrentTopologyData.AvailableReferenceList?.Clear();
            CurrentTopologyData.AvailableIpRatingList.Clear();
            CurrentTopologyData.AvailablePowerRating.Clear();
            CurrentTopologyData.CurrentFirmwareVersion = string.Empty;
            CurrentTopologyData.CurrentMaxCurrent = string.Empty;
            CurrentTopologyData.CurrentReference = string.Empty;
            CurrentTopologyData.CurrentIpRating = string.Empty;
            CurrentTopologyData.CurrentPowerRating = string.Empty;
            CurrentTopologyData.CurrentVoltage = string.Empty;
            // Any unit other than "HP" takes the kW branch in the power rule.
            CurrentTopologyData.PowerRatingUnitType = "kW";
            // PreviousRuleContext, PreviousValue, PowerRatingInHp and PowerRating are left as they
            // are.
            CurrentTopologyData.SearchedText = string.Empty;
        }
    }
}
