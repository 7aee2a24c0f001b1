/*
 * Narrows AvailableReferenceList, the set of references the user can still pick, by the firmware,
 * voltage, power, max current and IP values held in the shared CurrentTopologyData. Execute
 * applies the filters in that order, and each later filter starts from the list the earlier ones
 * left. Most filters replace the list only when their own value is set. Whenever a filter leaves
 * exactly one reference, it becomes CurrentReference; for the power, current and IP filters, that
 * reference's ThreePhase value also becomes CurrentVoltage. When a value is empty but
 * PreviousRuleContext names its rule, the last entry of PreviousValue stands in for it.
 */
using System.Collections.Generic;
using System.Linq;
using K2Dtm.Common.TopologyDataModel;

namespace ATVK2DtmKernelPresenters.ReferenceFilterRules.Rules
{
    /// <summary>
    ///   class which helps to find a available references by applying voltage/power/current/ip rules
    /// </summary>
    public class ReferenceInfoRuleContext : BaseRule
    {
        public ReferenceInfoRuleContext(TopologyModel currentTopologyData, FamilyFirmwareReferenceInfoCollection firmwareReferenceInfoCollection) : base(currentTopologyData, firmwareReferenceInfoCollection)
        {
        }

        /// <summary>
        ///   Overrided execute method which applies Reference rules
        /// </summary>
        public override void Execute()
        {
            // Order matters: the power filter tests CurrentReference, which the voltage filter may
            // set, and the IP filter re-applies the voltage, power and current values to its own
            // matches.
            FilterBaseOnFirmware();
            FilterBasedOnVoltage();
            FilterBasedOnPower();
            FilterBasedOnCurrent();
            FilterBasedOnIp();
        }

        /// <summary>
        ///   Method to get references based on firmware version
        /// </summary>
        private void FilterBaseOnFirmware()
        {
            var refForFirmware = GetListOfReferencesForCurrentFirmware();
            // The list is rebuilt from the whole firmware set only when there is no search text
            // and no previous rule; otherwise the list left by a search or an earlier rule is the
            // starting point.
            if (string.IsNullOrEmpty(CurrentTopologyData.SearchedText?.ToUpperInvariant()) && string.IsNullOrEmpty(CurrentTopologyData.PreviousRuleContext))
            {
                CurrentTopologyData.AvailableReferenceList.Clear();
                foreach (var item in refForFirmware)
                {
                    CurrentTopologyData.AvailableReferenceList.Add(item.Reference);
                }
            }
        }

        /// <summary>
        ///   Method to get available reference list by voltage rule
        /// </summary>
        private void FilterBasedOnVoltage()
        {
             var refListForVoltage = GetListOfReferencesForCurrentVoltage();
            if (!string.IsNullOrEmpty(CurrentTopologyData.CurrentVoltage))
            {
                // A reference matches when its ThreePhase text equals the chosen voltage.
                var itemsForVoltage = refListForVoltage.Where(item => item.ThreePhase.Equals(CurrentTopologyData.CurrentVoltage));
                // Cleared even when nothing matches, so an unmatched voltage empties the list.
                CurrentTopologyData.AvailableReferenceList.Clear();
                foreach (var item in itemsForVoltage)
                {
                    CurrentTopologyData.AvailableReferenceList.Add(item.Reference);
                }
            }
            // Checked whether or not a voltage is set, so a list already down to one entry also
            // fixes the reference.
            if (CurrentTopologyData.AvailableReferenceList.Count == 1)
            {
                CurrentTopologyData.CurrentReference = CurrentTopologyData.AvailableReferenceList[0];
            }
        }

        /// <summary>
        ///   Method to get available reference list by maximum current rule
        /// </summary>
        private void FilterBasedOnCurrent()
        {
            var refListForCurrent = new List<ReferenceInfo>();
            // Matched against the whole firmware set, not the voltage-narrowed list.
            var refForFirmware = GetListOfReferencesForCurrentFirmware();
            // && binds tighter than ||, so this runs when a max current is set and no power rating
            // is, or whenever the previous rule was the max current rule.
            if (!string.IsNullOrEmpty(CurrentTopologyData.CurrentMaxCurrent) && string.IsNullOrEmpty(CurrentTopologyData.CurrentPowerRating)
                            || CurrentTopologyData.PreviousRuleContext == "MaxCurrentRuleContext")
            {
                // An empty max current can only reach here through the previous-rule case, so the
                // last PreviousValue entry is used.
                var currentRating = string.IsNullOrEmpty(CurrentTopologyData.CurrentMaxCurrent) ? CurrentTopologyData.PreviousValue.Last() : CurrentTopologyData.CurrentMaxCurrent;
                refListForCurrent = refForFirmware.Where(item => item.Current.Equals(currentRating)).ToList();
                // When nothing matches, the earlier list is left untouched rather than emptied.
                if (refListForCurrent.Any())
                {
                    CurrentTopologyData.AvailableReferenceList.Clear();
                    foreach (var item in refListForCurrent)
                    {
                        CurrentTopologyData.AvailableReferenceList.Add(item.Reference);
                    }
                }

                if (CurrentTopologyData.AvailableReferenceList.Count == 1)
                {
                    CurrentTopologyData.CurrentReference = CurrentTopologyData.AvailableReferenceList[0];
                    // If nothing matched but the earlier list already held one entry,
                    // refListForCurrent is empty and the voltage becomes null.
                    CurrentTopologyData.CurrentVoltage = refListForCurrent.FirstOrDefault()?.ThreePhase;
                }
            }
        }

        /// <summary>
        ///   Method to get available reference list by power rule
        /// </summary>
        private void FilterBasedOnPower()
        {
            // Uses the voltage-narrowed source only while a voltage is chosen and no reference is;
            // once a reference exists, the whole firmware set is searched.
            var refListForPower = (!string.IsNullOrEmpty(CurrentTopologyData.CurrentVoltage) && string.IsNullOrEmpty(CurrentTopologyData.CurrentReference))
                ? GetListOfReferencesForCurrentVoltage() : GetListOfReferencesForCurrentFirmware();
            // Skipped whenever a max current is set, which leaves that case to the current filter.
            if (string.IsNullOrEmpty(CurrentTopologyData.CurrentMaxCurrent)
                   && (!string.IsNullOrEmpty(CurrentTopologyData.CurrentPowerRating) || CurrentTopologyData.PreviousRuleContext == "PowerRuleContext"))
            {
                
                var powerRating = string.IsNullOrEmpty(CurrentTopologyData.CurrentPowerRating) ? CurrentTopologyData.PreviousValue.Last() : CurrentTopologyData.CurrentPowerRating;
                // Matches on either unit, so a rating chosen in kW or in HP finds the same
                // records.
                var list = (refListForPower.Where(x => x.HP.Equals(powerRating) || x.Power.Equals(powerRating))).ToList();
                // Looks up by CurrentPowerRating itself, not by the fallback value powerRating.
                var powerRatingReference = refListForPower.FirstOrDefault(
                                 x =>
                                     x.Power.Equals(CurrentTopologyData.CurrentPowerRating) ||
                                     x.HP.Equals(CurrentTopologyData.CurrentPowerRating));
                // Stored in HP whatever the unit, and null when no record matched.
                CurrentTopologyData.PowerRatingInHp = powerRatingReference?.HP;
                UpdateReferenceListBasedOnPowerValue(list);
                if (CurrentTopologyData.AvailableReferenceList.Count == 1)
                {
                    CurrentTopologyData.CurrentReference = CurrentTopologyData.AvailableReferenceList[0];
                    CurrentTopologyData.CurrentVoltage = list.FirstOrDefault()?.ThreePhase;
                }
            }
        }

        /// <summary>
        ///   Method to update the available reference list by current power rating data
        /// </summary>
        /// <param name="refListForPower"> list of References for power </param>
        private void UpdateReferenceListBasedOnPowerValue(List<ReferenceInfo> refListForPower)
        {
            // A list already down to one entry is kept rather than widened back to every power
            // match; when there is no match, the old list is kept as well.
            if (refListForPower.Any() && CurrentTopologyData.AvailableReferenceList.Count != 1)
            {
                CurrentTopologyData.AvailableReferenceList.Clear();
                foreach (var item in refListForPower)
                {
                    CurrentTopologyData.AvailableReferenceList.Add(item.Reference);
                }
            }
            // Pins a single-entry list to the chosen reference, e.g. ["A"] with CurrentReference
            // "B" becomes ["B"].
            if (!string.IsNullOrEmpty(CurrentTopologyData.CurrentReference) && CurrentTopologyData.AvailableReferenceList.Count == 1)
            {
                CurrentTopologyData.AvailableReferenceList.Clear();
                CurrentTopologyData.AvailableReferenceList.Add(CurrentTopologyData.CurrentReference);
            }
        }

        /// <summary>
        ///   Method to get available reference list by Ip rule
        /// </summary>
        private void FilterBasedOnIp()
        {
            var refForFirmware = GetListOfReferencesForCurrentFirmware();
            // Runs when an IP rating is set or the previous rule was the IP rule; unlike the
            // current and power filters, no other set value skips it.
            if (!string.IsNullOrEmpty(CurrentTopologyData.CurrentIpRating) || CurrentTopologyData.PreviousRuleContext == "IpRuleContext")
            {
                var currentIp = string.IsNullOrEmpty(CurrentTopologyData.CurrentIpRating) ? CurrentTopologyData.PreviousValue.Last() : CurrentTopologyData.CurrentIpRating;
                // Matched against the whole firmware set, then narrowed by the other chosen
                // values.
                var refListForIp = refForFirmware.Where(item => item.IP.Equals(currentIp)).ToList();
                if (refListForIp.Any())
                {
                    refListForIp = GetIpReferenceListBasedOnFiltersApplied(refListForIp);

                    // Replaced even if GetIpReferenceListBasedOnFiltersApplied removed every
                    // match, so conflicting values empty the list.
                    CurrentTopologyData.AvailableReferenceList.Clear();
                    foreach (var item in refListForIp)
                    {
                        CurrentTopologyData.AvailableReferenceList.Add(item.Reference);
                    }
                    if (CurrentTopologyData.AvailableReferenceList.Count == 1)
                    {
                        CurrentTopologyData.CurrentReference = CurrentTopologyData.AvailableReferenceList[0];
                        CurrentTopologyData.CurrentVoltage = refListForIp.FirstOrDefault()?.ThreePhase;
                    }
                }
            }
        }

        /// <summary>
        ///   Method to get reference which is filtered for current voltage/power/current rating
        /// </summary>
        private List<ReferenceInfo> GetIpReferenceListBasedOnFiltersApplied(List<ReferenceInfo> refListForIp)
        {
            // Each filter applies only when its value is set and works on the result of the one
            // before; for example, with a voltage and a max current set but no rating, the IP
            // matches that fit both are kept.
            if (!string.IsNullOrEmpty(CurrentTopologyData.CurrentVoltage))
            {
                refListForIp = refListForIp.Where(item => item.ThreePhase == CurrentTopologyData.CurrentVoltage).ToList();
            }
            if (!string.IsNullOrEmpty(CurrentTopologyData.CurrentPowerRating))
            {
                // Accepts either unit's text, as the power filter does.
                refListForIp = refListForIp.Where(reference => reference.Power == CurrentTopologyData.CurrentPowerRating ||
                                    reference.HP == CurrentTopologyData.CurrentPowerRating).ToList();
            }
            if (!string.IsNullOrEmpty(CurrentTopologyData.CurrentMaxCurrent))
            {
                refListForIp = refListForIp.Where(item => item.Current == CurrentTopologyData.CurrentMaxCurrent).ToList();
            }
            return refListForIp;
        }
    }
}
