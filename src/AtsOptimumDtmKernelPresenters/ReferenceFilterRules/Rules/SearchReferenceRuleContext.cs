using System;
using System.Globalization;
using System.Linq;
using AtsOptimumDtmModel;
using AtsOptimumDtmModel.TopologyDataModel;

namespace AtsOptimumDtmKernelPresenters.ReferenceFilterRules.Rules
{
    /// <summary>
    /// Lists, in order, the references of the current firmware that start with the searched text;
    /// the one reference that is the whole text is chosen, and none found clears the choice.
    /// </summary>
    public class SearchReferenceRuleContext : BaseRule
    {
        public SearchReferenceRuleContext(AtsOptimumDtmTopologyModel currentTopologyData, FirmwareReferenceInfoCollection firmwareReferenceInfoCollection) : base(currentTopologyData, firmwareReferenceInfoCollection)
        {
        }

        public override void Execute()
        {
            string searchedText = (CurrentTopologyData.SearchedText ?? string.Empty).ToUpper(CultureInfo.InvariantCulture);
            CurrentTopologyData.AvailableReferenceList = GetListOfReferencesForCurrentFirmware()
                .Select(reference => reference.Reference)
                .Where(reference => reference.StartsWith(searchedText, StringComparison.Ordinal))
                .Distinct()
                .OrderBy(reference => reference, StringComparer.InvariantCulture)
                .ToList();
            if (CurrentTopologyData.AvailableReferenceList.Count == 1 && CurrentTopologyData.AvailableReferenceList[0] == searchedText)
            {
                CurrentTopologyData.CurrentReference = searchedText;
            }
            else if (CurrentTopologyData.AvailableReferenceList.Count == 0)
            {
                CurrentTopologyData.CurrentReference = string.Empty;
                CurrentTopologyData.CurrentMaxCurrent = string.Empty;
            }
        }
    }
}
