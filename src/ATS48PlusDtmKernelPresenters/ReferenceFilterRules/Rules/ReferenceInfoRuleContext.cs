using System.Linq;
using ATS48PlusDtmModel;
using ATS48PlusDtmModel.TopologyDataModel;
using TopologyModel = AtsOptimumDtmModel.AtsOptimumDtmTopologyModel;

namespace ATS48PlusDtmKernelPresenters.ReferenceFilterRules.Rules
{
    /// <summary>
    /// This class provides necessary filtering of reference based on Firmware 
    /// and Max current selected by user.
    /// </summary>
    public class ReferenceInfoRuleContext : BaseRule
    {
        /// <summary>
        /// Initializes a new instance of the ReferenceInfoRuleContext class
        /// </summary>
        /// <param name="currentTopologyData">Current Topology object</param>
        /// <param name="firmwareReferenceInfoCollection">Firmware Collection</param>
        public ReferenceInfoRuleContext(TopologyModel currentTopologyData, FirmwareReferenceInfoCollection firmwareReferenceInfoCollection)
            : base(currentTopologyData, firmwareReferenceInfoCollection)
        {
        }

        /// <summary>
        /// Rule to filter available references.
        /// </summary>
        public override void Execute()
        {
            // Order matters: the list is first reset to every reference of the firmware, then
            // narrowed to the chosen rating.
            this.FilterBaseOnFirmware();
            this.FilterBasedOnMaxCurrent();
        }

        /// <summary>
        /// Method to filter based on Max Current
        /// </summary>
        private void FilterBasedOnMaxCurrent()
        {
            var referenceInfocolection = this.GetListOfReferencesForCurrentFirmware();

            // With no rating chosen, the firmware-wide list from the previous step stands.
            if (!string.IsNullOrEmpty(this.CurrentTopologyData.CurrentMaxCurrent))
            {
                // Deferred query; it runs during the loop below, after the list has been cleared,
                // which does not affect it because it reads the firmware's own list.
                var selectedReferenceInfo = referenceInfocolection.Where(item => item.MaxCurrent.Equals(this.CurrentTopologyData.CurrentMaxCurrent));
                this.CurrentTopologyData.AvailableReferenceList.Clear();
                foreach (var selectedRef in selectedReferenceInfo)
                {
                    this.CurrentTopologyData.AvailableReferenceList.Add(selectedRef.Reference);
                }
            }

            // A single remaining reference is selected automatically; with two or more, or none,
            // the current reference is left as it was.
            if (this.CurrentTopologyData.AvailableReferenceList.Count == 1)
            {
                this.CurrentTopologyData.CurrentReference = this.CurrentTopologyData.AvailableReferenceList[0];
            }   
        }

        /// <summary>
        /// This method updates the list of available references.
        /// The reference and max current combo box values are filtered based on this rule
        /// </summary>
        private void FilterBaseOnFirmware()
        {
            var listOfReferencesForCurrentFirmware = this.GetListOfReferencesForCurrentFirmware();

            this.CurrentTopologyData.AvailableReferenceList.Clear();        
            foreach (var referenceInfo in listOfReferencesForCurrentFirmware)
            {
                this.CurrentTopologyData.AvailableReferenceList.Add(referenceInfo.Reference);
            }
        }
    }
}
