/*
 * Rebuilds the model's available reference list. Execute first lists every reference of the
 * current firmware, then, when a max current is selected, narrows the list to references with
 * exactly that current. A single remaining reference becomes the current reference; otherwise
 * CurrentReference keeps its value.
 */
using System.Collections.Generic;
using System.Linq;
using AtsBasicDtmModel;
using AtsBasicDtmModel.TopologyDataModel;

namespace AtsBasicDtmKernelPresenters.ReferenceFilterRules.Rules
{
    public class ReferenceInfoRuleContext : BaseRule
    {
        public ReferenceInfoRuleContext(TopologyModel currentTopologyData, FirmwareReferenceInfoCollection firmwareReferenceInfoCollection) : base(currentTopologyData, firmwareReferenceInfoCollection)
        {
        }

        public override void Execute()
        {
            FilterBaseOnFirmware();
            FilterBasedOnMaxCurrent();

        }

        private void FilterBasedOnMaxCurrent()
        {
            IEnumerable<ReferenceInfo> deviceReferenceInfoList = GetListOfReferencesForCurrentFirmware();
            // With no max current chosen, the firmware-wide list from the first step stays. E.g.
            // A(10), B(16), C(10) with current "10" give [A, C]; with "16" they give [B], which is
            // then selected.
            if (!string.IsNullOrEmpty(CurrentTopologyData.CurrentMaxCurrent))
            {
                IEnumerable<ReferenceInfo> filteredList = deviceReferenceInfoList.Where(item => item.MaxCurrent.Equals(CurrentTopologyData.CurrentMaxCurrent));
                CurrentTopologyData.AvailableReferenceList.Clear();
                foreach (ReferenceInfo eachReference in filteredList)
                {
                    CurrentTopologyData.AvailableReferenceList.Add(eachReference.Reference);
                }
            }
            if (CurrentTopologyData.AvailableReferenceList.Count == 1)
            {
                CurrentTopologyData.CurrentReference = CurrentTopologyData.AvailableReferenceList[0];
            }
        }

        private void FilterBaseOnFirmware()
        {
            IEnumerable<ReferenceInfo> deviceReferenceInfoList = GetListOfReferencesForCurrentFirmware();
            CurrentTopologyData.AvailableReferenceList.Clear();
            foreach (ReferenceInfo eachReference in deviceReferenceInfoList)
            {
                CurrentTopologyData.AvailableReferenceList.Add(eachReference.Reference);
            }
        }
    }
}
