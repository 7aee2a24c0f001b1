/*
 * Works out which maximum current values the topology may offer for the selected firmware and
 * reference. Execute first lists the max current of every reference supported by the current
 * firmware. If references are available, it then narrows that list to the available references and
 * picks the current reference's value. Both steps use BaseRule's firmware lookup, so an empty or
 * unmatched firmware version yields an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AtsOptimumDtmModel;
using AtsOptimumDtmModel.TopologyDataModel;

namespace AtsOptimumDtmKernelPresenters.ReferenceFilterRules.Rules
{
    public class MaxCurrentRuleContext : BaseRule
    {
        public MaxCurrentRuleContext(AtsOptimumDtmTopologyModel currentTopologyData, FirmwareReferenceInfoCollection firmwareReferenceInfoCollection) : base(currentTopologyData, firmwareReferenceInfoCollection)
        {
        }

        public override void Execute()
        {
            // Order matters: the reference step rebuilds the firmware step's list whenever
            // AvailableReferenceList is not empty. Exceptions from either step are discarded.
            try
            {
                FilterMaxCurrentBasedOnFirmware();
                FilterMaxCurrentBasedOnReference();
            }
            catch (Exception)
            {
            }
        }

        private void FilterMaxCurrentBasedOnReference()
        {
            if (CurrentTopologyData.AvailableReferenceList.Count > 0)
            {
                CurrentTopologyData.AvailableMaxCurrent.Clear();

                IEnumerable<ReferenceInfo> supportedReferences = GetListOfReferencesForCurrentFirmware();

                // Values follow AvailableReferenceList order, one per listed reference found among
                // the supported ones. Unsupported references add nothing, and equal values from
                // different references are all kept.
                foreach (string reference in CurrentTopologyData.AvailableReferenceList)
                {
                    foreach (ReferenceInfo referencesInfo in supportedReferences)
                    {
                        if (referencesInfo.Reference.Equals(reference))
                        {
                            CurrentTopologyData.AvailableMaxCurrent.Add(referencesInfo.MaxCurrent);
                            break;
                        }
                    }
                }

                if (!string.IsNullOrEmpty(CurrentTopologyData.CurrentReference))
                {
                    // Single throws when zero or several supported references equal
                    // CurrentReference. Execute then discards the exception and CurrentMaxCurrent
                    // stays unchanged.
                    ReferenceInfo currentRefInfo = supportedReferences.Single(item => item.Reference.Equals(CurrentTopologyData.CurrentReference));
                    if (currentRefInfo != null && (CurrentTopologyData.AvailableMaxCurrent.Contains(currentRefInfo.MaxCurrent)))
                    {
                        CurrentTopologyData.CurrentMaxCurrent = currentRefInfo.MaxCurrent;
                    }
                }
            }
        }

        private void FilterMaxCurrentBasedOnFirmware()
        {
            IEnumerable<ReferenceInfo> supportedReferences = GetListOfReferencesForCurrentFirmware();
            CurrentTopologyData.AvailableMaxCurrent.Clear();

            foreach (ReferenceInfo referencesInfo in supportedReferences)
            {
                CurrentTopologyData.AvailableMaxCurrent.Add(referencesInfo.MaxCurrent);
            }
        }
    }
}
