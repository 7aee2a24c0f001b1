/*
 * Recomputes the maximum current choices and selection in the topology model. Execute first lists
 * the currents of the current firmware's references in ascending numeric order. When a voltage is
 * set and no current is chosen, it replaces them with the currents of voltage-matching references.
 * It then selects the chosen reference's current and may narrow the list to the currents of the
 * available references. The voltage step reads CurrentMaxCurrent before the reference step can set
 * it.
 */
using System.Linq;
using K2Dtm.Common.TopologyDataModel;

namespace ATVK2DtmKernelPresenters.ReferenceFilterRules.Rules
{
    public class MaxCurrentRuleContext : BaseRule
    {
        private const int MaxCurrentUnitLength = 1; // For A
        public MaxCurrentRuleContext(
           TopologyModel currentTopology,
           FamilyFirmwareReferenceInfoCollection firmWareReferenceCollection)
           : base(currentTopology, firmWareReferenceCollection) 
        {
        }

        public override void Execute()
        {
            this.FilterBaseOnFirmware();
            this.FilterBasedOnCurrentVoltage();
            this.FilterCurrentBasedOnReference();
        }

        private void FilterBaseOnFirmware()
        {
            // Assuming CurrentFirmwareVersion is already ordered with the latest FW as first entry
            var references = this.GetListOfReferencesForCurrentFirmware();
            this.CurrentTopologyData.AvailableMaxCurrent.Clear();

            // Sorts by the number before the last character, so "9.5A" comes before "12A", where a
            // plain string sort would put "12A" first.
            var currentRatings = references.OrderBy(x => this.GetNumericSortKey(x.Current, MaxCurrentUnitLength)).Select(x => x.Current).Distinct();

            this.CurrentTopologyData.AvailableMaxCurrent.AddRange(currentRatings);
        }

        private void FilterCurrentBasedOnReference()
        {
            var list = this.GetListOfReferencesForCurrentFirmware().ToList();

            if (!string.IsNullOrEmpty(this.CurrentTopologyData.CurrentReference))
            {
                // Single needs exactly one matching entry and throws otherwise.
                var referenceItem = list.Single(x => x.Reference.Equals(this.CurrentTopologyData.CurrentReference));
                if (this.CurrentTopologyData.AvailableMaxCurrent.Contains(referenceItem.Current))
                {
                    this.CurrentTopologyData.CurrentMaxCurrent = referenceItem.Current;
                }
            }

            if (this.CurrentTopologyData.AvailableReferenceList.Count > 0)
            {
                // The list is narrowed only after a power or IP rule ran, or once a max current is
                // set, which includes one picked just above.
                if (this.CurrentTopologyData.PreviousRuleContext == "PowerRuleContext" ||
                    this.CurrentTopologyData.PreviousRuleContext == "IpRuleContext" ||
                    !string.IsNullOrEmpty(this.CurrentTopologyData.CurrentMaxCurrent))
                {
                    this.CurrentTopologyData.AvailableMaxCurrent.Clear();

                    foreach (var referenceInfo in this.CurrentTopologyData.AvailableReferenceList)
                    {
                        var referenceEntry = list.FirstOrDefault(x => x.Reference == referenceInfo);
                        // A reference that is absent from the firmware's list adds null, which
                        // keys as 0 and sorts first.
                        this.CurrentTopologyData.AvailableMaxCurrent.Add(referenceEntry?.Current);
                    }

                    this.CurrentTopologyData.AvailableMaxCurrent =
                        this.CurrentTopologyData.AvailableMaxCurrent.OrderBy(x => this.GetNumericSortKey(x, MaxCurrentUnitLength)).Distinct().ToList();
                    
                }
            }
        }

        private void FilterBasedOnCurrentVoltage()
        {
            var list = this.GetListOfReferencesForCurrentVoltage().ToList();

            if (!string.IsNullOrEmpty(this.CurrentTopologyData.CurrentVoltage) && string.IsNullOrEmpty(this.CurrentTopologyData.CurrentMaxCurrent))
            {
                this.CurrentTopologyData.AvailableMaxCurrent.Clear();

                var chosenReferencesBasedOnVoltage = list.Where(x => x.ThreePhase == this.CurrentTopologyData.CurrentVoltage);

                foreach (var reference in chosenReferencesBasedOnVoltage)
                {
                    this.CurrentTopologyData.AvailableMaxCurrent.Add(reference.Current);
                }

                // This list is not sorted, so it follows catalogue order unless the reference step
                // later re-sorts it.
                this.CurrentTopologyData.AvailableMaxCurrent = this.CurrentTopologyData.AvailableMaxCurrent.Distinct().ToList();
            }
        }

    }
}
