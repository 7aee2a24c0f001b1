/*
 * Recomputes the IP rating choices and selection in the topology model. Execute can first fill an
 * empty IP rating from the current reference. It then lists the IP ratings of the current
 * firmware's references and selects the current reference's rating. Next it narrows the list to
 * the ratings of the available references, and finally, when a voltage is set, replaces it with
 * the ratings of references matching that voltage. Each step overwrites AvailableIpRatingList, so
 * the last step that runs decides it.
 */
using K2Dtm.Common.TopologyDataModel;
using System.Linq;

namespace ATVK2DtmKernelPresenters.ReferenceFilterRules.Rules
{
    public class IpRatingRuleContext : BaseRule
    {
        public IpRatingRuleContext(TopologyModel currentTopology, FamilyFirmwareReferenceInfoCollection firmWareReferenceCollection)
            : base(currentTopology, firmWareReferenceCollection)
        {
        }

        public override void Execute()
        {
            if (this.CurrentTopologyData.IsVoltageIPUpdateReq)
            {
                this.UpdateIP();
            }

            this.FilterBaseOnFirmware();
            this.FilterIpRatingBasedOnReference();
            this.FilterBasedOnSelectedVoltage();
        }

        private void UpdateIP()
        {
            if (string.IsNullOrEmpty(this.CurrentTopologyData.CurrentIpRating))
            {
                var references = this.GetListOfReferencesForCurrentFirmware().ToList();
                // Single needs exactly one entry with the current reference among the firmware's
                // references and throws otherwise. The found rating is copied to both the current
                // and the previous IP rating.
                var referenceInfo = references.Single(x => x.Reference.Equals(this.CurrentTopologyData.CurrentReference));
                this.CurrentTopologyData.CurrentIpRating = this.CurrentTopologyData.PreviousIpRating = referenceInfo.IP;
            }
        }

        private void FilterBaseOnFirmware()
        {
            // Assuming CurrentFirmwareVersion is already ordered with the latest FW as first entry
            var references = this.GetListOfReferencesForCurrentFirmware().ToList();

            this.CurrentTopologyData.AvailableIpRatingList.Clear();

            var ipRatings = references.Select(x => x.IP).Distinct().ToList();

            this.CurrentTopologyData.AvailableIpRatingList.AddRange(ipRatings);
        }

        private void FilterIpRatingBasedOnReference()
        {
            var list = this.GetListOfReferencesForCurrentFirmware().ToList();

            if (!string.IsNullOrEmpty(this.CurrentTopologyData.CurrentReference))
            {
                var referenceItem = list.Single(x => x.Reference.Equals(this.CurrentTopologyData.CurrentReference));
                // The selection changes only when the rating is in the list built by
                // FilterBaseOnFirmware, which is why that step runs first.
                if (this.CurrentTopologyData.AvailableIpRatingList.Contains(referenceItem.IP))
                {
                    this.CurrentTopologyData.CurrentIpRating = referenceItem.IP;
                }
            }

            if (this.CurrentTopologyData.AvailableReferenceList.Count > 0)
            {
                this.CurrentTopologyData.AvailableIpRatingList.Clear();

                foreach (var referenceInfo in this.CurrentTopologyData.AvailableReferenceList)
                {
                    // A reference that is absent from the firmware's list adds null, and Distinct
                    // keeps a single null.
                    var referenceEntry = list.FirstOrDefault(x => x.Reference == referenceInfo);
                    this.CurrentTopologyData.AvailableIpRatingList.Add(referenceEntry?.IP);
                }

                this.CurrentTopologyData.AvailableIpRatingList = this.CurrentTopologyData.AvailableIpRatingList.Distinct().ToList();
            }
        }

        private void FilterBasedOnSelectedVoltage()
        {
            var list = this.GetListOfReferencesForCurrentVoltage().ToList();

            // This step also runs after the IP was chosen from the reference. With a voltage set,
            // the list therefore shows every rating for that voltage, not only the ratings of the
            // available references.
            if (!string.IsNullOrEmpty(this.CurrentTopologyData.CurrentVoltage))
            {
                this.CurrentTopologyData.AvailableIpRatingList.Clear();
                var availableIpRatings = list.Where(x => x.ThreePhase == this.CurrentTopologyData.CurrentVoltage).Select(y => y.IP).Distinct();
                this.CurrentTopologyData.AvailableIpRatingList.AddRange(availableIpRatings);
            }
        }
    }
}
