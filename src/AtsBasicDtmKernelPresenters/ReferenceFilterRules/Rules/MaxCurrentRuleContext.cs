/*
 * Rebuilds the model's list of available max-current values. Execute first fills
 * AvailableMaxCurrent with the current of every reference for the current firmware. If a reference
 * list already exists, it then replaces those values with only the currents of the listed
 * references. CurrentMaxCurrent is kept when the current reference's value is still available.
 */
using System.Collections.Generic;
using System.Linq;
using AtsBasicDtmModel;
using AtsBasicDtmModel.TopologyDataModel;

namespace AtsBasicDtmKernelPresenters.ReferenceFilterRules.Rules
{
    public class MaxCurrentRuleContext : BaseRule
    {
        public MaxCurrentRuleContext(TopologyModel currentTopologyData, FirmwareReferenceInfoCollection firmwareReferenceInfoCollection) : base(currentTopologyData, firmwareReferenceInfoCollection)
        {
        }

        public override void Execute()
        {
            FilterBaseOnFirmware();
            FilterBasedOnMaxCurrent();
        }

        /// <summary>
        /// The outer loop follows AvailableReferenceList order, and each reference takes the
        /// current of its first matching firmware entry. Values are added without a duplicate
        /// check: references A(10) and B(10) give [10, 10].
        /// </summary>
        private void FilterBasedOnMaxCurrent()
        {
            if (CurrentTopologyData.AvailableReferenceList.Count > 0)
            {
                CurrentTopologyData.AvailableMaxCurrent.Clear();
                IEnumerable<ReferenceInfo> deviceReferenceInfoList = GetListOfReferencesForCurrentFirmware();

                foreach (string referenceInfo in CurrentTopologyData.AvailableReferenceList)
                {
                    foreach (var deviceReference in deviceReferenceInfoList)
                    {
                        if (deviceReference.Reference.Equals(referenceInfo))
                        {
                            CurrentTopologyData.AvailableMaxCurrent.Add(deviceReference.MaxCurrent);
                            break;
                        }
                    }
                }

                // to retain the max current value selected
                if (!string.IsNullOrEmpty(CurrentTopologyData.CurrentReference))
                {
                    // CurrentMaxCurrent is left as it was when the current reference is not in the
                    // firmware list or its current was not collected above.
                    ReferenceInfo currentReferenceInfo = deviceReferenceInfoList.SingleOrDefault(item => item.Reference.Equals(CurrentTopologyData.CurrentReference));
                    if (currentReferenceInfo != null)
                    {
                        if (CurrentTopologyData.AvailableMaxCurrent.Contains(currentReferenceInfo.MaxCurrent))
                        {
                            CurrentTopologyData.CurrentMaxCurrent = currentReferenceInfo.MaxCurrent;
                        }
                    }
                }
            }
        }

        private void FilterBaseOnFirmware()
        {
            IEnumerable<ReferenceInfo> deviceReferenceInfoList = GetListOfReferencesForCurrentFirmware();
            CurrentTopologyData.AvailableMaxCurrent.Clear();
            foreach (ReferenceInfo eachReference in deviceReferenceInfoList)
            {
                CurrentTopologyData.AvailableMaxCurrent.Add(eachReference.MaxCurrent);
            }
        }
    }
}
