/*
 * Fills the topology's available firmware versions from every entry of the reference collection
 * and selects the first one as current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AtsOptimumDtmModel;
using AtsOptimumDtmModel.TopologyDataModel;

namespace AtsOptimumDtmKernelPresenters.ReferenceFilterRules.Rules
{
    public class FirmWareVersionRuleContext : BaseRule
    {
        public FirmWareVersionRuleContext(AtsOptimumDtmTopologyModel currentTopology, FirmwareReferenceInfoCollection firmWareReferenceCollection) : base(currentTopology, firmWareReferenceCollection)
        {

        }
        /// <summary>
        /// Any exception from the update is caught and discarded, so the topology keeps whatever
        /// was set before the failure.
        /// </summary>
        public override void Execute()
        {
            try
            {
                UpdateFirmwareVersions();
            }
            catch (Exception)
            {
            }
        }

        private void UpdateFirmwareVersions()
        {
            var listOfFirmwareVersions = new List<string>();
            foreach (FirmwareReferenceInfo firmwRefInfo in FirmwareRefCollObj.FirmwareReferenceInfoCollObj)
            {
                // Adds each entry's versions in reverse order without changing the stored list,
                // so every run gives the same order.
                listOfFirmwareVersions.AddRange(Enumerable.Reverse(firmwRefInfo.ListOfFirmwareVersions));
            }

            // With no versions at all, the available list and current version are left as they
            // were. Example: entries with versions ["1.0","1.1"] then ["2.0"] give
            // ["1.1","1.0","2.0"], making "1.1" current.
            if (listOfFirmwareVersions.Count >= 1)
            {
                CurrentTopologyData.AvailableFirmwareVersions = listOfFirmwareVersions;
                CurrentTopologyData.CurrentFirmwareVersion = listOfFirmwareVersions.FirstOrDefault();

            }
        }
    }
}
