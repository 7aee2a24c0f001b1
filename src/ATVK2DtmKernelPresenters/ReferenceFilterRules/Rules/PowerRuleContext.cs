/*
 * Builds the list of power ratings a user can pick for the current topology, and keeps the chosen
 * rating, its HP form and the combined rating text in step with that list. Execute runs three
 * steps in order over the shared CurrentTopologyData. The firmware step rebuilds
 * AvailablePowerRating in the current unit and re-maps an already chosen rating to that unit. The
 * voltage step narrows the list when a voltage is chosen but no rating is. The reference step
 * takes the rating from a chosen reference, then narrows the list to the available references when
 * the previous rule was the max current or IP rule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using K2Dtm.Common.TopologyDataModel;

namespace ATVK2DtmKernelPresenters.ReferenceFilterRules.Rules
{
    /// <summary>
    ///   class which helps to find a available references by applying Power/HP rules
    /// </summary>
    public class PowerRuleContext : BaseRule
    {

        /// <summary>
        /// Passed as the second argument to GetNumericSortKey wherever ratings are ordered.
        /// </summary>
        private const int PowerRatingUnitLength = 2;

        public PowerRuleContext(TopologyModel currentTopology, FamilyFirmwareReferenceInfoCollection firmWareReferenceCollection) : base(currentTopology, firmWareReferenceCollection)
        {
        }

        /// <summary>
        ///   Overrided execute method which applies power references rule
        /// </summary>
        public override void Execute()
        {
            // Order matters: the firmware step must rebuild the list first, because the later
            // steps either clear and refill it or test membership in it.
            FilterBaseOnFirmware();
            FilterBasedOnSelectedVoltage();
            FilterPowerBasedOnReference();
        }

        /// <summary>
        ///   Method to get the power/hp reference rule which are valid based on selected firmware version
        /// </summary>
        private void FilterBaseOnFirmware()
        {
            var refForFirmware = GetListOfReferencesForCurrentFirmware().ToList();
            // Cleared before refilling, so ratings from an earlier run or from the other unit do
            // not linger.
            CurrentTopologyData.AvailablePowerRating.Clear();
            // The HP list is chosen when the current unit is HP, so the list always matches the
            // unit shown.
            var powerValue = (CurrentTopologyData.PowerRatingUnitType == "HP") ?
                refForFirmware.Select(x => x.HP).Where(x => x.EndsWith("HP")).OrderBy(x => GetNumericSortKey(x, PowerRatingUnitLength)).Distinct().ToList()
            : refForFirmware.Select(x => x.Power).Distinct().ToList();
            CurrentTopologyData.AvailablePowerRating.AddRange(powerValue);
            // Runs after the list is rebuilt because it checks the chosen rating against the new
            // list.
            UpdatePowerRatingBasedOnUnit(refForFirmware);
        }

        /// <summary>
        /// Method to update power rating based on power unit
        /// </summary>
        /// <param name="refForFirmware">list Of Reference for firmware</param>
        private void UpdatePowerRatingBasedOnUnit(List<ReferenceInfo> refForFirmware)
        {
            // Skipped when no rating is chosen, so the rating stays empty.
            if (!string.IsNullOrEmpty(CurrentTopologyData.CurrentPowerRating))
            {
                // Matches on either the kW or the HP text, so a rating chosen in one unit still
                // finds its record after the unit is switched.
                var powerRatingUnitTypeReference =
                    refForFirmware.FirstOrDefault(
                        x =>
                            x.Power.Equals(CurrentTopologyData.CurrentPowerRating) ||
                            x.HP.Equals(CurrentTopologyData.CurrentPowerRating));
                // Swaps in the same record's value for the current unit if the new list offers it,
                // and otherwise clears the rating; for example, a chosen "10HP" switched to kW
                // becomes that record's Power value when that value is listed. If no record
                // matches, both lookups are null.
                CurrentTopologyData.CurrentPowerRating = CurrentTopologyData.PowerRatingUnitType == "HP"
                    ? (CurrentTopologyData.AvailablePowerRating.Contains(powerRatingUnitTypeReference?.HP))
                        ? powerRatingUnitTypeReference?.HP
                        : string.Empty
                    : (CurrentTopologyData.AvailablePowerRating.Contains(powerRatingUnitTypeReference?.Power))
                        ? powerRatingUnitTypeReference?.Power
                        : string.Empty;
                // Stored in HP whatever the unit, and null when no record matched.
                CurrentTopologyData.PowerRatingInHp = powerRatingUnitTypeReference?.HP;
            }
        }

        /// <summary>
        ///   Method to get Power rule based on selected reference
        /// </summary>
        private void FilterPowerBasedOnReference()
        {
            // Read from the firmware list rather than the voltage list, so the chosen reference is
            // found even if the voltage step narrowed the ratings.
            var refList = GetListOfReferencesForCurrentFirmware().ToList();
            if (!string.IsNullOrEmpty(CurrentTopologyData.CurrentReference))
            {
                // Single needs exactly one firmware record with this reference; zero or several
                // records make it throw InvalidOperationException.
                var selectedReference =
                    refList.Single(x => x.Reference.Equals(CurrentTopologyData.CurrentReference));

                // The HP form is used only when the unit is HP and that HP value survived the
                // earlier filtering; otherwise the kW branch runs, even in HP mode.
                if (CurrentTopologyData.PowerRatingUnitType == "HP" && CurrentTopologyData.AvailablePowerRating.Contains(selectedReference.HP))
                {
                     CurrentTopologyData.CurrentPowerRating = selectedReference.HP;
                     CurrentTopologyData.PowerRatingInHp = selectedReference.HP;
                     // The combined text puts the shown unit first, e.g. HP "10HP" and Power
                     // "7.5kW" give "10HP/7.5kW".
                     CurrentTopologyData.PowerRating = selectedReference.HP + "/" + selectedReference.Power;
                }
                else
                {
                    CurrentTopologyData.CurrentPowerRating = selectedReference.Power;
                    // An HP value not ending in "HP" is treated as absent: PowerRatingInHp becomes
                    // empty and PowerRating is the Power value alone.
                    CurrentTopologyData.PowerRatingInHp = selectedReference.HP.EndsWith("HP") ? selectedReference.HP : string.Empty;
                    CurrentTopologyData.PowerRating = selectedReference.HP.EndsWith("HP")
                        ? selectedReference.Power + "/" + selectedReference.HP
                        : selectedReference.Power;
                }
            }
            // Runs whether or not a reference was chosen.
            UpdatePowerRatingBasedOnPreviousRule(refList);
        }

        /// <summary>
        ///   Method to reset the power rating if the previous rule is IpRule/MaxCurrentRule
        /// </summary>
        /// <param name="referenceList">list Of Reference</param>
        private void UpdatePowerRatingBasedOnPreviousRule(List<ReferenceInfo> referenceList)
        {
            // With no available references, the list from the earlier steps is kept.
            if (CurrentTopologyData.AvailableReferenceList.Count > 0)
            {
                // Only after the max current or IP rule are the ratings limited to the references
                // those rules left.
                if (CurrentTopologyData.PreviousRuleContext == "MaxCurrentRuleContext" || CurrentTopologyData.PreviousRuleContext == "IpRuleContext")
                {
                    CurrentTopologyData.AvailablePowerRating.Clear();
                    foreach (var reference in CurrentTopologyData.AvailableReferenceList)
                    {
                        // In HP mode only values ending in "HP" are taken, matching the firmware
                        // step.
                        var powerRating = (CurrentTopologyData.PowerRatingUnitType == "HP")
                            ? referenceList.Where(x => x.Reference.Equals(reference)).Select(y => y.HP).Where(y => y.EndsWith("HP"))
                            : referenceList.Where(x => x.Reference.Equals(reference)).Select(y => y.Power);
                        CurrentTopologyData.AvailablePowerRating.AddRange(powerRating);
                    }
                    // Unlike the firmware step, both units are ordered here; ordering before
                    // Distinct keeps the sorted order, and the property receives a new list
                    // instance.
                    CurrentTopologyData.AvailablePowerRating = CurrentTopologyData.AvailablePowerRating.OrderBy(x => GetNumericSortKey(x, PowerRatingUnitLength)).Distinct().ToList();
                }
            }
        }

       /// <summary>
        ///   Method to get Power/Hp by using resulting voltage rule
        /// </summary>
        private void FilterBasedOnSelectedVoltage()
        {
            // Fetched before the check, even when the check fails.
            var refListForVoltage = GetListOfReferencesForCurrentVoltage().ToList();
            // Runs only when a voltage is chosen but no rating yet, so a chosen rating keeps the
            // firmware-wide list.
            if (!string.IsNullOrEmpty(CurrentTopologyData.CurrentVoltage) && string.IsNullOrEmpty(CurrentTopologyData.CurrentPowerRating))
            {
                CurrentTopologyData.AvailablePowerRating.Clear();
                // Records are matched to the voltage by their ThreePhase value on top of what
                // GetListOfReferencesForCurrentVoltage returns; as in the firmware step, the kW
                // list is not ordered.
                var availablePower = (CurrentTopologyData.PowerRatingUnitType == "HP") ?
                (refListForVoltage.Where(x => x.ThreePhase.Equals(CurrentTopologyData.CurrentVoltage))).Select(y => y.HP).Where(y => y.EndsWith("HP")).OrderBy(y => GetNumericSortKey(y, PowerRatingUnitLength)).Distinct().ToList() :
                (refListForVoltage.Where(x => x.ThreePhase.Equals(CurrentTopologyData.CurrentVoltage))).Select(y => y.Power).Distinct().ToList();
                CurrentTopologyData.AvailablePowerRating.AddRange(availablePower);
            }
        }


    }
}
