/*
 * Fills the topology's AvailableMaxCurrent list with the max currents allowed for the selected
 * firmware, then narrows it to the references still offered and selects the current reference's
 * value. Both steps read the reference list through GetListOfReferencesForCurrentFirmware and
 * write to the shared topology object. Execute runs the firmware pass first and the reference pass
 * second.
 */
using System.Linq;
using ATS48PlusDtmModel;
using ATS48PlusDtmModel.TopologyDataModel;
using TopologyModel = AtsOptimumDtmModel.AtsOptimumDtmTopologyModel;

namespace ATS48PlusDtmKernelPresenters.ReferenceFilterRules.Rules
{
    using System;

    /// <summary>
    /// This class provides Filtering of 'Max current' corresponding to
    /// user input firmware.
    /// </summary>
    public class MaxCurrentRuleContext : BaseRule
    {
        /// <summary>
        /// Constructor to construct MaxCurrentRuleContext object.
        /// </summary>
        /// <param name="currentTopologyData">Current topology object</param>
        /// <param name="firmwareReferenceInfoCollection">Firmware collection</param>
        public MaxCurrentRuleContext(TopologyModel currentTopologyData, FirmwareReferenceInfoCollection firmwareReferenceInfoCollection)
            : base(currentTopologyData, firmwareReferenceInfoCollection)
        {
        }

        /// <summary>
        /// Rule to filter 'Max current' values
        /// </summary>
        public override void Execute()
        {
            // The firmware pass's list only survives when AvailableReferenceList is empty, because
            // the second pass otherwise clears and rebuilds it.
            this.FilterBaseOnFirmware();
            this.FilterBasedOnMaxCurrent();
        }

        /// <summary>
        /// Method to filter based on MaxCurrent
        /// </summary>
        private void FilterBasedOnMaxCurrent()
        {
            if (this.CurrentTopologyData.AvailableReferenceList.Count > 0)
            {
                this.CurrentTopologyData.AvailableMaxCurrent.Clear();
                var firmwareReferenceList = this.GetListOfReferencesForCurrentFirmware();

                // Output follows AvailableReferenceList order with one entry per matched
                // reference, so two references with equal max current add that value twice. A
                // reference missing from the firmware's list adds nothing.
                foreach (string referenceValue in this.CurrentTopologyData.AvailableReferenceList)
                {
                    foreach (ReferenceInfo referenceInfo in firmwareReferenceList)
                    {
                        if (referenceInfo.Reference.Equals(referenceValue))
                        {
                            this.CurrentTopologyData.AvailableMaxCurrent.Add(referenceInfo.MaxCurrent);
                            // Only the first matching firmware entry counts for each reference.
                            break;
                        }
                    }
                }

                if (!string.IsNullOrEmpty(this.CurrentTopologyData.CurrentReference))
                {
                    var foundReference = firmwareReferenceList.FirstOrDefault(item => item.Reference.Equals(this.CurrentTopologyData.CurrentReference));
                    if (foundReference != null)
                    {
                        // CurrentMaxCurrent changes only when the selected reference exists for
                        // this firmware and its current is in the rebuilt list. Otherwise the
                        // earlier value stays.
                        if (this.CurrentTopologyData.AvailableMaxCurrent.Contains(foundReference.MaxCurrent))
                        {
                            this.CurrentTopologyData.CurrentMaxCurrent = foundReference.MaxCurrent;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This rule removes invalid Max current value based for the Firmware selected.
        /// </summary>
        private void FilterBaseOnFirmware()
        {
            // An empty or unmatched CurrentFirmwareVersion yields an empty list, so
            // AvailableMaxCurrent ends up empty.
            var listOfReferencesForCurrentFirmware = this.GetListOfReferencesForCurrentFirmware();
            this.CurrentTopologyData.AvailableMaxCurrent.Clear();

            foreach (var referenceInfo in listOfReferencesForCurrentFirmware)
            {
                this.CurrentTopologyData.AvailableMaxCurrent.Add(referenceInfo.MaxCurrent);
            }
        }
    }
}
